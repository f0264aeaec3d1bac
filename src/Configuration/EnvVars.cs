using Jalvavik.Api.Core.Extensions;

namespace Jalvavik.Api.Core.Configuration;

/// <summary>
/// this only one class responsible for retrieving environment variables for the ApiController's related options classes
/// </summary>
/// <remarks>
/// EnvVars is a static class that provides methods for retrieving environment variables for the ApiController's related options classes.
/// </remarks>
public static class EnvVars
{
  /// <summary>
    /// retrieves the env var value, then we use the return value as well by ref.
    /// </summary>
    /// <param name="EnvName">The environment name.</param>
    /// <param name="value">The value of the environment variable.</param>
    /// <returns>The value of the environment variable.</returns>
    public static string GetEnvValue(string EnvName, ref string value)
        {
        // A value that already passes IsValidStr is kept and the environment is not read; a
        // missing variable gives an empty string.
        if (!value.IsValidStr())
            value = System.Environment.GetEnvironmentVariable(EnvName) ?? string.Empty;

        return value;
        }

    /// <summary>
    /// retrieves the env var value, then we use the return value as well by ref.
    /// </summary>
    /// <param name="EnvName">The environment name.</param>
    /// <param name="value">The value of the environment variable.</param>
    /// <returns>The value of the environment variable.</returns>
    public static bool GetEnvValue(string EnvName, ref bool? value)
    {
        if (value == null)
        {
            var envValue = System.Environment.GetEnvironmentVariable(EnvName);
            // A missing variable or unparsable text becomes false, and that false is cached in
            // value for later calls.
            value = bool.TryParse(envValue, out var parsedValue) && parsedValue;
        }

        return value.Value;
    }

    /// <summary>
    /// retrieves the env var value, then we use the return value as well by ref.
    /// </summary>
    /// <param name="EnvName">The environment name.</param>
    /// <param name="value">The value of the environment variable.</param>
    /// <returns>The value of the environment variable.</returns>
    public static int GetEnvValue(string EnvName, ref int? value)
    {
        if (value == null)
        {
            var envValue = System.Environment.GetEnvironmentVariable(EnvName);
            // A missing variable or unparsable text becomes -1, which cannot be told apart from an
            // explicit "-1".
            value = int.TryParse(envValue, out var parsedValue) ? parsedValue : -1;
        }

        return value.Value;
    }
}
