using Microsoft.Extensions.DependencyInjection;

namespace Jalvavik.Api.Core.Extensions
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Determines whether the specified service type is already registered in <see cref="IServiceCollection"/>.
        /// </summary>
        /// <param name="services">The services.</param>
        /// <returns>True if the service type is registered; otherwise, false.</returns>
        public static bool IsRegistered<TService>(this IServiceCollection services)
        {
            // Compares service types exactly, so a keyed registration or one for a derived type
            // also counts, and an open generic registration does not match a closed type.
            return services.Any(sd => sd.ServiceType == typeof(TService));
        }
    }
}
