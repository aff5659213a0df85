namespace MiraLor.Controls
{
    /// <summary>
    /// One stop of a shape's gradient fill as the gradient panel shows it: its colour, its offset along the gradient,
    /// and the engine's transparency and brightness of its colour.
    /// </summary>
    public class MSGradientStop
    {
        public ColorItem Color { get; set; }

        public float Offset { get; set; }

        public uint Opacity { get; set; }

        public int Brightness { get; set; }
    }
}
