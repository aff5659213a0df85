/*
 * Base view model for diagnostic dialogs that list named configuration actions and show the result
 * of the selected one. Subclasses override PopulateConfigs, which runs on open, to fill
 * Configurations, and use the helpers to fill Variables and write Output. EvaluateCommand runs the
 * selected action. Every SendToOutput clears Output first, so it holds one EvaluatedValue at a
 * time.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Dialogs;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.TagManager.Providers.GoogleAnalytics;
using OfficeSuite.TagManager.GoogleAnalytics;
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace MiraLor.Dialogs.ViewModels
{
    public class TestConfigsBaseViewModel : DialogAware
    {
        private NameActionPair configuration;

        public TestConfigsBaseViewModel()
        {
            EvaluateCommand = new DelegateCommand(Evaluate);
            Configurations = new ObservableCollection<NameActionPair>();
            Output = new ObservableCollection<EvaluatedValue>();
            Variables = new ObservableCollection<SetupVariableItem>();
        }

        public ObservableCollection<SetupVariableItem> Variables { get; }
        public ICommand EvaluateCommand { get; }
        public ObservableCollection<NameActionPair> Configurations { get; }

        public NameActionPair Configuration
        {
            get => configuration;
            set => SetProperty(ref configuration, value);
        }

        public ObservableCollection<EvaluatedValue> Output { get; }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            try
            {
                // Any exception from a subclass's PopulateConfigs is shown in a message box
                // instead of propagating out of OnDialogOpened.
                PopulateConfigs();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Something goes wrong!, {ex}", "Error");
            }
        }

        protected virtual void PopulateConfigs()
        {

        }

        protected void InitSetupVariables(TagManagerConfigProvider provider)
        {
            // Replaces the list with one item per key/value pair the provider returns.
            Variables.Clear();
            foreach (var item in provider.GetSetupVariables())
                Variables.Add(new SetupVariableItem(item.Key, item.Value));
        }

        protected void SendToOutput(StringBuilder stringBuilder, bool? isDefault)
        {
            Output.Clear();
            var item = new EvaluatedValue(stringBuilder.ToString(), isDefault);
            Output.Add(item);
        }

        protected void SendToOutput(object obj, bool? isDefault = null)
        {
            Output.Clear();
            // Produces indented JSON, with enums written by name rather than number.
            var item = new EvaluatedValue(System.Text.Json.JsonSerializer.Serialize(obj, new System.Text.Json.JsonSerializerOptions { WriteIndented = true, Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() } }), isDefault);
            Output.Add(item);
        }

        protected void Append(StringBuilder builder, string name, object value)
        {
            // Writes one line with the name quoted and the value as its unquoted ToString text, so
            // Append(b, "UseWebCart", true) adds "UseWebCart":True.
            builder.Append($"\"{name}\":{value}");
            builder.Append(Environment.NewLine);
        }

        protected void AddConfiguration(NameActionPair pair)
        {
            Configurations.Add(pair);
        }

        protected Action ShowAnalitycsConfig(IGoogleAnalyticsConfig provider)
        {
            return () =>
            {
                GoogleAnalyticsConfiguration config = provider.GetAnalyticsConfig();
                SendToOutput(config, null);
            };
        }

        /// <summary>
        /// The entry is named after the method behind configProvider. isDefault uses reference
        /// equality on object, so it is true only when the provider returns the same instance as
        /// defaultConfig; an equal but separate or boxed value gives false.
        /// </summary>
        protected void AddConfiguration(Func<object> configProvider, object defaultConfig)
        {
            Action action = () => 
            {
                object config = configProvider();          
                SendToOutput(config, config == defaultConfig);
            };

            NameActionPair pair = new(configProvider.Method.Name, action);
            Configurations.Add(pair);
        }

        protected Action ShowUseWebCart(ICartLinksConfigProvider provider)
        {
            return () =>
            {
                var builder = new StringBuilder();
                Append(builder, nameof(provider.UseWebCart), provider.UseWebCart);
                SendToOutput(builder, null);
            };
        }

        private void Evaluate()
        {
            // Does nothing when no configuration is selected.
            Configuration?.Action();
        }
    }
}
