/*
 * Builds a CORS policy that checks each request origin against a list of allowed origins, written
 * either as full origins or as wildcard host patterns, and logs a warning for each refused origin.
 * SetupCORSForOrigins turns the list into a predicate through CreateOriginFilter and adds it to
 * the policy builder.
 */
using Microsoft.AspNetCore.Cors.Infrastructure;
using Jalvavik.Monitoring;

namespace Jalvavik.Api.Core.CORS
{

    public static class CorsUtils
    {
        public static CorsPolicyBuilder SetupCORSForOrigins(this CorsPolicyBuilder builder, params string[] origins)
        {
            // Because credentials are allowed, each origin is judged by the predicate rather than
            // a blanket wildcard; any header and method are accepted once the origin passes.
            return builder.SetIsOriginAllowed(CreateOriginFilter(origins))
                          .AllowAnyHeader()
                          .AllowAnyMethod()
                          .AllowCredentials();
        }

        private static Func<string, bool> CreateOriginFilter(params string[] allowedOrigins)
        {
            return (requestOrigin) =>
            {
                // An origin that is not an absolute URI, such as "null", is refused.
                if (!Uri.TryCreate(requestOrigin, UriKind.Absolute, out var requestOriginUri))
                    return false;

                // Wildcard *.host.name
                var isMatch = Array.Exists(allowedOrigins, (allowedOrigin) =>
                {
                    if (allowedOrigin.Contains("*."))
                    {
                        var parts = allowedOrigin.Split("*.");
                        var host = parts[1];
                        // A scheme written before the wildcard must match as well.
                        var isSameScheme = parts[0].Length == 0 || parts[0] == requestOriginUri.Scheme + Uri.SchemeDelimiter;
                        return isSameScheme && (requestOriginUri.Host == host
                            || requestOriginUri.Host.EndsWith("." + host, StringComparison.Ordinal));
                    }
                    else
                    {
                        var allowedOriginUri = new Uri(allowedOrigin);
                        // Scheme, host and port must all match, as together they make the origin.
                        return allowedOriginUri.Scheme == requestOriginUri.Scheme
                            && allowedOriginUri.Host == requestOriginUri.Host
                            && allowedOriginUri.Port == requestOriginUri.Port;
                    }
                });

                if (!isMatch)
                {
                    MonitoringService.Instance.LogWarning("CORS rule: Request refused for {requestOrigin}", requestOrigin);
                }

                return isMatch;
            };
        }
    }
}
