/*
 * Public view of a list response: the payload sequence plus its TotalCount.
 */
using Jalvavik.Api.Core.Abstract;

namespace Jalvavik.Api.Core.Response;

public interface IApiListResponse<TResponse> : IApiResponseMessage
    where TResponse : BaseApiResponseDto
{
    public IEnumerable<TResponse> Response { get; }
    public int TotalCount { get; }
}
