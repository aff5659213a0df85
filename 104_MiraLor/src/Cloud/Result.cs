namespace MiraLor.Cloud;

/// <summary>
/// Pairs a success flag with a response; failures built in TelreZoIntegration carry a null
/// response.
/// </summary>
public class Result<T>
{
    public Result(bool isSuccess, T response)
    {
        IsSuccess = isSuccess;
        Response = response;
    }

    public bool IsSuccess { get; }

    public T Response { get; }
}
