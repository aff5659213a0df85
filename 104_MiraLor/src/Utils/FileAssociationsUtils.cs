using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace MiraLor.Utils
{
    /// <summary>
    /// Asks the user to make the running program the default one for a file type that another
    /// program opens, once: after the question the prompt is suppressed. The program is the default
    /// one when the open command of the type's program id starts this executable.
    /// </summary>
    public static class FileAssociationsUtils
    {
        /// <summary>Windows 10 lets only the user change the default: Yes opens the default-apps settings.</summary>
        public static void VerifyFileAssociationsWin10(string extension, string appName, string title, string message, ref bool suppressPrompt)
        {
            if (!ShouldAsk(extension, suppressPrompt))
                return;

            suppressPrompt = true;
            if (GaldeTix.Show(message, title, GaldeTixButton.YesNo, GaldeTixImage.Question) == GaldeTixResult.Yes)
                Process.Start(new ProcessStartInfo("ms-settings:defaultapps") { UseShellExecute = true });
        }

        /// <summary>Before Windows 10, Yes makes the program the type's default for the current user.</summary>
        public static void VerifyFileAssociations(string extension, string appName, string message, ref bool suppressPrompt)
        {
            if (!ShouldAsk(extension, suppressPrompt))
                return;

            suppressPrompt = true;
            if (GaldeTix.Show(message, appName, GaldeTixButton.YesNo, GaldeTixImage.Question) != GaldeTixResult.Yes)
                return;

            SetDefaultProgram(appName.Replace(" ", string.Empty) + extension, extension);
        }

        /// <summary>Makes the program the current user's default for the mail files that it opens (.eml), once the user has agreed.</summary>
        public static void ConfigureAssocations()
        {
            SetDefaultProgram("OfficeSuiteMail.eml", ".eml");
        }

        private static void SetDefaultProgram(string progId, string extension)
        {
            using (RegistryKey command = Registry.CurrentUser.CreateSubKey($@"Software\Classes\{progId}\shell\open\command"))
                command.SetValue(string.Empty, $"\"{ExecutablePath}\" \"%1\"");
            using (RegistryKey type = Registry.CurrentUser.CreateSubKey($@"Software\Classes\{extension}"))
                type.SetValue(string.Empty, progId);
        }

        private static string ExecutablePath => Process.GetCurrentProcess().MainModule.FileName;

        private static bool ShouldAsk(string extension, bool suppressPrompt)
        {
            return !suppressPrompt && !string.IsNullOrEmpty(extension) && !IsDefaultProgram(extension);
        }

        private static bool IsDefaultProgram(string extension)
        {
            string progId = Registry.CurrentUser.OpenSubKey($@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\{extension}\UserChoice")?.GetValue("ProgId") as string
                ?? Registry.ClassesRoot.OpenSubKey(extension)?.GetValue(string.Empty) as string;
            string command = progId == null ? null : Registry.ClassesRoot.OpenSubKey($@"{progId}\shell\open\command")?.GetValue(string.Empty) as string;
            return command != null && command.IndexOf(ExecutablePath, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
