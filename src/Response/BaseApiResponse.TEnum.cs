/*
 * Holds the result code and message shared by the response classes here. ErrorCodeStr gives the
 * enum value as text.
 */
using System;

namespace Jalvavik.Api.Core.Response;

internal abstract class BaseApiResponse<TEnum>
	where TEnum : Enum
{
	protected BaseApiResponse(TEnum errorCode, string message)
	{
		ErrorCode = errorCode;
		Message = message;
	}

	public TEnum ErrorCode { get; private set; }

	public string ErrorCodeStr => ErrorCode.ToString();
	
	public string Message { get; private set; }
}
