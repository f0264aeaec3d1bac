/*
 * Extension methods that wire the API into the host. AddApi reads the caller's ApiOptions once,
 * right away, to set up versioning, formatters, the static core settings and the controller
 * provider, and it also registers the options; UseApi adds the global logging middleware.
 * AddApiMemoryCacheSupport and AddApiFilesSupport are separate opt-ins for a singleton cache and
 * the file service.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Jalvavik.Api.Core.Abstract;
using Jalvavik.Api.Core.Cache;
using Jalvavik.Api.Core.Controllers;
using Jalvavik.Api.Core.Environment;
using Jalvavik.Api.Core.Extensions;
using Jalvavik.Api.Core.Files;
using Jalvavik.Api.Core.Middleware;
using Jalvavik.Api.Core.MediaFormatters;
using Jalvavik.Localization;
using Jalvavik.Monitoring;
using System.Reflection;

namespace Jalvavik.Api.Core.Dependency
{
    /// <summary>
    /// Class ApiOptions.
    /// </summary>
    public class ApiOptions
    {
        /// <summary>
        /// Becomes the major part of the default API version, so 1 gives version 1.0, which is
        /// assumed for requests that name no version.
        /// </summary>
        public int ApiVersion { get; set; } = 1;
        public bool ExposeExceptions { get; set; } = false;
        public bool SupportXmlInputOutput { get; set; } = false;

        /// <summary>
        /// Copies the flags into static CoreApiSettings, so they hold for the whole process and the
        /// last AddApi call decides them.
        /// </summary>
        internal void SetCoreApiSettings()
        {
            CoreApiSettings.DoExposeException = ExposeExceptions;
            CoreApiSettings.DoSupportXmlInputOutput = SupportXmlInputOutput;
        }
    }

    /// <summary>
    /// Class ApiInjectorExtension.
    /// </summary>
    public static class ApiInjectorExtension
    {        
        /// <summary>
        /// Loads configuration and endpoints.
        /// </summary>
        public static IServiceCollection AddApi(this IServiceCollection services, Action<ApiOptions> options)
        {
            if (options == null)
            {
                throw new InvalidOperationException(nameof(options));
            }

            // The delegate runs twice: once through the options system when IOptions<ApiOptions>
            // is resolved, and once here on a local copy, since the versioning and formatter setup
            // need the values now.
            services.Configure(options);

            ApiOptions localOptions = new();
            options(localOptions);

            services.AddApiVersioning(e =>
            {
                e.DefaultApiVersion = new ApiVersion(localOptions.ApiVersion, 0);
                e.AssumeDefaultVersionWhenUnspecified = true;
                e.ReportApiVersions = true;
            }).AddApiExplorer(v =>
            {
                // The literal 'v' prefixes the formatted version in the explorer group names, and
                // SubstituteApiVersionInUrl fills the {version:apiVersion} segment of the base
                // route.
                v.GroupNameFormat = "'v'VVV";
                v.SubstituteApiVersionInUrl = true;
            });

            localOptions.SetCoreApiSettings();

            services.AddControllers(x =>
            {
                if (localOptions.SupportXmlInputOutput)
                {
                    // The built-in XML formatters are removed before the custom ones are added, so
                    // they cannot take XML requests or responses ahead of the custom ones.
                    x.InputFormatters.RemoveType<Microsoft.AspNetCore.Mvc.Formatters.XmlSerializerInputFormatter>();
                    x.OutputFormatters.RemoveType<Microsoft.AspNetCore.Mvc.Formatters.XmlSerializerOutputFormatter>();
                    x.InputFormatters.Add(new ApiXmlSerializerInputFormatter());
                    x.OutputFormatters.Add(new ApiXmlSerializerOutputFormatter());
                }
            }).ConfigureApiBehaviorOptions(behaviorOptions =>
            {
                // With this set, [ApiController] no longer answers invalid models with its own 400
                // response, which leaves ValidateModelFilter to build that response.
                behaviorOptions.SuppressModelStateInvalidFilter = true; //Turn off the automatic model state 
            })
            .ConfigureApplicationPartManager(manager =>
            {
                // Clearing all providers and adding only the exclusion provider means just the
                // types it accepts, those registered through RegisterController, become
                // controllers.
                manager.FeatureProviders.Clear(); // Remove all default controllers
                manager.FeatureProviders.Add(ApiControllerExclusionFeatureProvider.GetInstance()); // Add custom provider
            });

            //Will be the translator dependency
            Assembly translatorAssembly = typeof(BaseApiResponseDto).Assembly;
            services.AddTranslationsFromResource(translatorAssembly);
            // Translations are loaded from the resources of the assembly that holds
            // BaseApiResponseDto, and the translator's scoped language choice flag is switched on.
            TranslatorLanguageContext.UseScopedLanguageChoice = true;

            return services;
        }

        /// <summary>
        /// UseApi
        /// </summary>
        /// <param name="builder">IApplicationBuilder</param>
        /// <returns>IApplicationBuilder</returns>
        public static IApplicationBuilder UseApi(this IApplicationBuilder builder)
        {
            builder.UseMiddleware<ApiGlobalLogHandlingMiddleware>();
            // Logs a fixed version text at debug level each time the middleware is added.
            MonitoringService.Instance.LogDebug("jalvavik api package using {version}", "<Version>2.8.9</Version>");
            return builder;
        }

        /// <summary>
        /// Adds the API memory cache support.
        /// </summary>
        /// <typeparam name="TKey">The type of the t key.</typeparam>
        /// <typeparam name="TValue">The type of the t value.</typeparam>
        /// <param name="services">The services.</param>
        /// <param name="options">The options.</param>
        /// <returns>The services.</returns>
        /// <exception cref="System.InvalidOperationException">options</exception>
        public static IServiceCollection AddApiMemoryCacheSupport<TKey, TValue>(this IServiceCollection services, Action<MemoryCacheOptions> options) where TValue : class
        {
            if (options == null)
            {
                throw new InvalidOperationException(nameof(options));
            }

            var localOptions = new MemoryCacheOptions();
            options(localOptions);

            // When CacheName passes IsValidStr, the cache is a keyed singleton resolved by that
            // name; otherwise it is the unkeyed singleton for this key and value type. Both
            // factories share the one options object filled here.
            if (localOptions.CacheName.IsValidStr())
            {
                services.AddKeyedSingleton<IApiMemoryCache<TKey, TValue>>(localOptions.CacheName, (x, key) =>
                {
                    return new ApiMemoryCache<TKey, TValue>(Microsoft.Extensions.Options.Options.Create(localOptions));
                });
            }
            else
            {
                services.AddSingleton<IApiMemoryCache<TKey, TValue>>(x =>
                {
                    return new ApiMemoryCache<TKey, TValue>(Microsoft.Extensions.Options.Options.Create(localOptions));
                });
            }

            return services;
        }

        /// <summary>
        /// Adds the file storage: its options and <see cref="IFileService"/>.
        /// </summary>
        /// <param name="services">The services.</param>
        /// <param name="options">The options.</param>
        /// <returns>The services.</returns>
        /// <exception cref="System.InvalidOperationException">options</exception>
        public static IServiceCollection AddApiFilesSupport(this IServiceCollection services, Action<ApiFilesOptions> options)
        {
            if (options == null)
            {
                throw new InvalidOperationException(nameof(options));
            }

            services.Configure(options);
            // The options go through the options system, and a single FileService instance serves
            // the whole app.
            services.AddSingleton<IFileService, FileService>();
            return services;
        }
    }
}
