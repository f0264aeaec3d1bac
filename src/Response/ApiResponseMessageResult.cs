namespace Jalvavik.Api.Core.Response;

/// <summary>
/// Error body written by the filters and middlewares.
/// </summary>
public class ApiResponseMessageResult
{
    public int ErrorCodeInt { get; set; }
    public string ErrorCodeStr { get; set; } = string.Empty;
    public string Message { get; set; } = string.Empty;
}

/// <summary>
/// Error body for an invalid model, with the validation messages.
/// </summary>
public class ApiValidationResponseResult : ApiResponseMessageResult
{
    public List<string> Errors { get; set; } = [];
}
