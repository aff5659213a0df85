/*
 * Window base that places a StackPanel title bar into the template's PART_TitleBarPresenter. The
 * bar may be set before or after the template is applied, because both the TitleBar setter and
 * OnApplyTemplate attempt the placement. It happens only once both the bar and the presenter
 * exist.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;
using Microsoft.Xaml.Behaviors;
using MiraLor;

namespace OfficeSuite.Organizer.Wpf.Windows
{
    [TemplatePart(Name = "PART_TitleBarPresenter", Type = typeof(ContentPresenter))]
    public class WizardWindowBase : TileWindow
    {
        private ContentPresenter titleBarPresenter;
        private StackPanel titleBar;
        public StackPanel TitleBar
        {
            get => titleBar;
            set
            {
                titleBar = value;
                SetTitleBarContentPresenter();
            }
        }

        private void SetTitleBarContentPresenter()
        {
            // Setting TitleBar to null leaves the previous bar in the presenter, because a null
            // bar skips the assignment.
            if (titleBar != null && titleBarPresenter != null)
            {
                titleBarPresenter.Content = titleBar;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Fetched after the base template is applied; a template without the part leaves the
            // bar unattached.
            titleBarPresenter = (ContentPresenter)GetTemplateChild("PART_TitleBarPresenter");
            SetTitleBarContentPresenter();
        }
    }
}
