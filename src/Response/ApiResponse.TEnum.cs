/*
 * Wraps a single DTO with a result code and message. Create defaults the DTO to default(TResponse)
 * and the message to "Success", whatever the code.
 */
using Jalvavik.Api.Core.Abstract;
using System;

namespace Jalvavik.Api.Core.Response;

internal class ApiResponse<TResponse, TEnum> : BaseApiResponse<TEnum>, IApiResponse<TResponse, TEnum>
    where TResponse : BaseApiResponseDto
    where TEnum : Enum
{
	protected ApiResponse(TEnum errorCode, string message, TResponse response)
		: base(errorCode, message)
	{
		Response = response;
	}

	public TResponse Response { get; private set; }

	public static ApiResponse<TResponse, TEnum> Create(TEnum errorCode, TResponse response = default, string message = "Success")
	{
		return new ApiResponse<TResponse, TEnum>(errorCode, message, response);
	}
}
