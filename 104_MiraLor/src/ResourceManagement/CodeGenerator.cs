/*
 * Builds two C# source files for a partial commands class from string templates. One file holds a
 * RoutedCommand property and an EnsureCommandId call per command name; the other registers a
 * RibbonControlDescriptor per descriptor key. Both methods derive the namespace and class names
 * from the application name, replace each placeholder comment line with generated lines, normalize
 * line breaks and overwrite the file named from the prefix.
 */
namespace MiraLor.ResourceManagement
{
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using System.Windows.Input;

	internal class CodeGenerator
	{
		#region Private members
		/// <summary>
		/// Every "#name#" becomes the application name, and each comment line ending in "ip" is a
		/// marker that is dropped and replaced by generated code.
		/// </summary>
		private static string commandsFileTemplate =
			"namespace #name#App" + "\r\n" +
			"{" + "\r\n" +
			"    using System.Windows.Input;" + "\r\n" +
			"    using MiraLor.ResourceManagement;" + "\r\n" +
			"\r\n" +
			"    public partial class #name#Commands : OfficeCommandsBase" + "\r\n" +
			"    {" + "\r\n" +
			"        /// <summary>" + "\r\n" +
			"        /// Initializes commands dictionary" + "\r\n" +
			"        /// </summary>" + "\r\n" +
			"        private static void EnsureAutomaticCommands()" + "\r\n" +
			"        {" + "\r\n" +
			"                // ensure commands ip" + "\r\n" +
			"        }" + "\r\n" +
			"\r\n" +
			"        //Commands ip" + "\r\n" +
			"    }" + "\r\n" +
			"}";

		private static string emsureCommandTemplate = "\t\t\t\tEnsureCommandId(\"{0}\");" + System.Environment.NewLine;
		/// <summary>
		/// This template is filled with string Replace rather than Format because it contains
		/// literal braces; for example, "Save" gives a Save property whose getter returns
		/// EnsureCommand("Save").
		/// </summary>
		private static string commandTemplate = "\t\tpublic static RoutedCommand {0} { get { return EnsureCommand(\"{0}\"); } }" + System.Environment.NewLine;

		private static string controlDescriptorsFileTemplate =
			"namespace  #name#App" + "\r\n" +
			"{" + "\r\n" +
			"    using MiraLor.ResourceManagement;" + "\r\n" +
			"\r\n" +
			"    public partial class #name#Commands : OfficeCommandsBase" + "\r\n" +
			"    {" + "\r\n" +
			"        private static void InitAutomaticDescriptors()" + "\r\n" +
			"        {" + "\r\n" +
			"            var old_manual = ControlsManager.SetDescriptorsManualByDefault(false);" + "\r\n" +
			"            // Descriptors ip" + "\r\n" +
			"            ControlsManager.SetDescriptorsManualByDefault(old_manual);" + "\r\n" +
			"        }" + "\r\n" +
			"    }" + "\r\n" +
			"}" + "\r\n";

		/// <summary>
		/// This template is filled with AppendFormat, so every {0} becomes the key; for "Save" the
		/// arguments are "Save", "ttSave", "tdSave", "btSave", "miSave", "Save", "Save_large" and
		/// "atSave".
		/// </summary>
		private static string controlDescriptorTemplate = "\t\t\tControlsManager.AddDescriptor(\"{0}\", new RibbonControlDescriptor(\"{0}\", \"tt{0}\", \"td{0}\", \"bt{0}\", \"mi{0}\", \"{0}\", \"{0}_large\", \"at{0}\"));" + System.Environment.NewLine;
		#endregion

		/// <summary>
		/// A file is written only when values holds at least one name and applicationName is
		/// non-empty. Names are inserted verbatim and in list order, duplicates included.
		/// </summary>
		internal static void GenerateCommandsCode(string applicationName, string filePrefix, List<string> values)
		{
			if (values.Count > 0)
			{
				var mutexId = System.Guid.NewGuid().ToString();
				if (string.IsNullOrEmpty(applicationName) || string.IsNullOrEmpty(mutexId))
				{
					return;
				}

				var oldCommands = commandsFileTemplate;
				var filepath = filePrefix + ".AutoCommands.cs";

				var fileTemplate = oldCommands.Replace("#name#", applicationName);
				// For "ProjectCommon", ProjectCommonApp becomes ProjectCommon and
				// ProjectCommonCommands becomes ProjectCommands; other names keep both suffixes,
				// as in EditorApp and EditorCommands.
				if (applicationName.EndsWith("Common"))
				{
					fileTemplate = fileTemplate.Replace("CommonApp", "Common");
					fileTemplate = fileTemplate.Replace("CommonCommands", "Commands");
				}

				// Splitting on \n after mapping \r\n and lone \r gives one entry per template
				// line, whatever break style the template uses.
				fileTemplate = fileTemplate.Replace("\r\n", "\n");
				fileTemplate = fileTemplate.Replace("\r", "\n");
				var lines = fileTemplate.Split('\n');
				var newCommands = new StringBuilder();
				foreach (var line in lines)
				{
					if (line.Contains("// ensure commands ip"))
					{
						foreach (var command in values)
						{
							var newLine = emsureCommandTemplate.Replace("{0}", command);
							newCommands.Append(newLine);
						}
					}
					else if (line.Contains("//Commands ip"))
					{
						foreach (var command in values)
						{
							var newLine = commandTemplate.Replace("{0}", command);
							newCommands.Append(newLine);
						}
					}
					else
					{
						newCommands.Append(line + System.Environment.NewLine);
					}
				}

				// Writes the file once; any exception is passed on to the caller. \r\n is turned
				// into \n first so that it does not become two line breaks.
				newCommands = newCommands.Replace("\r\n", "\n");
				newCommands = newCommands.Replace("\r", "\n");
				newCommands = newCommands.Replace("\n", System.Environment.NewLine);
				File.WriteAllText(filepath, newCommands.ToString());
			}
		}

		/// <summary>
		/// Unlike GenerateCommandsCode, this method writes the file even when allDescriptors is
		/// empty; the generated method then only saves and restores the manual-by-default setting.
		/// </summary>
		internal static void GenerateDescriptorsCode(string applicationName, string filePrefix, Dictionary<string, RibbonControlDescriptor> allDescriptors, HashSet<string> ignoredDescriptors)
		{
			var filepath = filePrefix + ".ControlDescriptors.cs";

			if (string.IsNullOrEmpty(applicationName) || string.IsNullOrEmpty(filepath))
			{
				return;
			}

			var oldControlDescriptorsTemplate = controlDescriptorsFileTemplate;

			var fileTemplate = oldControlDescriptorsTemplate.Replace("#name#", applicationName);
			if (applicationName.EndsWith("Common"))
			{
				fileTemplate = fileTemplate.Replace("CommonApp", "Common");
				fileTemplate = fileTemplate.Replace("CommonCommands", "Commands");
			}

			fileTemplate = fileTemplate.Replace("\r\n", "\n");
			fileTemplate = fileTemplate.Replace("\r", "\n");
			var lines = fileTemplate.Split('\n');
			var newCommands = new StringBuilder();
			foreach (var line in lines)
			{
				if (line.Contains("// Descriptors ip"))
				{
					foreach (var descriptor in allDescriptors)
					{
						// Keys found in ignoredDescriptors get no registration line; the remaining
						// keys follow the dictionary's enumeration order.
						if (!ignoredDescriptors.Contains(descriptor.Key))
						{
							newCommands.AppendFormat(controlDescriptorTemplate, descriptor.Key);
						}
					}
				}
				else
				{
					// The template ends with \r\n, so the split yields a final empty entry that
					// still adds one trailing line break.
					newCommands.Append(line + System.Environment.NewLine);
				}
			}

			newCommands = newCommands.Replace("\r\n", "\n");
			newCommands = newCommands.Replace("\r", "\n");
			newCommands = newCommands.Replace("\n", System.Environment.NewLine);
			File.WriteAllText(filepath, newCommands.ToString());
		}
	}
}
