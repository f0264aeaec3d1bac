/*
 * Wraps a sequence of DTOs with a result code and message. Instances come only through Create,
 * because the constructor is protected.
 */
using Jalvavik.Api.Core.Abstract;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvavik.Api.Core.Response;

internal class ApiListResponse<TResponse, TEnum> : BaseApiResponse<TEnum>, IApiListResponse<TResponse, TEnum>
    where TResponse : BaseApiResponseDto
    where TEnum : Enum
{
	protected ApiListResponse(TEnum errorCode, string message, IEnumerable<TResponse> response)
		: base(errorCode, message)
	{
		Response = response;
	}

	public IEnumerable<TResponse> Response { get; private set; }

	/// <summary>
	/// Counts by enumerating Response on every read, so a lazy query runs again each time; a null
	/// sequence gives 0.
	/// </summary>
	public int TotalCount => Response?.Count() ?? 0;

	public static ApiListResponse<TResponse, TEnum> Create(TEnum errorCode, IEnumerable<TResponse> response = null, string message = "Success")
	{
		return new ApiListResponse<TResponse, TEnum>(errorCode, message, response);
	}
}
