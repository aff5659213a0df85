/*
 * Label parts a data label can show, numbered 0–7 by declaration order.
 */
namespace DocumentLibrary
{
    public enum DataLabelParts
    {
        seriesName,
        categoryName,
        value,
        xValue,
        yValue,
        percentage,
        bubbleSize,
        cellRange
    }
}
