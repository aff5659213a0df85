/*
 * Attendee entry for the timeline control, holding a fixed email and name, a changeable role, and
 * one validation rule on the email address.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Windows.Input;
using OfficeSuite.Calendar.Controls.Timeline;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Utils;
using OfficeSuite.Organizer.Wpf.Validation;
using Prism.Commands;

namespace OfficeSuite.Calendar.Wpf.ViewModels.Appointments
{
	public class TimelineAccount : ValidatableBase, ITimelineAccount, IEmailAddress
	{
		public TimelineAccount(string email, string displayName, CalendarAttendeeRole role)
		{
			// The rule is registered under DisplayName but checks Email. Since Email and Name are
			// read-only, re-running the validation made below would give the same result.
			this.ValidationRules["DisplayName"] = ValidateEmail;
			Email        = email;
			Name        = displayName;
			this.Role         = role;
			this.Validate(nameof(DisplayName));
			ChangeAttendeeRoleCommand = new DelegateCommand<CalendarAttendeeRole?>(ChangeAttendeeRole);
		}

		private CalendarAttendeeRole role;

		private void ChangeAttendeeRole(CalendarAttendeeRole? calendarAttendeeRole)
		{
			// A null role from the command parameter is ignored and the role stays unchanged.
			if (calendarAttendeeRole is not null)
			{
				Role = calendarAttendeeRole.Value;
			}
		}

		public ICommand ChangeAttendeeRoleCommand { get; }

		private IEnumerable<ValidationResult> ValidateEmail(object value)
		{
			if (!MailValidation.IsValidEmailAddress(Email))
			{
				yield return new ValidationResult("asdasdasd");
			}
		}

		public string Name { get; }

		public string Email { get; }

		public CalendarAttendeeRole Role
		{
			get => role;
			set => this.SetProperty(ref role, value);
		}

		/// <summary>
		/// Falls back to Email when Name is null or empty.
		/// </summary>
		public string DisplayName => string.IsNullOrEmpty(Name) ? Email : Name;

		string IEmailAddress.Address
		{
			get => Email;
			// Read-only through IEmailAddress: setting Address or Name throws
			// InvalidOperationException.
			set => throw new System.InvalidOperationException();
		}

		string IEmailAddress.Name
		{
			get => Name;
			set => throw new System.InvalidOperationException();
		}
	}
}
