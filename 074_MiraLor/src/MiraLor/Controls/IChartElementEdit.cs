/*
 * Chart element editing that exposes its chart editor and selects elements by id.
 */
using DocumentLibrary;

namespace MiraLor.Controls
{
    public interface IChartElementEdit : IShapeGenericEditBase
    {
        IChartEditor Editor { get; }

        void SelectChartElement(ChartElementId id);
    }
}
