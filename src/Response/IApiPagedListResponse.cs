/*
 * Adds page count and indexes to the list contract, and inherits TotalCount, which implementations
 * may fill from a stored total.
 */
using Jalvavik.Api.Core.Abstract;

namespace Jalvavik.Api.Core.Response;

public interface IApiPagedListResponse<TResponse> : IApiListResponse<TResponse>, IApiResponseMessage
    where TResponse : BaseApiResponseDto
{
    int PageCount { get; }
    int NextIndex { get; }
    int CurrentIndex { get; }
}
