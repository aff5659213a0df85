namespace QuareFen.MeasurementUnits
{
    /// <summary>
    /// Units start at one: a stored zero means "follow the device region".
    /// </summary>
    public enum MeasureUnit
    {
        Inch = 1,
        Centimeter,
        Millimeter,
        Point,
        Pica
    }
}
