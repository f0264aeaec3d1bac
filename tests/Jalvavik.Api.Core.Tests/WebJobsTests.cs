/*
 * Starts a real in-process host for each test through TestApi and sends HTTP requests to the
 * controllers in TestControllers. The tests cover several parts of the library working together.
 * These are controller registration and versioned camel-case routes, model validation that runs
 * before the action, and exception handling through middleware or a filter. They also cover
 * translated error messages and correlation headers, logging of request and response bodies,
 * request origin and context metadata, and XML bodies.
 */
using System.Net;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;
using Jalvavik.Api.Core.Controllers;
using Jalvavik.Api.Core.Dependency;
using Jalvavik.Api.Core.Extensions;
using Jalvavik.Api.Core.Middleware;
using Jalvavik.Api.Core.Model;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.TestHost;

namespace Jalvavik.Api.Core.Tests;

public class WebJobsTests
{
    /// <summary>
    /// The body is parsed as JSON whatever the status, because error responses are JSON envelopes
    /// too.
    /// </summary>
    private static async Task<(HttpStatusCode Status, JsonElement Body)> GetJsonAsync(HttpClient client, string path)
    {
        var response = await client.GetAsync(path);
        return (response.StatusCode, JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement);
    }

    [Fact]
    public async Task OnlyRegisteredControllersAreServedOnCamelCaseVersionedRoutes()
    {
        await using var app = await TestApi.StartAsync(services =>
        {
            services.RegisterController<OrderItemsController>();
            services.RegisterController<HiddenItemsController>();
            // Unregistering after registering removes the controller, so hiddenItems must then
            // give 404.
            services.UnRegisterController<HiddenItemsController>();
        }, app => app.UseApi());
        var client = app.GetTestClient();

        var served = await client.GetAsync("/api/v1/orderItems");
        Assert.Equal(HttpStatusCode.OK, served.StatusCode);
        // The controller echoes its route value, which shows that OrderItems is routed as
        // "orderItems" under api/v1.
        Assert.Equal("orderItems", await served.Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/v1/hiddenItems")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/v1/unlisted")).StatusCode);
    }

    [Fact]
    public async Task InvalidBodyGets400WithTheAttributesMessagesAndTheActionDoesNotRun()
    {
        await using var app = await TestApi.StartAsync(services => services.RegisterController<ContactsController>(), app => app.UseApi());
        var client = app.GetTestClient();
        // The counter is static, so it is reset before the request to be counted.
        ContactsController.Calls = 0;

        // Both the language "de" and the phone "123" are invalid. Phone is non-empty, so the
        // at-least-one rule passes, and the body must list both property errors.
        var bad = await client.PostAsync("/api/v1/contacts", new StringContent("""{"language":"de","phone":"123"}""", Encoding.UTF8, "application/json"));
        var body = JsonDocument.Parse(await bad.Content.ReadAsStringAsync()).RootElement;
        Assert.Equal(HttpStatusCode.BadRequest, bad.StatusCode);
        Assert.Equal("BadRequest", body.GetProperty("errorCodeStr").GetString());
        var errors = body.GetProperty("errors").EnumerateArray().Select(e => e.GetString()).ToList();
        Assert.Contains("Language must be one of the following values: Fr, En, Ar, fr, en, ar", errors);
        Assert.Contains("Phone must be of the local phone number format: (07-06-05)XXXXXXXX", errors);
        // A zero count shows that validation stopped the request before the action ran.
        Assert.Equal(0, ContactsController.Calls);

        // Valid values pass validation, reach the action and increment the counter once.
        var good = await client.PostAsync("/api/v1/contacts", new StringContent("""{"language":"fr","phone":"0612345678"}""", Encoding.UTF8, "application/json"));
        Assert.Equal(HttpStatusCode.OK, good.StatusCode);
        Assert.Equal(1, ContactsController.Calls);
    }

    /// <summary>
    /// The three ways errors can be handled: the pipeline added by UseApi, the error middleware
    /// alone, or the controller's filter attribute.
    /// </summary>
    public enum Pipeline { LogMiddleware, ErrorMiddleware, Filter }

    [Theory]
    [InlineData(Pipeline.LogMiddleware, false)]
    [InlineData(Pipeline.LogMiddleware, true)]
    [InlineData(Pipeline.ErrorMiddleware, false)]
    [InlineData(Pipeline.ErrorMiddleware, true)]
    [InlineData(Pipeline.Filter, false)]
    [InlineData(Pipeline.Filter, true)]
    public async Task ApiExceptionKeepsItsStatusAndAnyOtherGives500(Pipeline pipeline, bool exposeExceptions)
    {
        await using var app = await TestApi.StartAsync(
            services =>
            {
                // Only the filter variant uses the attributed controller; the other two use the
                // plain one.
                if (pipeline == Pipeline.Filter)
                    services.RegisterController<FilteredFailuresController>();
                else
                    services.RegisterController<FailuresController>();
            },
            app =>
            {
                // In the filter variant neither branch runs, so no middleware handles exceptions
                // and the filter must do it.
                if (pipeline == Pipeline.LogMiddleware)
                    app.UseApi();
                if (pipeline == Pipeline.ErrorMiddleware)
                    app.UseMiddleware<ApiGlobalErrorHandlingMiddleware>();
            },
            options => options.ExposeExceptions = exposeExceptions);
        var client = app.GetTestClient();
        var path = pipeline == Pipeline.Filter ? "/api/v1/filteredFailures/" : "/api/v1/failures/";

        var (apiStatus, apiBody) = await GetJsonAsync(client, path + "api");
        Assert.Equal(HttpStatusCode.BadRequest, apiStatus);
        // The body carries the code as an integer and as a name, and the thrown exception's
        // message stays in it.
        Assert.Equal(5, apiBody.GetProperty("errorCodeInt").GetInt32());
        Assert.Equal("BadRequest", apiBody.GetProperty("errorCodeStr").GetString());
        Assert.Equal("bad input", apiBody.GetProperty("message").GetString());

        var (otherStatus, otherBody) = await GetJsonAsync(client, path + "other");
        Assert.Equal(HttpStatusCode.InternalServerError, otherStatus);
        Assert.Equal("Fatal", otherBody.GetProperty("errorCodeStr").GetString());
        var message = otherBody.GetProperty("message").GetString()!;
        // With ExposeExceptions set, the message begins with the exception's type and text;
        // otherwise a fixed generic message hides them.
        if (exposeExceptions)
            Assert.StartsWith("System.InvalidOperationException: boom", message);
        else
            Assert.Equal("An error occurred while processing your request.", message);
    }

    [Fact]
    public async Task LogMiddlewareTranslatesTheFatalMessageAndReturnsCorrelationIds()
    {
        await using var app = await TestApi.StartAsync(services => services.RegisterController<FailuresController>(), app => app.UseApi());
        var request = new HttpRequestMessage(HttpMethod.Get, "/api/v1/failures/other");
        // The x-language header picks the language of the fatal message. The correlation id given
        // here must come back on the response.
        request.Headers.Add("x-language", "fr");
        request.Headers.Add("x-correlation-id", "corr-1");

        var response = await app.GetTestClient().SendAsync(request);

        var body = JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        Assert.Equal("Une erreur est survenue lors du traitement de votre demande.", body.GetProperty("message").GetString());
        Assert.Equal("corr-1", response.Headers.GetValues("x-correlation-id").Single());
        // The session correlation id header is also returned, and its value parses as a GUID.
        Assert.True(Guid.TryParse(response.Headers.GetValues("x-session-correlation-id").Single(), out _));
    }

    [Fact]
    public async Task LogMiddlewareLogsRequestAndResponseBodiesOfMarkedActions()
    {
        // The captured logs keep the properties of each log scope, so body fields and correlation
        // ids can be checked per line.
        var logs = new CapturedLogs();
        await using var app = await TestApi.StartAsync(services => services.RegisterController<ContactsController>(), app => app.UseApi(), logs: logs);
        var request = new HttpRequestMessage(HttpMethod.Post, "/api/v1/contacts/echo")
        {
            Content = new StringContent("""{"name":"Ada","count":3}""", Encoding.UTF8, "application/json"),
        };
        request.Headers.Add("x-correlation-id", "corr-2");

        var response = await app.GetTestClient().SendAsync(request);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var started = logs.Lines.Single(l => l.Message == "Request Echo started with Body").Properties;
        // Request body fields are flattened into properties such as "req.body.name", and the
        // request's correlation id is in scope.
        Assert.Equal("Ada", started["req.body.name"]);
        Assert.Equal("corr-2", started["x-correlation-id"]);
        var ended = logs.Lines.Single(l => l.Message == "Request Echo ended with Body").Properties;
        Assert.Equal(200, ended["res.statusCode"]);
        // The response status is logged as a number, and the full response text is logged as the
        // body.
        Assert.Equal(await response.Content.ReadAsStringAsync(), ended["res.body"]);
    }

    /// <summary>
    /// The first row takes the host from Referer. The second takes the host from Origin, plus the
    /// token and authentication flag set by middleware. The third has an Origin of "null", which
    /// gives an empty origin and no metadata.
    /// </summary>
    [Theory]
    [InlineData("Referer", "https://app.example.org/page", null, "app.example.org|none")]
    [InlineData("Origin", "https://web.example.org", "token-1", "web.example.org|token-1|True")]
    [InlineData("Origin", "null", null, "|none")]
    public async Task ControllerReadsRequestOriginAndTheHostsContextMetaData(string header, string url, string? token, string expected)
    {
        await using var app = await TestApi.StartAsync(services => services.RegisterController<ContextController>(), app =>
        {
            // This middleware runs before UseApi, so the metadata is on the context when the
            // controller reads it.
            app.Use((context, next) =>
            {
                if (token != null)
                    context.SetContextMetaData(new NonAuthenticatedContextMetaData { Token = token });
                return next(context);
            });
            app.UseApi();
        });
        var request = new HttpRequestMessage(HttpMethod.Get, "/api/v1/context");
        request.Headers.Add(header, url);

        var response = await app.GetTestClient().SendAsync(request);

        Assert.Equal(expected, await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Only the well-formed item with both elements passes. XML with a missing closing tag fails,
    /// and so does an item with no Count element.
    /// </summary>
    [Theory]
    [InlineData("<EchoItem><Name>Ada</Name><Count>3</Count></EchoItem>", HttpStatusCode.OK)]
    [InlineData("<EchoItem><Name>Ada</Name><Count>3</Count>", HttpStatusCode.BadRequest)]
    [InlineData("<EchoItem><Name>Ada</Name></EchoItem>", HttpStatusCode.BadRequest)]
    public async Task XmlControllerReadsAndAnswersXml(string xml, HttpStatusCode expected)
    {
        await using var app = await TestApi.StartAsync(services => services.RegisterController<XmlItemsController>(), app => app.UseApi(),
            options => options.SupportXmlInputOutput = true);

        var response = await app.GetTestClient().PostAsync("/api/v1/xmlItems", new StringContent(xml, Encoding.UTF8, "application/xml"));

        Assert.Equal(expected, response.StatusCode);
        if (expected == HttpStatusCode.OK)
        {
            Assert.Equal("application/xml", response.Content.Headers.ContentType!.MediaType);
            // The item is nested in the envelope's Response element, and its fields keep their
            // PascalCase names.
            var item = XElement.Parse(await response.Content.ReadAsStringAsync()).Element("Response")!;
            Assert.Equal("Ada", item.Element("Name")!.Value);
            Assert.Equal("3", item.Element("Count")!.Value);
        }
    }
}
