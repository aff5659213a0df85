namespace QuareFen.Wpf.Converters
{
    /// <summary>
    /// The framework's converter bases under the name that the converters outside MiraLor use.
    /// </summary>
    public abstract class BaseValueConverter : MiraLor.Utils.ValueConverters.BaseValueConverter
    {
    }

    public abstract class BaseMultiValueConverter : MiraLor.Utils.ValueConverters.BaseMultiValueConverter
    {
    }
}
