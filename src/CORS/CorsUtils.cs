using Microsoft.AspNetCore.Cors.Infrastructure;
using Jalvavik.Monitoring;

namespace Jalvavik.Api.Core.CORS
{

    public static class CorsUtils
    {
        public static CorsPolicyBuilder SetupCORSForOrigins(this CorsPolicyBuilder builder, params string[] origins)
        {
            // AllowCredentials is allowed together with a predicate origin check; ASP.NET Core
            // rejects it only when combined with AllowAnyOrigin.
            return builder.SetIsOriginAllowed(CreateOriginFilter(origins))
                          .AllowAnyHeader()
                          .AllowAnyMethod()
                          .AllowCredentials();
        }

        private static Func<string, bool> CreateOriginFilter(params string[] allowedOrigins)
        {
            return (requestOrigin) =>
            {
                // Throws UriFormatException if the request origin is not an absolute URI.
                var tempRequestOriginPath = new Uri(requestOrigin);

                // Wildcard *.host.name
                var isMatch = Array.Exists(allowedOrigins, (allowedOrigin) =>
                {
                    if (allowedOrigin.Contains("*."))
                    {
                        var host = allowedOrigin.Split("*.")[1];
                        // Matches the bare host and any subdomain depth, so a.example.com and
                        // a.b.example.com pass but badexample.com does not.
                        return tempRequestOriginPath.Host == host
                            || tempRequestOriginPath.Host.EndsWith("." + host, StringComparison.Ordinal);
                    }
                    else
                    {
                        var tempCfgAllowedOriginPath = new Uri(allowedOrigin);
                        // Only hosts are compared, so a different scheme or port on the same host
                        // is still accepted.
                        return tempCfgAllowedOriginPath.Host == tempRequestOriginPath.Host;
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
