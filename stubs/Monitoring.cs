// Stand-in for the Jalvavik.Monitoring package, which can't be had here: the members that
// Jalvavik.Api.Core calls, handing the work to Microsoft.Extensions.Logging and to Activity.Current.
using System.Diagnostics;
using System.Text.Json;
using Jalvavik.Monitoring.Abstract;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Jalvavik.Monitoring
{
    public enum MonitoringLogLevel
    {
        Information = (int)LogLevel.Information,
        Error = (int)LogLevel.Error,
    }

    /// <summary>
    /// The process-wide service. Its lines go to the logging of the host whose container built a
    /// <see cref="MonitoringService{T}"/> last; before that they go nowhere.
    /// </summary>
    public class MonitoringService
    {
        public static MonitoringService Instance { get; } = new();

        internal ILogger Logger { get; set; } = NullLogger.Instance;

        public void AddTraceTags(params (string Key, object Value)[] tags)
        {
            foreach (var (key, value) in tags)
            {
                Activity.Current?.SetTag(key, value);
            }
        }

        public void LogWarning(string message, params object?[] args) => Logger.LogWarning(message, args);

        public void LogDebug(string message, params object?[] args) => Logger.LogDebug(message, args);

        public void LogException(Exception exception) => Logger.LogError(exception, "{Message}", exception.Message);
    }

    /// <summary>
    /// The <see cref="IMonitoringService{T}"/> over the host's <see cref="ILogger{T}"/>.
    /// </summary>
    public class MonitoringService<T> : IMonitoringService<T>
    {
        private readonly ILogger<T> _logger;

        public MonitoringService(ILogger<T> logger, ILoggerFactory loggerFactory)
        {
            _logger = logger;
            MonitoringService.Instance.Logger = loggerFactory.CreateLogger("Jalvavik.Monitoring");
        }

        public void AddTraceEvent(string name, params (string Key, object Value)[] attributes)
            => Activity.Current?.AddEvent(new ActivityEvent(name, tags: new ActivityTagsCollection(MonitoringLogContext.AsPairs(attributes))));

        public void LogInformation((string Key, object Value)[] attributes, string message, params object?[] args)
            => Log(MonitoringLogLevel.Information, attributes, message, args);

        public void Log(MonitoringLogLevel level, (string Key, object Value)[] attributes, string message, params object?[] args)
        {
            using (_logger.BeginScope(MonitoringLogContext.AsPairs(attributes)))
            {
                _logger.Log((LogLevel)level, message, args);
            }
        }

        public void LogException(Exception exception) => _logger.LogError(exception, "{Message}", exception.Message);
    }

    public static class MonitoringLogContext
    {
        /// <summary>
        /// Puts the properties in the logging scope of every line written until the scope is disposed.
        /// </summary>
        public static IDisposable PushProperties(params (string Key, object Value)[] properties)
            => MonitoringService.Instance.Logger.BeginScope(AsPairs(properties)) ?? NullScope.Instance;

        internal static List<KeyValuePair<string, object?>> AsPairs((string Key, object Value)[] properties)
            => properties.Select(p => new KeyValuePair<string, object?>(p.Key, p.Value)).ToList();

        private sealed class NullScope : IDisposable
        {
            public static readonly NullScope Instance = new();

            public void Dispose() { }
        }
    }
}

namespace Jalvavik.Monitoring.Abstract
{
    public interface IMonitoringService<T>
    {
        void AddTraceEvent(string name, params (string Key, object Value)[] attributes);

        void LogInformation((string Key, object Value)[] attributes, string message, params object?[] args);

        void Log(MonitoringLogLevel level, (string Key, object Value)[] attributes, string message, params object?[] args);

        void LogException(Exception exception);
    }
}

namespace Jalvavik.Monitoring.Extensions
{
    public static class LogAttributesExtension
    {
        /// <summary>
        /// The top-level fields of a JSON object as name and value; any other text gives none.
        /// </summary>
        public static Dictionary<string, object> GetObjectLogAttributes(this string body)
        {
            var attributes = new Dictionary<string, object>();
            try
            {
                using var document = JsonDocument.Parse(body);
                if (document.RootElement.ValueKind == JsonValueKind.Object)
                {
                    foreach (var property in document.RootElement.EnumerateObject())
                    {
                        attributes[property.Name] = property.Value.ValueKind == JsonValueKind.String
                            ? property.Value.GetString()!
                            : property.Value.GetRawText();
                    }
                }
            }
            catch (JsonException)
            {
            }

            return attributes;
        }
    }
}
