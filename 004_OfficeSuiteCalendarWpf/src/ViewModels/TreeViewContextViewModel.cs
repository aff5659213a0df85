/*
 * Bindable IsOpen flag that raises a change notification only when the value actually changes.
 */
using Prism.Mvvm;

namespace OfficeSuite.Calendar.Wpf.ViewModels
{
  public class TreeViewContextViewModel : BindableBase
  {
    private bool isOpen;

    public bool IsOpen
    {
      get
      {
        return this.isOpen;
      }

      set
      {
        this.SetProperty(ref this.isOpen, value);
      }
    }
  }
}
