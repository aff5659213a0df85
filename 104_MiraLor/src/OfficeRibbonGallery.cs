using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor
{
    /// <summary>
    /// A ribbon gallery (the word processor's styles): its items drop down in a popup; choosing one runs Command with
    /// CommandParameter, and ClosePopup closes the drop-down while the gallery stays on the ribbon.
    /// </summary>
    public class OfficeRibbonGallery : ComboBox
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            nameof(Command), typeof(ICommand), typeof(OfficeRibbonGallery), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            nameof(CommandParameter), typeof(object), typeof(OfficeRibbonGallery), new PropertyMetadata(null));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public void ClosePopup()
        {
            IsDropDownOpen = false;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem != null && Command?.CanExecute(CommandParameter) == true)
            {
                Command.Execute(CommandParameter);
            }
        }
    }
}
