/*
 * A sample API with one controller: Get answers a fixed contact card through the response factory,
 * and Post echoes the bound request's phone and language in an OK response. The request's Language
 * and PhoneNumber attributes mark its properties for the library's validation.
 */
using Jalvavik.Api.Core.Abstract;
using Jalvavik.Api.Core.Enums;
using Jalvavik.Api.Core.Response;
using Jalvavik.Api.Core.Response.Factory;
using Jalvavik.Api.Core.Validation;
using Microsoft.AspNetCore.Mvc;

namespace Example;

public class ContactCardDto : BaseApiResponseDto
{
    public string Name { get; set; } = string.Empty;
    public string Phone { get; set; } = string.Empty;
}

public class ContactCardRequest
{
    [Language]
    public string Language { get; set; } = "en";

    [PhoneNumber]
    public string? Phone { get; set; }
}

/// <summary>
/// Served at api/v1/contactCards.
/// </summary>
public class ContactCardsController : ApiBaseController
{
    [HttpGet]
    public IActionResult Get()
        => ApiResponseFactory.Create(ResponseErrorCode.Success, new ContactCardDto { Name = "Ada", Phone = "0612345678" }).AsActionResult();

    [HttpPost]
    public IActionResult Post(ContactCardRequest request)
        => ApiControllerResponses.OkResponse($"Saved {request.Phone} in {request.Language}");
}
