/*
 * Tries to pull a FileKey out of a list of command-line arguments, returning whether it succeeded
 * and the key through the out parameter.
 */
using System.Collections.Generic;
using MiraLor.FileSystemInteractions.XmlSerialization;

namespace QuareFen.Windows.CommandLine;

public interface ICommandLineFileKeyExtractor
{
    bool TryExtract(IReadOnlyList<string> commandLineArguments, out FileKey fileKey);
}
