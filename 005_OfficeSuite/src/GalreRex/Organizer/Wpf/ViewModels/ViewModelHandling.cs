/*
 * Bindable base view model that keeps an injected IExceptionHelper in a protected field for
 * derived view models.
 */
using System;
using Prism.Mvvm;
using OfficeSuite.Organizer.Wpf.Utils;

namespace OfficeSuite.Organizer.Wpf.ViewModels
{
    public class ViewModelHandling : BindableBase
    {
        protected IExceptionHelper ExceptionHelper;

        public ViewModelHandling(IExceptionHelper exceptionHelper)
        {
            ExceptionHelper = exceptionHelper;
        }

        protected void HandleServerOperationException(Exception exception, string operation)
        {
        }
    }
}
