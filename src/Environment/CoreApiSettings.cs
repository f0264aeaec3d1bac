namespace Jalvavik.Api.Core.Environment;



/// <summary>
/// Process-wide static state, shared by every caller with no synchronization.
/// </summary>
internal static class CoreApiSettings
{
    /// <summary>
    /// Defaults to false, so error details stay hidden until enabled.
    /// </summary>
    public static bool DoExposeException { get; set; } = false;

    public static bool DoSupportXmlInputOutput { get; set; } = false;

    /// <summary>
    /// Set by <see cref="Filters.LogRequestInputOutputFilterAttribute"/>; the log middleware logs bodies only when it is on.
    /// </summary>
    public static bool DoLogRequestInputOutput { get; set; } = false;

    public static bool AddLogRequestInputOutputAsLogs { get; set; } = false;
}
