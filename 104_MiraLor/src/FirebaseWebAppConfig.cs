/*
 * Holds the four values of a Firebase Web App configuration, each required and fixed at
 * construction; the get-only properties expose them unchanged.
 */
using System;

namespace MiraLor
{
    /// <summary>
    /// Data holder for Firebase Web App configuration
    /// </summary>
    public class FirebaseWebAppConfig
    {
        public FirebaseWebAppConfig(string apiKey, string appId, string projectId, string messagingSenderId)
        {
            // Null checks run in argument order, so when several arguments are null the exception
            // names the earliest one.
            ApiKey = apiKey ?? throw new ArgumentNullException(nameof(apiKey));
            AppID = appId ?? throw new ArgumentNullException(nameof(appId));
            ProjectID = projectId ?? throw new ArgumentNullException(nameof(projectId));
            MessagingSenderId = messagingSenderId ?? throw new ArgumentNullException(nameof(messagingSenderId));
        }

        public string ApiKey { get; }
        public string AppID { get; }
        public string ProjectID { get; }
        public string MessagingSenderId { get; }
    }
}
