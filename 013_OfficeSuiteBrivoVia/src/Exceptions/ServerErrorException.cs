/*
 * Carries an ApplicationsServerError and prints its error and message fields ahead of the base
 * exception text in ToString. The Message property stays at the default text, because no message
 * is passed to the base constructor.
 */
using System;
using OfficeSuite.BrivoVia.Data;

namespace OfficeSuite.BrivoVia.Exceptions
{
	public class ServerErrorException : BrivoViaException
	{
		public ServerErrorException(ApplicationsServerError serverError)
		{
			ServerError = serverError;
		}

		public ApplicationsServerError ServerError { get; }

		public override string ToString()
		{
			return $"{GetServerInfoMessage()}{Environment.NewLine} {base.ToString()}";
		}

		private string GetServerInfoMessage()
		{
			return $"Server returned error:'{ServerError.Error}' with message: '{ServerError.Message}'";
		}
	}
}
