/*
 * Keeps one shared provider that decides which types MVC treats as controllers: a type must pass
 * the framework's usual test, must not be excluded and must be included. RegisterController marks
 * a type as included and adds an application part listing just that type, so it is found even
 * outside the scanned assemblies; UnRegisterController marks it excluded. Because exclusion is
 * checked as well, a type that is both registered and unregistered is not a controller.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.Extensions.DependencyInjection;
using System.Reflection;

namespace Jalvavik.Api.Core.Controllers
{
    public static class ApiControllerExclusionExtension
    {
        public static IServiceCollection UnRegisterController<T>(this IServiceCollection services) where T : ControllerBase
        {
            ApiControllerExclusionFeatureProvider.Exclude<T>();
            return services;
        }

        public static IServiceCollection RegisterController<T>(this IServiceCollection services) where T : ControllerBase
        {
            ApiControllerExclusionFeatureProvider.Include<T>();
            
            services.AddControllers().PartManager.ApplicationParts.Add(ControllerRegistrar<T>.Create());
            return services;
        }
    }

    public class ApiControllerExclusionFeatureProvider : ControllerFeatureProvider
    {
        /// <summary>
        /// Created on first use and kept in static state, so calls made before or after AddApi all
        /// reach the same two sets.
        /// </summary>
        private static ApiControllerExclusionFeatureProvider? _instance = null;
        private readonly HashSet<TypeInfo> _controllersToExclude = new();
        private readonly HashSet<TypeInfo> _controllersToInclude = new();

        private ApiControllerExclusionFeatureProvider() { }

        public static ApiControllerExclusionFeatureProvider GetInstance()
        {
            if(_instance == null)
            {
                _instance = new ApiControllerExclusionFeatureProvider();
            }
            return _instance;
        }

        public static void Exclude<T>() where T : ControllerBase
        {
            GetInstance()._controllersToExclude.Add(typeof(T).GetTypeInfo());
        }

        public static void Include<T>() where T : ControllerBase
        {
            GetInstance()._controllersToInclude.Add(typeof(T).GetTypeInfo());
        }

        private static bool IsExluded(TypeInfo typeInfo) => GetInstance()._controllersToExclude.Contains(typeInfo);
        private static bool IsIncluded(TypeInfo typeInfo) => GetInstance()._controllersToInclude.Contains(typeInfo);

        protected override bool IsController(TypeInfo typeInfo)
        {
            // A type that was never included is refused even if it looks like a controller, so
            // controllers in scanned assemblies that were not registered are not exposed.
            return base.IsController(typeInfo) && !IsExluded(typeInfo) && IsIncluded(typeInfo);
        }
    }

    public class ControllerRegistrar<T> : ApplicationPart, IApplicationPartTypeProvider where T : ControllerBase
    {
        public override string Name => $"{typeof(T).Name}ApplicationPart";

        public IEnumerable<TypeInfo> Types => new[] { typeof(T).GetTypeInfo() };

        public static ControllerRegistrar<T> Create() => new ControllerRegistrar<T>();

    }
}
