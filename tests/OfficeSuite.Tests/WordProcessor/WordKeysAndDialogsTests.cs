using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace OfficeSuite.Tests.WordProcessor
{
    /// <summary>
    /// What the word processor's XAML gives (WPF doesn't run under Mono, so its files are read): the document's keys
    /// (WordInputBindings, which WordWindow adds to its own and the page view runs) each reach a command that the
    /// window binds, and the bullets and numbering dialogs close by their OK and Cancel.
    /// </summary>
    public class WordKeysAndDialogsTests
    {
        private static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static string FileOf(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WordProcessor", name);

        [Fact]
        public void EachOfTheDocumentsKeysReachesACommandThatTheWindowBinds()
        {
            XElement keys = XDocument.Load(FileOf("WordAppResources.xaml")).Root
                .Elements(Presentation + "InputBindingCollection")
                .Single(collection => (string)collection.Attribute(Xaml + "Key") == "WordInputBindings");
            var commands = keys.Elements(Presentation + "KeyBinding").ToDictionary(
                binding => (string)binding.Attribute("Modifiers") + "+" + (string)binding.Attribute("Key"),
                binding => ((string)binding.Attribute("Command")).Split(':', '.').Last().TrimEnd('}'));
            string window = File.ReadAllText(FileOf("WordWindow.xaml.cs"));

            Assert.Equal("RedoRepeat", commands["Control+Y"]);
            Assert.Equal("Copy", commands["Control+C"]);
            Assert.Equal("Cut", commands["Control+X"]);
            Assert.Equal("Paste", commands["Control+V"]);
            Assert.Equal("Find", commands["Control+F"]);
            foreach (string command in commands.Values.Distinct())
                Assert.Contains("AddCommandBinding(" + (command == "RedoRepeat" ? "OfficeCommandsBase." : command.StartsWith("Word") ? "WordCommands." : "ApplicationCommands.") + command + ",", window);
        }

        [Theory]
        [InlineData("SetBulletDialog.xaml")]
        [InlineData("setstartnumberdialog.xaml")]
        public void TheBulletsDialogsCloseByTheirOkAndCancel(string dialog)
        {
            XNamespace controls = "clr-namespace:MiraLor.Controls";
            XElement panel = XDocument.Load(FileOf(dialog)).Descendants(controls + "BulletOKCancelPanel").Single();
            Assert.Equal("ButtonOK_Click", (string)panel.Attribute("Click"));

            XElement[] buttons = XDocument.Load(FileOf("BulletOKCancelPanel.xaml")).Root.Elements(Presentation + "Button").ToArray();
            Assert.Contains(buttons, button => (string)button.Attribute(Xaml + "Name") == "BtnOK");
            Assert.Contains(buttons, button => (string)button.Attribute("IsCancel") == "True");
        }
    }
}
