/*
 * Holds the list of settings pages shown in the file menu and tracks which page is selected,
 * building the list on first use. GenerateOptions builds the list either in PreviewActivate, which
 * then selects the requested index, or in OnActivate, which selects the first page only when it
 * builds the list itself. Pages that own resources are recorded while the list is built and are
 * disposed together when this object is disposed. Subclasses extend the list by overriding
 * GenerateOptions and can supply a product section through CreateProductPreferencesSection.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using OfficeSuite.Settings;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace MiraLor.Controls.FileMenuWindow.Settings.ViewModels;

public class FileMenuSettingsViewModelBase : BindableBase, IDisposable
{
    private HardwareAccelerationSettingsViewModel hardwareAccelerationSettingsViewModel;

    private SettingsViewModelBase selectedOption;
    private ObservableCollection<SettingsViewModelBase> options;
    private bool enableReceiveNotificationsOption;
    private List<IDisposable> disposibleItems;
    private bool disposed;

    public FileMenuSettingsViewModelBase(
        bool enableReceiveNotificationsOption)
    {
        this.enableReceiveNotificationsOption = enableReceiveNotificationsOption;

        disposibleItems = new List<IDisposable>();
    }

    public ObservableCollection<SettingsViewModelBase> Options
    {
        get => options;
        protected set => SetProperty(ref options, value);
    }

    public SettingsViewModelBase SelectedOption
    {
        get => selectedOption;
        set
        {
            // Null assignments are ignored, so clearing the selection from the view keeps the
            // previous page selected.
            if (value != null)
            {
                SetProperty(ref selectedOption, value);
            }
        }
    }

    public HardwareAccelerationSettingsViewModel HardwareAccelerationSettingsViewModel
    {
        get
        {
            hardwareAccelerationSettingsViewModel ??= new HardwareAccelerationSettingsViewModel();

            return hardwareAccelerationSettingsViewModel;
        }
    }

    public void PreviewActivate(IFileMenuItemParameters parameters)
    {
        if (parameters is SubMenuItemParameters subMenuParameters)
        {
            Options ??= GenerateOptions();

            // An in-range index selects that page; otherwise the first page is used, for example
            // index 3 with only two options.
            if (subMenuParameters.SelectedOption >= 0 && subMenuParameters.SelectedOption < Options.Count)
            {
                SelectedOption = Options[subMenuParameters.SelectedOption];
            }
            else
            {
                SelectDefaultOption();
            }
        }
    }

    protected virtual ObservableCollection<SettingsViewModelBase> GenerateOptions()
    {
        ObservableCollection<SettingsViewModelBase> optionItems = new ObservableCollection<SettingsViewModelBase>();

        var officeSettingsViewModel = new OfficeSuitePreferencesViewModel(enableReceiveNotificationsOption)
        {
            ProductPreferencesSection = CreateProductPreferencesSection()
        };
        // Recorded so that disposing this object also disposes the preferences page and its
        // settings subscription.
        disposibleItems.Add(officeSettingsViewModel);
        optionItems.Add(officeSettingsViewModel);

        return optionItems;
    }

    /// <summary>
    /// The default adds no product section, so ProductPreferencesSection ends up null.
    /// </summary>
    protected virtual object CreateProductPreferencesSection()
    {
        return null;
    }

    public virtual void OnActivate()
    {
        InitializeOptionsIfNeeded();
    }

    private void InitializeOptionsIfNeeded()
    {
        if (Options == null)
        {
            Options = GenerateOptions();
            SelectDefaultOption();
        }
    }

    private void SelectDefaultOption()
    {
        // Relies on GenerateOptions returning at least one item; an empty list throws here.
        SelectedOption = Options[0];
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                // Each recorded page is disposed once, and the disposed flag makes later Dispose
                // calls do nothing.
                foreach (var item in disposibleItems)
                {
                    item.Dispose();
                }
            }

            disposed = true;
        }
    }
}
