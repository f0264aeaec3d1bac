namespace Jalvavik.Api.Core.Envirenment;



/// <summary>
/// Process-wide static state, shared by every caller with no synchronization.
/// </summary>
internal static class CoreApiSettings
{
    /// <summary>
    /// Defaults to false, so error details stay hidden until enabled.
    /// </summary>
    public static bool DoExposeException { get; set; } = false;
}
