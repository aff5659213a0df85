using System;
using System.Collections.Generic;

namespace QuareFen.Windows.CommandLine.Startup
{
    /// <summary>
    /// Turns the dictionary produced by ArgumentsParser into an ordered sequence of commands. First
    /// come the preceding commands (clear-ofm, triggered-by, log-in, activation-key), then at most
    /// one content command chosen by a fixed priority among the file and template switches, then
    /// the show-* dialog commands. Every hook returns null unless a subclass overrides it.
    /// CreateAllCore drops nulls, so a switch whose hook is not overridden produces nothing. The
    /// sequence is lazy, so hooks run, and log-in validation throws, only while it is enumerated.
    /// </summary>
    public abstract class StartupArgumentsFactoryBase<TResult> where TResult : class
    {
        /// <summary>
        /// May be null. It is consulted only for open-file, to decide whether the path is a user
        /// template.
        /// </summary>
        private readonly IUserTemplateDocumentManager userTemplateDocumentManager;

        protected StartupArgumentsFactoryBase(IUserTemplateDocumentManager userTemplateDocumentManager)
        {
            this.userTemplateDocumentManager = userTemplateDocumentManager;
        }

        /// <summary>
        /// Checks the argument outside the iterator so that a null dictionary throws at the call,
        /// not later when the sequence is first enumerated.
        /// </summary>
        protected IEnumerable<TResult> CreateAll(Dictionary<string, string> arguments)
        {
            if (arguments == null)
            {
                throw new ArgumentNullException(nameof(arguments));
            }

            return this.CreateAllCore(arguments);
        }

        private IEnumerable<TResult> CreateAllCore(Dictionary<string, string> arguments)
        {
            // Preceding results are yielded before the content command, so sign-in or activation
            // commands run ahead of opening a file.
            foreach (var result in this.CreatePrecedingResults(arguments))
            {
                if (result != null)
                {
                    yield return result;
                }
            }

            // Produces a single content command, or none when the chosen hook returns null.
            var contentBasedResult = this.CreateContentResult(arguments);

            if (contentBasedResult != null)
            {
                yield return contentBasedResult;
            }

            foreach (var result in this.CreateFollowingResults(arguments))
            {
                if (result != null)
                {
                    yield return result;
                }
            }
        }

        /// <summary>
        /// Protected and checks its own argument so subclasses can call it directly. The first
        /// matching key wins, in this order: open-new-file, restore, open-template-file,
        /// open-user-template-file, open-temporary-file, recover-new-file, open-file, then the
        /// cloud, shared-link, version and file-menu switches, and finally the default.
        /// </summary>
        protected TResult CreateContentResult(Dictionary<string, string> arguments)
        {
            if (arguments == null)
            {
                throw new ArgumentNullException(nameof(arguments));
            }

            if (arguments.ContainsKey("open-new-file"))
            {
                return this.CreateOpenNewFileCommand();
            }

            if (arguments.TryGetValue("restore", out string pid))
            {
                // A non-numeric or out-of-range pid throws FormatException or OverflowException
                // from int.Parse. This is not caught.
                return this.CreateRestoreFileCommand(int.Parse(pid));
            }

            if (arguments.TryGetValue("open-template-file", out string templateFile))
            {
                arguments.TryGetValue("template-title", out string templateTitle);
                arguments.TryGetValue("template-language", out string templateLanguage);
                return this.CreateOpenTemplateFileCommand(templateFile, templateTitle, templateLanguage);
            }

            if (arguments.TryGetValue(
                "open-user-template-file",
                out string userTemplateFile))
            {
                return this.CreateOpenUserTemplateFileCommand(
                    userTemplateFile);
            }

            if (arguments.ContainsKey("open-temporary-file"))
            {
                return this.CreateOpenTemporaryFileCommand(arguments);
            }

            if (arguments.TryGetValue("recover-new-file", out string recoverNewFileName))
            {
                return this.CreateRecoverNewFileCommand(
                    recoverNewFileName);
            }

            if (arguments.TryGetValue("open-file", out string openFileName))
            {
                // Without a manager, every open-file path goes to CreateOpenFileCommand.
                if (this.userTemplateDocumentManager != null && this.userTemplateDocumentManager.IsUserTemplateDocument(openFileName))
                {
                    return this.CreateOpenUserTemplateFileCommand(openFileName);
                }
                else
                {
                    return this.CreateOpenFileCommand(arguments);
                }
            }

            if (arguments.ContainsKey("open-cloud-file"))
            {
                try
                {
                    return this.CreateOpenCloudFileCommand(arguments);
                }
                catch (ArgumentException)
                {
                    // An ArgumentException from the hook, including an ArgumentNullException, is
                    // swallowed. The resulting null means no content command is yielded.
                    return default;
                }
            }
            else if (arguments.ContainsKey("recover-cloud-file"))
            {
                try
                {
                    return this.CreateRecoverCloudFileCommand(arguments);
                }
                catch (ArgumentException)
                {
                    return default;
                }
            }
            else if (arguments.ContainsKey("open-shared-link"))
            {
                // Unlike the two cloud branches above, exceptions from the shared-link, version
                // and file-menu hooks are not caught.
                return this.CreateOpenSharedLinkCommand(arguments);
            }
            else if (arguments.ContainsKey("open-cloud-file-version"))
            {
                return this.CreateOpenCloudFileVersionCommand(arguments);
            }
            else if (arguments.ContainsKey("open-filemenu"))
            {
                return this.CreateOpenFileMenuCommand(arguments);
            }

            // Reached only when none of the content switches above is present.
            return this.CreateDefaultCommand(arguments);
        }

        /// <summary>
        /// Each of the four blocks is independent, so several preceding commands can be yielded in
        /// this order.
        /// </summary>
        private IEnumerable<TResult> CreatePrecedingResults(Dictionary<string, string> arguments)
        {
            if (arguments.ContainsKey("clear-ofm"))
            {
                yield return this.CreateClearOpenFilesManagerCommand();
            }

            if (arguments.TryGetValue("triggered-by", out string triggeredBy))
            {
                yield return this.CreateTrackContextMenuActionCommand(triggeredBy);
            }

            if (arguments.ContainsKey("log-in"))
            {
                // Thrown during enumeration. Any clear-ofm or triggered-by commands have already
                // been yielded by then.
                if (!arguments.ContainsKey("account-id")
                    || !arguments.ContainsKey("xchange"))
                {
                    throw new ArgumentException("Invalid command line arguments");
                }

                string account = arguments["account-id"];
                string xchange = arguments["xchange"];

                // The presence of email chooses the three-parameter sign-in hook.
                if (arguments.TryGetValue("email", out string email))
                {
                    yield return this.CreateSignInCommand(account, xchange, email);
                }
                else
                {
                    yield return this.CreateSignInCommand(account, xchange);
                }
            }

            if (arguments.TryGetValue("activation-key", out string activationKey))
            {
                yield return this.CreateActivationKeyCommand(activationKey);
            }
        }

        /// <summary>
        /// The dialog commands follow in a fixed order: grid lines, abandoned purchase, custom
        /// promo, extend license, winback promo, print.
        /// </summary>
        private IEnumerable<TResult> CreateFollowingResults(Dictionary<string, string> arguments)
        {
            if (arguments.ContainsKey("show-grid-lines"))
            {
                yield return this.CreateShowGridLinesCommand();
            }

            if (arguments.ContainsKey("show-abandoned-purchase"))
            {
                yield return this.CreateShowAbandonedPurchaseCommand();
            }

            if (arguments.ContainsKey("show-plans-fromcustompromo"))
            {
                yield return this.CreateShowPlansFromCustomPromoNotificationCommand();
            }

            if (arguments.ContainsKey("show-extend-license"))
            {
                yield return this.CreateShowExtendLicenseDialogCommand();
            }

            if (arguments.ContainsKey("show-winback-promo"))
            {
                yield return this.CreateShowWinbackPromoDialogCommand();
            }

            if (arguments.ContainsKey("show-print"))
            {
                yield return this.CreateShowPrintDialogCommand();
            }
        }

        /// <summary>
        /// Every hook from here down returns null by default, which CreateAllCore filters out.
        /// </summary>
        protected virtual TResult CreateTrackContextMenuActionCommand(string triggeredBy)
        {
            return default;
        }

        protected virtual TResult CreateRestoreFileCommand(int processId)
        {
            return default;
        }

        /// <summary>
        /// The fallback when no content key matched. It takes the IDictionary interface, unlike the
        /// other dictionary hooks.
        /// </summary>
        protected virtual TResult CreateDefaultCommand(IDictionary<string, string> arguments)
        {
            return default;
        }

        /// <summary>
        /// An override that throws ArgumentException leads to no content command, because
        /// CreateContentResult catches it.
        /// </summary>
        protected virtual TResult CreateRecoverCloudFileCommand(Dictionary<string, string> arguments)
        {
            return default;
        }

        protected virtual TResult CreateOpenCloudFileVersionCommand(Dictionary<string, string> arguments)
        {
            return default;
        }

        /// <summary>
        /// Same catch applies as for recover-cloud-file, so invalid cloud arguments are silently
        /// skipped.
        /// </summary>
        protected virtual TResult CreateOpenCloudFileCommand(Dictionary<string, string> arguments)
        {
            return default;
        }

        protected virtual TResult CreateOpenFileCommand(Dictionary<string, string> arguments)
        {
            return default;
        }

        protected virtual TResult CreateRecoverNewFileCommand(string recoverNewFileName)
        {
            return default;
        }

        /// <summary>
        /// Reached both from open-user-template-file and from an open-file path that the manager
        /// identifies as a user template.
        /// </summary>
        protected virtual TResult CreateOpenUserTemplateFileCommand(string userTemplateFileName)
        {
            return default;
        }

        protected virtual TResult CreateOpenTemplateFileCommand(string templateFileName, string templateTitle, string templateLanguage)
        {
            return default;
        }

        protected virtual TResult CreateOpenTemporaryFileCommand(Dictionary<string, string> arguments)
        {
            return default;
        }

        protected virtual TResult CreateOpenNewFileCommand()
        {
            return default;
        }

        protected virtual TResult CreateClearOpenFilesManagerCommand()
        {
            return default;
        }

        protected virtual TResult CreateOpenSharedLinkCommand(Dictionary<string, string> arguments)
        {
            return default;
        }

        protected virtual TResult CreateOpenFileMenuCommand(Dictionary<string, string> arguments)
        {
            return default;
        }

        /// <summary>
        /// Used when log-in arrives without an email switch.
        /// </summary>
        protected virtual TResult CreateSignInCommand(string account, string xchangeCode)
        {
            return default;
        }

        protected virtual TResult CreateSignInCommand(string account, string xchangeCode, string email)
        {
            return default;
        }

        protected virtual TResult CreateActivationKeyCommand(string activationKey)
        {
            return default;
        }

        protected virtual TResult CreateShowGridLinesCommand()
        {
            return default;
        }

        protected virtual TResult CreateShowAbandonedPurchaseCommand()
        {
            return default;
        }

        protected virtual TResult CreateShowPlansFromCustomPromoNotificationCommand()
        {
            return default;
        }

        protected virtual TResult CreateShowExtendLicenseDialogCommand()
        {
            return default;
        }

        protected virtual TResult CreateShowWinbackPromoDialogCommand()
        {
            return default;
        }

        /// <summary>
        /// The last command the sequence can yield.
        /// </summary>
        protected virtual TResult CreateShowPrintDialogCommand()
        {
            return default;
        }
    }
}
