/*
 * Builds the sample host: open generic monitoring as a singleton, the API with XML input and
 * output, the sample controller, then the API middleware before controller mapping.
 */
using Example;
using Jalvavik.Api.Core.Controllers;
using Jalvavik.Api.Core.Dependency;
using Jalvavik.Monitoring;
using Jalvavik.Monitoring.Abstract;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddSingleton(typeof(IMonitoringService<>), typeof(MonitoringService<>));
builder.Services.AddApi(options => options.SupportXmlInputOutput = true);
builder.Services.RegisterController<ContactCardsController>();

var app = builder.Build();
app.UseApi();
app.MapControllers();
app.Run();
