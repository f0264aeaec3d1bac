/*
 * Single-payload contract; out lets IApiResponse<Derived> pass as IApiResponse<Base>.
 */
using Jalvavik.Api.Core.Abstract;

namespace Jalvavik.Api.Core.Response;

public interface IApiResponse<out TResponse> : IApiResponseMessage
    where TResponse : BaseApiResponseDto
{
    TResponse Response { get; }
}
