/*
 * Tests how ApiResponseFactory builds envelopes for single items, lists, paged lists and messages,
 * and how an envelope becomes an MVC ObjectResult. The status code of that result comes from the
 * envelope's ResponseErrorCode. The ApiControllerResponses helpers are checked to wrap a message
 * in an envelope with the matching code and status.
 */
using Jalvavik.Api.Core.Enums;
using Jalvavik.Api.Core.Response;
using Jalvavik.Api.Core.Response.Factory;
using Microsoft.AspNetCore.Mvc;

namespace Jalvavik.Api.Core.Tests;

public class ResponseTests
{
    /// <summary>
    /// These two items are shared by the tests, and the paged test checks that the same array
    /// instance comes back.
    /// </summary>
    private static readonly EchoItem[] Items = [new() { Name = "a" }, new() { Name = "b" }];

    [Fact]
    public void FactoryBuildsEachEnvelope()
    {
        var single = ApiResponseFactory.Create(ResponseErrorCode.Success, Items[0]);
        Assert.Same(Items[0], single.Response);
        Assert.Equal("Success", single.ErrorCodeStr);

        var list = ApiResponseFactory.CreateListResponse(ResponseErrorCode.Success, Items);
        // TotalCount is taken from the number of items passed, here 2.
        Assert.Equal(2, list.TotalCount);

        var message = ApiResponseFactory.Create(ResponseErrorCode.NotFound, "missing");
        Assert.Equal(ResponseErrorCode.NotFound, message.ErrorCode);
        Assert.Equal("missing", message.Message);
    }

    /// <summary>
    /// Worked rows: begin 0, count 10, total 25 gives next 10 and 3 pages; begin 20 would reach 30,
    /// but next is held at the total of 25.
    /// </summary>
    [Theory]
    [InlineData(0, 10, 25, 10, 3)]
    [InlineData(20, 10, 25, 25, 3)]
    public void PagedEnvelopesComputeNextIndexAndPageCount(int begin, int count, int total, int next, int pages)
    {
        var paged = ApiResponseFactory.CreatePagedListResponse(Items, total, begin, count, ResponseErrorCode.Success);
        // This raw variant takes the code type as an explicit generic argument and must give the
        // same paging numbers as the typed one.
        var raw = ApiResponseFactory.CreatePagedListRawResponse<ResponseErrorCode>(Items, total, begin, count, ResponseErrorCode.Success);

        Assert.Equal((total, pages, next, begin), (paged.TotalCount, paged.PageCount, paged.NextIndex, paged.CurrentIndex));
        Assert.Equal((total, pages, next, begin), (raw.TotalCount, raw.PageCount, raw.NextIndex, raw.CurrentIndex));
        // The paged envelope holds the caller's array itself, not a copy.
        Assert.Same(Items, paged.Response);
    }

    [Theory]
    [InlineData(ResponseErrorCode.Success, 200)]
    [InlineData(ResponseErrorCode.NotFound, 404)]
    [InlineData(ResponseErrorCode.Forbidden, 403)]
    [InlineData(ResponseErrorCode.Unauthorized, 401)]
    [InlineData(ResponseErrorCode.BadRequest, 400)]
    [InlineData(ResponseErrorCode.Fatal, 500)]
    public void AsActionResultTakesTheStatusFromTheCode(ResponseErrorCode code, int status)
    {
        var envelope = ApiResponseFactory.Create(code, "text");

        var result = Assert.IsType<ObjectResult>(envelope.AsActionResult());

        Assert.Equal(status, result.StatusCode);
        // The envelope itself is the result's body, so it is serialized as it is.
        Assert.Same(envelope, result.Value);
    }

    [Fact]
    public void ControllerResponsesWrapMessagesWithTheMatchingCode()
    {
        (IActionResult Result, int Status, ResponseErrorCode Code)[] cases =
        [
            (ApiControllerResponses.OkResponse("m"), 200, ResponseErrorCode.Success),
            (ApiControllerResponses.NotFoundResponse("m"), 404, ResponseErrorCode.NotFound),
            (ApiControllerResponses.BadRequestResponse("m"), 400, ResponseErrorCode.BadRequest),
            (ApiControllerResponses.UnauthorizedResponse("m"), 401, ResponseErrorCode.Unauthorized),
            (ApiControllerResponses.ForbiddenResponse("m"), 403, ResponseErrorCode.Forbidden),
            (ApiControllerResponses.FatalResponse("m", new Exception("hidden")), 500, ResponseErrorCode.Fatal),
        ];

        foreach (var (result, status, code) in cases)
        {
            var objectResult = Assert.IsType<ObjectResult>(result);
            var envelope = Assert.IsAssignableFrom<IApiResponseMessage>(objectResult.Value);
            // StatusCode is nullable on ObjectResult. The interface's ErrorCode is cast back to
            // the enum so it can be compared.
            Assert.Equal((status, code, "m"), (objectResult.StatusCode!.Value, (ResponseErrorCode)envelope.ErrorCode, envelope.Message));
        }
    }
}
