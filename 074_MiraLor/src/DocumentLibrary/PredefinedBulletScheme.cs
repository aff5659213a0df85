namespace DocumentLibrary
{
    /// <summary>
    /// Bullet schemes: custom is -1, no_bullet is implicitly 0, and shapes run from 1 to 7.
    /// </summary>
    public enum PredefinedBulletScheme
    {
        custom = -1,
        no_bullet,
        filledRound = 1,
        hollowRound = 2,
        filledSquare = 3,
        hollowSquare = 4,
        star = 5,
        arrow = 6,
        checkmark = 7
    }
}
