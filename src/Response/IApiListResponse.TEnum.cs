/*
 * Public contract for a result code and message, plus a sequence of DTOs and its count.
 */
using Jalvavik.Api.Core.Abstract;
using System;
using System.Collections.Generic;

namespace Jalvavik.Api.Core.Response;

public interface IApiListResponse<TResponse, out TEnum> : IApiResponseMessage<TEnum>
	where TResponse : BaseApiResponseDto
	where TEnum : Enum
{
	IEnumerable<TResponse> Response { get; }

	int TotalCount { get; }
}
