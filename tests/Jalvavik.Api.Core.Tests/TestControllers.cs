/*
 * Controllers and request and response types that the hosted tests in WebJobsTests register and
 * call. Each controller shows one feature: route naming, registration, validation of attributes,
 * body logging, error handling by filter, request metadata, or XML input and output.
 */
using Jalvavik.Api.Core.Abstract;
using Jalvavik.Api.Core.Enums;
using Jalvavik.Api.Core.Exceptions;
using Jalvavik.Api.Core.Filters;
using Jalvavik.Api.Core.Model;
using Jalvavik.Api.Core.Response;
using Jalvavik.Api.Core.Response.Factory;
using Jalvavik.Api.Core.Validation;
using Microsoft.AspNetCore.Mvc;

namespace Jalvavik.Api.Core.Tests;

public class OrderItemsController : ApiBaseController
{
    /// <summary>
    /// It returns the route's controller value, so a test can see the camel-case name that routing
    /// gave it.
    /// </summary>
    [HttpGet]
    public string Get() => $"{RouteData.Values["controller"]}";
}

public class HiddenItemsController : ApiBaseController
{
    [HttpGet]
    public string Get() => "hidden";
}

/// <summary>
/// This controller is never registered, so a request for it shows that unregistered controllers are
/// not served.
/// </summary>
public class UnlistedController : ApiBaseController
{
    [HttpGet]
    public string Get() => "unlisted";
}

/// <summary>
/// The request fails validation if Phone and Email are both unset or empty.
/// </summary>
[AtLeastOnePropertyRequired(nameof(Phone), nameof(Email))]
public class ContactRequest
{
    [Language]
    public string Language { get; set; } = "en";

    [PhoneNumber]
    public string? Phone { get; set; }

    public string? Email { get; set; }
}

public class EchoItem : BaseApiResponseDto
{
    public string Name { get; set; } = string.Empty;
    public int Count { get; set; }
}

public class ContactsController : ApiBaseController
{
    /// <summary>
    /// This static counter shows whether the action ran after validation. Tests reset it, because
    /// it lives for the whole process.
    /// </summary>
    public static int Calls;

    [HttpPost]
    public IActionResult Post(ContactRequest request)
    {
        Calls++;
        return ApiControllerResponses.OkResponse(request.Language);
    }

    [HttpPost("echo")]
    [LogRequestInputOutputFilter(true)]
    public IActionResult Echo(EchoItem item) => ApiResponseFactory.Create(ResponseErrorCode.Success, item).AsActionResult();
}

public class FailuresController : ApiBaseController
{
    [HttpGet("api")]
    public IActionResult Api() => throw new ApiBadRequestException("bad input");

    [HttpGet("other")]
    public IActionResult Other() => throw new InvalidOperationException("boom");
}

/// <summary>
/// It inherits both failing actions, so errors are handled by this filter alone, with no error
/// middleware in the pipeline.
/// </summary>
[ErrorHandlingFilter]
public class FilteredFailuresController : FailuresController
{
}

public class ContextController : ApiBaseController
{
    [HttpGet]
    public string Get()
        => $"{RequestMetaData.RequestOrigin}|{(TryGetContextMetaData(out var data) ? data.Token + "|" + MetaData.IsAuthenticated : "none")}";
}

public class XmlItemsController : ApiBaseXmlContextController<NonAuthenticatedContextMetaData>
{
    [HttpPost]
    public IActionResult Post(EchoItem item) => ApiResponseFactory.Create(ResponseErrorCode.Success, item).AsActionResult();
}
