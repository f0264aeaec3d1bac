/*
 * Carries only a result code and message, with no payload. Outside subclasses, Create is the only
 * way to build one.
 */
using System;

namespace Jalvavik.Api.Core.Response;

internal class ApiResponseMessage<TEnum> : BaseApiResponse<TEnum>, IApiResponseMessage<TEnum>
	where TEnum : Enum
{
	protected ApiResponseMessage(TEnum errorCode, string message)
		: base(errorCode, message)
	{

	}

	public static ApiResponseMessage<TEnum> Create(TEnum errorCode, string message)
	{
		return new ApiResponseMessage<TEnum>(errorCode, message);
	}
}
