namespace MiraLor
{
    /// <summary>
    /// The measure units that MeasureUnitsManager converts between and shows. Each value indexes its entry in
    /// MeasureUnitsManager.UnitsCollection, in this order (Inch is 7 and Twips 8, as its precisions read them).
    /// </summary>
    public enum UnitType
    {
        None,
        Millimeter,
        Centimeter,
        Meter,
        Point,
        Point2,
        Pica,
        Inch,
        Twips,
        Percentage,
        Degree,
        Radian,
        HundredthsOfInch,
        DIP
    }
}
