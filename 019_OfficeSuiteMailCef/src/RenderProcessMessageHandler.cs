/*
 * Handles CEF render-process notifications but acts only on uncaught JavaScript exceptions, which
 * it writes as one multi-line error log entry. The context and focus callbacks do nothing.
 */
using System.Text;
using OfficeSuite.Framework;
using CefSharp;

namespace OfficeSuite.Mail.Cef;

public class RenderProcessMessageHandler : IRenderProcessMessageHandler
{
	private readonly ILogger logger;

	public RenderProcessMessageHandler(ILogger logger)
	{
		// The logger is required at construction because OnUncaughtException writes to it with no
		// null check.
		QuareFen.Guard.ArgumentIsNotNull(logger);
		this.logger = logger;
	}

	public void OnContextCreated(IWebBrowser browserControl, IBrowser browser, IFrame frame)
	{

	}

	public void OnContextReleased(IWebBrowser browserControl, IBrowser browser, IFrame frame)
	{
	}

	public void OnFocusedNodeChanged(IWebBrowser browserControl, IBrowser browser, IFrame frame, IDomNode node)
	{
	}

	public void OnUncaughtException(IWebBrowser browserControl, IBrowser browser, IFrame frame, JavascriptException exception)
	{
		var logMessage = new StringBuilder();
		logMessage.AppendLine("JAVASCRIPT EXCEPTION");
		logMessage.AppendLine(exception?.Message);
		logMessage.AppendLine($"URL: {browserControl?.Address}, IsLoading: {browserControl?.IsLoading}");

		// Each stack frame adds one line with its line, column, function and source name, so the
		// entry shows the whole script call chain.
		foreach (var stackFrame in exception.StackTrace)
		{
			logMessage.AppendLine($"Line Number: {stackFrame.LineNumber}, Column Number: {stackFrame.ColumnNumber}, Function Name: {stackFrame.FunctionName}, Source Name: {stackFrame.SourceName}");
		}

		logger.LogError(logMessage.ToString());
	}
}
