/*
 * Copies the Firebase web app settings needed for Graph notifications into read-only properties
 * once, at construction, renaming AppID, ProjectID and MessagingSenderId to the interface's names.
 */
using MiraLor;
using OfficeSuite.Organizer.Graph.Notifications.Firebase;

namespace OfficeSuite.Organizer.App.Notifications;

public sealed class GraphFirebaseConfig : IGraphFirebaseConfig
{
    public GraphFirebaseConfig(FirebaseWebAppConfig firebaseConfig)
    {
        ApiKey = firebaseConfig.ApiKey;
        AppId = firebaseConfig.AppID;
        ProjectId = firebaseConfig.ProjectID;
        SenderId = firebaseConfig.MessagingSenderId;
    }
    
    public string ApiKey { get; }
    public string AppId { get; }
    public string ProjectId { get; }
    public string SenderId { get; }
}
