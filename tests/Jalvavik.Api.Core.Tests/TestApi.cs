using Jalvavik.Api.Core.Dependency;
using Jalvavik.Monitoring;
using Jalvavik.Monitoring.Abstract;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

// The library keeps process-wide settings (CoreApiSettings, the controller list, the language
// context), so the hosts of these tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jalvavik.Api.Core.Tests;

/// <summary>
/// Starts an in-process host the way a program joins the library: AddApi, the registrations,
/// the pipeline, then the controllers mapped.
/// </summary>
internal static class TestApi
{
    public static async Task<WebApplication> StartAsync(
        Action<IServiceCollection> register,
        Action<WebApplication> pipeline,
        Action<ApiOptions>? options = null,
        CapturedLogs? logs = null)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseTestServer();
        builder.Logging.ClearProviders();
        if (logs != null)
            builder.Logging.AddProvider(logs);
        builder.Services.AddSingleton(typeof(IMonitoringService<>), typeof(MonitoringService<>));
        builder.Services.AddApi(options ?? (_ => { }));
        register(builder.Services);

        var app = builder.Build();
        pipeline(app);
        app.MapControllers();
        await app.StartAsync();
        return app;
    }
}

/// <summary>
/// Keeps each log line with the properties of the scopes it was written in.
/// </summary>
internal sealed class CapturedLogs : ILoggerProvider, ISupportExternalScope, ILogger
{
    private IExternalScopeProvider? _scopes;

    public List<(string Message, Dictionary<string, object?> Properties)> Lines { get; } = [];

    public ILogger CreateLogger(string categoryName) => this;

    public void SetScopeProvider(IExternalScopeProvider scopeProvider) => _scopes = scopeProvider;

    public IDisposable? BeginScope<TState>(TState state) where TState : notnull => _scopes?.Push(state);

    public bool IsEnabled(LogLevel logLevel) => true;

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
        var properties = new Dictionary<string, object?>();
        _scopes?.ForEachScope((scope, all) =>
        {
            if (scope is IEnumerable<KeyValuePair<string, object?>> pairs)
                foreach (var pair in pairs)
                    all[pair.Key] = pair.Value;
        }, properties);
        lock (Lines)
            Lines.Add((formatter(state, exception), properties));
    }

    public void Dispose() { }
}
