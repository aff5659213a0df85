/*
 * Turns the process's command-line arguments into mail actions. A mailto URL opens a prefilled
 * compose window, and a -mapi file holding a MIME message is parsed off the UI thread into a draft
 * with attachments. A -mapierror code shows an error dialog, and an existing .eml path opens in a
 * mail viewer window. HandleArguments is the one entry point and dispatches on the first argument;
 * only a mailto URL that parses makes it return true. Each compose request gets its service from
 * the factory, and the MAPI path hands window creation back to the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using MiraLor.Localization;
using MimeKit;
using MimeKit.Text;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Common.Interfaces;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Mail.Wpf.Windows.Services;

namespace OfficeSuite.Mail.Wpf.Core
{
	public class CommandLineArgumentsHandler : ICommandLineArgumentsHandler
	{
		private readonly ILogger logger;
		/// <summary>
		/// Called once per compose request rather than holding a single service.
		/// </summary>
		private readonly Func<IComposeWindowService> composeWindowServiceFactory;
		private readonly MessagePartUtils messagePartUtils;
		private readonly IDispatcher uiDispatcher;
		private readonly ITempDataService tempDataService;
		private readonly IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory;
		private readonly Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory;
		private readonly IMailViewerWindowService mailViewerWindowService;
		/// <summary>
		/// Resolved only when an .eml file is actually shown.
		/// </summary>
		private readonly Lazy<IApplication> applicationLazy;
		private readonly ILocalization localization;
		private readonly IErrorDialogService errorDialogService;



		public CommandLineArgumentsHandler(ILogger logger, Func<IComposeWindowService> composeWindowServiceFactory,
			IErrorDialogService errorDialogService,
			MessagePartUtils messagePartUtils, IDispatcher uiDispatcher, ITempDataService tempDataService,
			IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory,
			Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory,
			IMailViewerWindowService mailViewerWindowService,
			Lazy<IApplication> applicationLazy,
			ILocalization localization)
		{
			this.logger = logger;
			this.composeWindowServiceFactory = composeWindowServiceFactory;
			this.messagePartUtils = messagePartUtils;
			this.uiDispatcher = uiDispatcher;
			this.tempDataService = tempDataService;
			this.mailMessageSummaryViewModelFactory = mailMessageSummaryViewModelFactory;
			this.mailMessageViewModelFactory = mailMessageViewModelFactory;
			this.mailViewerWindowService = mailViewerWindowService;
			this.applicationLazy = applicationLazy;
			this.localization = localization;
			this.errorDialogService = errorDialogService;
		}



		public bool HandleArguments(IMailAccount mailAccount, string[] arguments)
		{	
			// Null or empty arrays, and a lone empty string, fall through to return false.
			if (arguments != null && arguments.Length > 0)
			{
				if (arguments.Length != 1 || !string.IsNullOrEmpty(arguments[0]))
				{
					// Flags are tested before File.Exists, so a first argument equal to a flag is
					// never treated as a path.
					if (arguments[0] == "-mailto")
					{
						// arguments[1] is indexed directly. A -mailto with no URL throws, and that
						// exception, like any parse failure, is logged here before the method
						// returns false.
						try
						{
							return ParseMailToUrl(mailAccount, arguments[1]);
						}
						catch (Exception ex)
						{
							logger.LogException(ex);
						}
					}
					else if (arguments[0] == "-mapi")
					{
						// Started without awaiting, so the MAPI work runs in the background and
						// its outcome does not change the return value.
						MapiHandlerAsync(mailAccount, arguments.ElementAtOrDefault(1)).Forget(logger);
					}
					else if (arguments[0] == "-mapierror")
					{
						MapiErrorHandlerAsync(arguments.ElementAtOrDefault(1)).Forget(logger);
					}
					else if (File.Exists(arguments[0]))
					{
						HandleFile(mailAccount, arguments[0]);
					}
				}
			}

			// Only the mailto branch can return true; every other path ends here, including
			// started MAPI work and opened .eml files.
			return false;
		}



		private bool ParseMailToUrl(IMailAccount mailAccount, string mailToUrl)
		{
			Regex regex = new Regex(@"^mailto:([^?]*)[?]?(.*)$");
			Match match = regex.Match(mailToUrl);
			// These defaults apply when the URL has no query. Keys missing from a present query
			// come back from Get as null, which the address builder treats as no addresses.
			string subject = string.Empty;
			string body = string.Empty;
			string cc = string.Empty;
			string bcc = string.Empty;
			if (match.Success && match.Groups.Count > 1)
			{
				if (match.Groups.Count == 3 && !string.IsNullOrEmpty(match.Groups[2].Value))
				{
					string query = match.Groups[2].Value;
					// ParseQueryString URL-decodes values, so subject=Hello%20there becomes "Hello
					// there".
					subject = HttpUtility.ParseQueryString(query).Get("subject");
					body = HttpUtility.ParseQueryString(query).Get("body");
					cc = HttpUtility.ParseQueryString(query).Get("cc");
					bcc = HttpUtility.ParseQueryString(query).Get("bcc");
				}
				// The recipient part lies outside the query, so it is unescaped separately; %40
				// becomes @.
				string to = Uri.UnescapeDataString(match.Groups[1].Value);
				MailMessageDataContext mailMessageContext = new MailMessageDataContext
				{
					To = CreateMessageSummaryAddressList(to, MailMessageSummaryAddressTypes.To),
					Cc = CreateMessageSummaryAddressList(cc, MailMessageSummaryAddressTypes.Cc),
					Bcc = CreateMessageSummaryAddressList(bcc, MailMessageSummaryAddressTypes.Bcc),
					Body = body,
					Subject = subject
				};
				IComposeWindowService composeWindowService = composeWindowServiceFactory.Invoke();
				// Without an account no window is opened, and the method still returns true
				// because the URL itself parsed.
				if(mailAccount != null)
				{
					composeWindowService.ComposeNewMail(mailMessageContext, mailAccount.Account);
				}
				return true;
			}

			return false;
		}


		private IEnumerable<MailMessageSummaryAddress> CreateMessageSummaryAddressList(string address, MailMessageSummaryAddressTypes addressType)
		{
			var addressesList = new List<MailMessageSummaryAddress>();
			if (!string.IsNullOrEmpty(address))
			{
				string[] addresses = address.Split(';', ',');
				foreach (string emailAddress in addresses)
				{
					addressesList.Add(new MailMessageSummaryAddress
					{
						Address = emailAddress.Trim(),
						Type = addressType,
						Name = string.Empty
					});
				}
			}

			return addressesList;
		}

		private async Task MapiErrorHandlerAsync(string errorCode)
		{
			// Only the "size" code is recognised; any other code, or a missing one, does nothing.
			if(errorCode == "size")
			{
				errorDialogService.ShowDialog("OSM_ErrorMapiAttachmentsSizeTitle", "OSM_ErrorMapiAttachmentsSizeMessage");
			}
		}

		/// <summary>
		/// Builds a draft from the MIME file named by the -mapi argument and returns whether the
		/// file held a message. Parsing runs on the thread pool. Exceptions from opening or parsing
		/// are not caught inside, so they surface through the returned task.
		/// </summary>
		private async Task<bool> MapiHandlerAsync(IMailAccount mailAccount, string mapiFileName)
		{
			bool mapiHandled = false;

			if (!string.IsNullOrEmpty(mapiFileName))
			{
				mapiHandled = await Task.Run(() => {
					bool innerMapiHandled = false;

					try
					{
						MimeMessage mimeMessage;
						using (FileStream stream = File.OpenRead(mapiFileName))
						{
							mimeMessage = MimeMessage.Load(stream);
						}

						if (mimeMessage != null)
						{
							string bodyHtml = string.Empty;

							//first try to find mime part as Html, by no attachment
							MimeEntity mimeEntity = mimeMessage.BodyParts.Where(p =>
								p.ContentType?.MediaType == "text" &&
								p.ContentType?.MediaSubtype == "html" &&
								!p.IsAttachment).FirstOrDefault();

							//if no Html mime found, try to find mime part as Plain, by no attachment
							if (mimeEntity == null)
							{
								mimeEntity = mimeMessage.BodyParts.Where(p =>
								p.ContentType?.MediaType == "text" &&
								p.ContentType?.MediaSubtype == "plain" &&
								!p.IsAttachment).FirstOrDefault();
							}

							if (mimeEntity != null)
							{
								// A non-text entity leaves the body empty. HTML parts are used as
								// they are, and plain or flowed parts are converted to HTML, so
								// the body handed on is HTML or empty.
								if (mimeEntity is TextPart mimeText)
								{
									bodyHtml = mimeText.Text;
									if (mimeText.IsPlain || mimeText.IsFlowed)
									{
										if (mimeText.IsFlowed)
										{
											FlowedToText flowed = new FlowedToText();
											// format=flowed text is unwrapped first, and delsp=yes
											// in any case tells the converter to drop the space
											// that precedes each soft line break.
											if (mimeText.ContentType.Parameters.TryGetValue("delsp", out string deleteSpaceValue))
												flowed.DeleteSpace = deleteSpaceValue.ToLowerInvariant() == "yes";
											bodyHtml = flowed.Convert(mimeText.Text);
										}

										bodyHtml = new TextToHtml().Convert(bodyHtml);
									}
								}
							}

							var messagesParts = messagePartUtils.CreateMessagePartMetadatas(mimeMessage).ToList();
							// Filled in before filtering so every attachment passed to the draft
							// carries a file name.
							messagePartUtils.PopulateMissingAttachmentFileNames(messagesParts);

							var attachments = messagesParts.Where(m=> m.MessagePart.Types.HasFlag(MailMessagePartTypes.Attachment)).ToList();
							MailMessageDataContext mailMessageContext = new MailMessageDataContext()
							{
								To = mimeMessage.To?.ToList()?
								.OfType<MailboxAddress>()
								.Select(box => CreateMailMessageSummaryAddress(box, MailMessageSummaryAddressTypes.To))
								.ToList(),
								Cc = mimeMessage.Cc?.ToList()?
								.OfType<MailboxAddress>()
								.Select(box => CreateMailMessageSummaryAddress(box, MailMessageSummaryAddressTypes.Cc))
								.ToList(),
								Bcc = mimeMessage.Bcc?.ToList()?
								.OfType<MailboxAddress>()
								.Select(box => CreateMailMessageSummaryAddress(box, MailMessageSummaryAddressTypes.Bcc))
								.ToList(),
								Body = bodyHtml,
								Subject = mimeMessage.Subject,
								AttachmentMessagePartMetadatas = attachments
							};

							IComposeWindowService composeWindowService = composeWindowServiceFactory.Invoke();
							if (mailAccount != null)
							{
								// This lambda runs on a worker thread, so window creation is
								// marshalled to the UI dispatcher and not awaited.
								uiDispatcher.InvokeAsync(() => composeWindowService.ComposeNewMail(mailMessageContext, mailAccount.Account));
							}

							// Set even when no account was given and no window opened.
							innerMapiHandled = true;
						}
					}
					finally
					{
						// The MAPI file is deleted whether loading succeeded or threw. A failed
						// delete is swallowed so it cannot replace the original outcome.
						try
						{
							File.Delete(mapiFileName);
						}
						catch { }
					}

					return innerMapiHandled;
				});
			}
			else
			{
				logger.Log("MAPIHandler: invalid value for -mapi argument: " + (mapiFileName ?? "null"));
			}
			return mapiHandled;
		}

		/// <summary>
		/// Copies the address and display name, stripping single quotes from both ends of the name,
		/// so "'Ann Lee'" becomes "Ann Lee"; a null name stays null.
		/// </summary>
		private static MailMessageSummaryAddress CreateMailMessageSummaryAddress(MailboxAddress mailBox, MailMessageSummaryAddressTypes type) => new MailMessageSummaryAddress
		{
			Type = type,
			Address = mailBox.Address,
			Name = mailBox.Name?.Trim('\'')
		};


		private void HandleFile(IMailAccount mailAccount, string filePath)
		{
			try
			{
				FileInfo fileInfo = new FileInfo(filePath);
				// Checked again because the file may have gone since HandleArguments tested it.
				if (fileInfo.Exists)
				{
					// The extension match ignores case, so .EML also opens; any other extension is
					// silently ignored.
					if (string.Compare(fileInfo.Extension, ".eml", true) == 0)
						HandleEmlFile(mailAccount, fileInfo);
				}
				else
				{
					logger.Log($"HandleFile: File '{filePath}' does not exist.");
				}
			}
			catch (Exception ex)
			{
				// Errors from reading or displaying the file are logged and not rethrown.
				logger.LogException(ex);
			}
		}


		private void HandleEmlFile(IMailAccount mailAccount, FileInfo fileInfo)
		{
			// The temp data service turns the file into a summary, so the usual summary and
			// message view models can be built from it.
			IMailMessageSummary mailMessageSummary = tempDataService.SaveEmlFileAsSummary(fileInfo.FullName);
			// The factory works on collections, so the single summary is wrapped in an array and
			// the one result taken with First.
			MailMessageSummaryViewModel mailMessageSummaryViewModel = mailMessageSummaryViewModelFactory.Create(null, new IMailMessageSummaryLight[] { mailMessageSummary }, new SearchOptions()).First();
			MailMessageViewModel mailMessageViewModel = mailMessageViewModelFactory.Invoke(mailMessageSummaryViewModel);

			// SourceAccount is null when no account was supplied; SourceFileInfo links the viewer
			// to the file it was opened from.
			mailViewerWindowService.ShowMailViewerWindow(
				new MailViewContext
				{
					SourceAccount = mailAccount?.Account,
					MailMessage = mailMessageViewModel,
					SearchOptions = mailMessageSummaryViewModel.SearchOptions,
				},
				new MailViewerWindowContext
				{
					Application = applicationLazy.Value,
					Localization = localization,
					SourceFileInfo = fileInfo
				});
		}

	}
}
