using System.Windows.Automation.Peers;

namespace WordApp
{
    /// <summary>The automation peer of the word processor's main window, named by its class.</summary>
    internal class WordWindowAutomationPeer : WindowAutomationPeer
    {
        public WordWindowAutomationPeer(WordWindow owner) : base(owner)
        {
        }

        protected override string GetClassNameCore() => nameof(WordWindow);
    }
}
