/*
 * Forwards Firebase messaging log calls for errors, info and warnings to the log4net logger passed
 * in. The methods are virtual so a subclass can redirect them.
 */
using Firebase.Cloud.Messaging;
using log4net;

namespace MiraLor.Firebase;

public class FirebaseLogger : IFirebaseLog
{
	private readonly ILog logger;

	public FirebaseLogger(ILog logger)
	{
		this.logger = logger;
	}

	public virtual void Error(string logText)
	{
		logger.Error(logText);
	}

	public virtual void Info(string logText)
	{
		logger.Info(logText);
	}

	public virtual void Warn(string logText)
	{
		logger.Warn(logText);
	}
}
