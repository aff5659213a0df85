// Stand-ins for the feedback upload to the maker's cloud storage, which cannot be had: stand-ins inside the library
// because the record-feedback registrations name them with the suite's own types. The resumable uploader, its upload
// session provider, the sender over them and the package builder have no caller beyond those registrations: the
// stand-in FeedbackUploadCoordinator (which the registration starts) sends nothing, so none of them is asked to work
// and they carry no member.
using System;
using System.Net.Http;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Feedback;

public interface IFeedbackUploader
{
}

public interface IUploadSessionProvider
{
}

public interface IFeedbackSender
{
}

public interface IFeedbackPackageBuilder
{
}

public sealed class ResumableFeedbackUploader : IFeedbackUploader
{
    public ResumableFeedbackUploader(HttpClient httpClient)
    {
    }
}

public sealed class GoogleCloudUploadSessionProvider : IUploadSessionProvider
{
    public GoogleCloudUploadSessionProvider(HttpClient httpClient)
    {
    }
}

public sealed class FeedbackSender : IFeedbackSender
{
    public FeedbackSender(IFeedbackUploader uploader, IUploadSessionProvider sessions, ILogger logger, IFeedbackTelemetry telemetry, string clientName)
    {
    }
}

public sealed class FeedbackPackageBuilder : IFeedbackPackageBuilder
{
}

/// <summary>
/// Creates the upload coordinator on first resolve.
/// </summary>
public static class FeedbackUploadCoordinatorRegistration
{
    public static IFeedbackUploadCoordinator RegisterAndStartCoordinator(OfficeSuite.DependencyInjection.IServiceProvider provider)
    {
        return new FeedbackUploadCoordinator();
    }
}
