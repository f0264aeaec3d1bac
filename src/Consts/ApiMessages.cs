/*
 * Holds a shared success message string for use inside this assembly.
 */
namespace Jalvavik.Api.Core.Consts;

internal static class ApiMessages
{
    public const string SuccessMessage = "Success";
}
