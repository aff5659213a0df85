/*
 * Implements INotifyDataErrorInfo by keeping a per-property error dictionary filled from an
 * injected validator's rules. Nothing is checked until ApplyValidationRules runs every rule once.
 * After that, each PropertyChanged event re-checks the named property, or all rules when the name
 * is null or empty. Each added, replaced or removed error list raises ErrorsChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight;
using OfficeSuite.Framework.Wpf.Validation;

namespace GalreRex.Framework.Wpf.Validation
{
	public class BaseValidatedViewModel<T> : ViewModelBase, INotifyDataErrorInfo
		where T : BaseValidatedViewModel<T>
	{
		private Dictionary<string, List<object>> errors;
		private IValidator validator;
		private bool validationRulesApplied;

		/// <summary>
		/// With a null validator the handler is never subscribed, so validation never runs
		/// automatically.
		/// </summary>
		public BaseValidatedViewModel(IValidator validator)
		{
			if (validator != null)
			{
				validator.InitializeRules();
				this.validator = validator;
				this.PropertyChanged += this.OnPropertyChanged;
			}
		}

		event EventHandler<DataErrorsChangedEventArgs> INotifyDataErrorInfo.ErrorsChanged
		{
			add { this.errorsChanged += value; }
			remove { this.errorsChanged -= value; }
		}

		private event EventHandler<DataErrorsChangedEventArgs> errorsChanged;

		public virtual bool HasErrors
		{
			get
			{
				this.InitializeErrors();
				return this.errors.Count > 0;
			}
		}

		/// <summary>
		/// Resetting the flag stops re-validation on property changes until ApplyValidationRules
		/// runs again.
		/// </summary>
		protected void ClearErrors()
		{
			this.InitializeErrors();
			this.errors.Clear();
			this.validationRulesApplied = false;
		}

		protected RuleCollection Rules
		{
			get
			{
				return this.validator.Rules;
			}
		}

		public IEnumerable GetErrors()
		{
			return this.GetErrors(null);
		}

		public IEnumerable GetErrors(string propertyName)
		{
			// An empty name returns null, while a null name falls through and returns every error.
			if (propertyName == "")
			{
				return null;
			}
			if (!string.IsNullOrEmpty(propertyName) &&
				this.GetType().GetRuntimeProperty(propertyName) == null)
			{
				throw new ApplicationException("Check that the property name exists for this instance.");
			}
			this.InitializeErrors();

			if (string.IsNullOrEmpty(propertyName))
			{
				List<object> lsErrors = new List<object>();
				// For example, {Name:[a], Age:[b,c]} flattens to [a,b,c].
				foreach (var kvPair in this.errors)
				{
					lsErrors.AddRange(kvPair.Value);
				}
				return lsErrors;
			}
			else if (this.errors.ContainsKey(propertyName))
			{
				// Returns the stored list itself, which CheckRules later clears and refills in
				// place.
				return this.errors[propertyName];
			}
			return new List<object>();
		}

		private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Skipping HasErrors prevents endless recursion, since
			// RaisePropertyChanged("HasErrors") below re-enters this handler.
			if (e.PropertyName == "HasErrors")
			{
				return;
			}
			// Check the errors only if the rules have already been applied
			if (this.validationRulesApplied)
			{
				if (string.IsNullOrEmpty(e.PropertyName))
				{
					this.CheckRules();
				}
				else
				{
					this.CheckRules(e.PropertyName);
				}
			}
			this.RaisePropertyChanged("HasErrors");
		}
		
		public void ApplyValidationRules()
		{
			if (!this.validationRulesApplied)
			{
				this.CheckRules();
				this.validationRulesApplied = true;
			}
		}

		protected virtual void OnErrorsChanged([CallerMemberName] string propertyName = null)
		{
			var handler = this.errorsChanged;
			if (handler != null)
			{
				handler(this, new DataErrorsChangedEventArgs(propertyName));
			}
		}

		private void CheckRules()
		{
			this.InitializeErrors();
			// Names come one per rule, so a property with two rules is checked twice, each pass
			// replacing the last.
			foreach (string propertyName in this.Rules.Select(x => x.PropertyName))
			{
				this.CheckRules(propertyName);
			}
		}

		private void CheckRules(string propertyName)
		{
			this.InitializeErrors();
			var lstErrors = this.Rules.Apply(this, propertyName).ToList();
			if (lstErrors.Count > 0)
			{
				// Reusing the existing list keeps references returned by GetErrors current.
				if (this.errors.ContainsKey(propertyName))
				{
					this.errors[propertyName].Clear();
				}
				else
				{
					this.errors[propertyName] = new List<object>();
				}

				this.errors[propertyName].AddRange(lstErrors);
				this.OnErrorsChanged(propertyName);
			}
			else if (this.errors.ContainsKey(propertyName))
			{
				this.errors.Remove(propertyName);
				this.OnErrorsChanged(propertyName);
			}
		}

		private void InitializeErrors()
		{
			// Lazy creation; every reader calls this before touching the dictionary.
			if (this.errors == null)
			{
				this.errors = new Dictionary<string, List<object>>();
			}
		}
	}
}
