/*
 * Public contract for a result code and message that carries one DTO.
 */
using Jalvavik.Api.Core.Abstract;
using System;

namespace Jalvavik.Api.Core.Response;

public interface IApiResponse<out TResponse, out TEnum> : IApiResponseMessage<TEnum>
	where TResponse : BaseApiResponseDto
	where TEnum : Enum
{
	TResponse Response { get; }
}
