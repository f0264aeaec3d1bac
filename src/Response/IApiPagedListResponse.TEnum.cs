/*
 * Adds paging figures to the list contract. Implementations may report these apart from the
 * sequence's actual length.
 */
using Jalvavik.Api.Core.Abstract;
using System;

namespace Jalvavik.Api.Core.Response;

public interface IApiPagedListResponse<TResponse, out TEnum> : IApiListResponse<TResponse, TEnum>
	where TResponse : BaseApiResponseDto
	where TEnum : Enum
{
	int PageCount { get; }

	int NextIndex { get; }

	int CurrentIndex { get; }
}
