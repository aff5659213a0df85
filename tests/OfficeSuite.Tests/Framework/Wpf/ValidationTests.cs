using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using OfficeSuite.Framework.Wpf.Validation;
using OfficeSuite.Organizer.Wpf.Validation;
using Xunit;

namespace OfficeSuite.Tests.Framework.Wpf
{
    public class ValidationTests
    {
        private class AccountForm : ValidatableBase
        {
            private string address;

            public AccountForm()
            {
                ValidationRules[nameof(Address)] = value => ((string)value)?.Contains("@") == true
                    ? Enumerable.Empty<ValidationResult>()
                    : new[] { new ValidationResult("Enter an address") };
            }

            public string Address
            {
                get => address;
                set => ValidateAndSet(ref address, value);
            }

            public List<ValidatableBase> Children { get; } = new List<ValidatableBase>();

            public override IEnumerable<ValidatableBase> ValidatableChildren => Children;

            public void Validation(bool on) => RunValidation = on;
        }

        private class ServerValidator : BaseValidator
        {
            public override void InitializeRules()
            {
                AddNonEmptyRule("Host", "Enter a host");
                Rules.Add<Server>("Port", "Port out of range", s => s.Port > 0 && s.Port < 65536);
                Rules.Add<Server>("Port", "Port in use", s => s.Port != 25);
            }
        }

        private class Server
        {
            public string Host { get; set; }

            public int Port { get; set; }
        }

        [Fact]
        public void FormReportsAnInvalidValueAndForgetsItOnceMended()
        {
            var form = new AccountForm();
            form.Address = "ann";
            Assert.True(form.HasErrors);
            Assert.Equal(new[] { "Enter an address" }, form.GetErrors(nameof(AccountForm.Address)));

            form.Address = "ann@example.org";
            Assert.False(form.HasErrors);
            Assert.Empty(form.GetErrors(nameof(AccountForm.Address)));
        }

        [Fact]
        public void ChildErrorsCountAndTurningValidationOffDropsThem()
        {
            var child = new AccountForm { Address = "x" };
            var form = new AccountForm { Address = "ann@example.org" };
            form.Children.Add(child);
            Assert.True(form.HasErrors);

            form.Validation(false);

            Assert.False(child.HasErrors);
            Assert.False(form.HasErrors);
        }

        [Fact]
        public void ValidatorAppliesOnlyTheNamedPropertysRulesOneErrorEach()
        {
            var validator = new ServerValidator();
            validator.InitializeRules();
            var server = new Server { Host = "", Port = 0 };

            Assert.Equal(new object[] { "Port out of range" }, validator.Rules.Apply(server, "Port"));
            Assert.Equal(new object[] { "Enter a host", "Port out of range" }, validator.Rules.Apply(server, null));
            server.Port = 25;
            Assert.Equal(new object[] { "Port in use" }, validator.Rules.Apply(server, "Port"));
        }
    }
}
