/*
 * Finds which file a command line refers to by running it through ArgumentsParser again and
 * checking the resulting keys in a fixed priority order. The first complete match builds a
 * LocalFileKey, CloudFileKey, NewFileKey or SharedLinkKey and returns true. If nothing matches,
 * the method returns false with a null key. Each call also makes the parser log the arguments
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiraLor.FileSystemInteractions.XmlSerialization;

namespace QuareFen.Windows.CommandLine
{
    /// <summary>
    /// Sealed production implementation of <see cref="ICommandLineFileKeyExtractor"/> that
    /// re-invokes the existing <see cref="ArgumentsParser.Parse(string[])"/> parser against the
    /// caller's command-line arguments and extracts a <see cref="FileKey"/>.
    /// </summary>
    public sealed class CommandLineFileKeyExtractor : ICommandLineFileKeyExtractor
    {
        private readonly ArgumentsParser argumentsParser;

        public CommandLineFileKeyExtractor(ArgumentsParser argumentsParser)
        {
            this.argumentsParser = argumentsParser
                ?? throw new ArgumentNullException(nameof(argumentsParser));
        }

        public bool TryExtract(
            IReadOnlyList<string> commandLineArguments,
            out FileKey? fileKey)
        {
            // A null list becomes a null array. Parse then fails the protocol check and ParseCore
            // returns an empty dictionary, so the result is false.
            var parameters = argumentsParser.Parse(commandLineArguments?.ToArray());

            // Checked first, and the parser files every token that lacks a leading '/' under
            // open-file. A stray positional token therefore wins over any cloud switches given
            // alongside it.
            if (parameters.TryGetValue("open-file", out var localPath))
            {
                fileKey = new LocalFileKey(localPath);
                return true;
            }

            // Both cloud switches need the same three values. If any is missing, this case is
            // skipped and the later checks still run.
            if (parameters.ContainsKey("open-cloud-file") || parameters.ContainsKey("recover-cloud-file"))
            {
                if (parameters.TryGetValue("account-id", out var account)
                    && parameters.TryGetValue("cloud-file-account", out var fileAccount)
                    && parameters.TryGetValue("cloud-file-key", out var cloudFileKey))
                {
                    fileKey = new CloudFileKey(account, fileAccount, cloudFileKey);
                    return true;
                }
            }

            // All four version keys are required. The file name is not looked at.
            if (parameters.ContainsKey("open-cloud-file-version")
                && parameters.TryGetValue("file-version-account", out var fileVersionAccount)
                && parameters.TryGetValue("file-version-file-account", out var fileVersionFileAccount)
                && parameters.TryGetValue("file-version-file-key", out var fileVersionFileKey)
                && parameters.TryGetValue("file-version", out var fileVersion))
            {
                fileKey = new CloudFileKey(fileVersionAccount, fileVersionFileAccount, fileVersionFileKey, fileVersion);
                return true;
            }

            if (parameters.TryGetValue("open-document-revision", out var fileRevision))
            {
                fileKey = new LocalFileKey(fileRevision);
                return true;
            }

            if (parameters.TryGetValue("recover-new-file", out var newFilePath))
            {
                fileKey = new NewFileKey(newFilePath);
                return true;
            }

            if (parameters.ContainsKey("open-shared-link")
                && parameters.TryGetValue("shared-link-file-account", out var sharedFileAccount)
                && parameters.TryGetValue("shared-link-file-key", out var sharedFileKey))
            {
                // Only the account and key are required; the other two constructor arguments are
                // always null here.
                fileKey = new SharedLinkKey(sharedFileAccount, sharedFileKey, null, null);
                return true;
            }

            fileKey = null;
            return false;
        }
    }
}
