/*
 * Carries one page of DTOs with a result code, a message and paging figures. The caller supplies
 * these figures; they are not computed from the sequence. The two Create overloads choose between
 * explicit paging values and the shorter constructor's defaults.
 */
using Jalvavik.Api.Core.Abstract;
using System;
using System.Collections.Generic;

namespace Jalvavik.Api.Core.Response;

internal class ApiPagedListResponse<TResponse, TEnum> : BaseApiResponse<TEnum>, IApiPagedListResponse<TResponse, TEnum>
	where TResponse : BaseApiResponseDto
	where TEnum : Enum
{
	/// <summary>
	/// Used when no paging data is given: total 0, one page, and both indexes 0, even if response
	/// holds items.
	/// </summary>
	protected ApiPagedListResponse(string message, IEnumerable<TResponse> response, TEnum errorCode)
		: this(message, totalCount: 0, pageCount: 1, nextIndex: 0, currentIndex: 0, response, errorCode)
	{

	}

	protected ApiPagedListResponse(string message, int totalCount, int pageCount, int nextIndex, int currentIndex, IEnumerable<TResponse> response, TEnum errorCode)
		: base(errorCode, message)
	{
		TotalCount = totalCount;
		PageCount = pageCount;
		NextIndex = nextIndex;
		CurrentIndex = currentIndex;
		Response = response;
	}

	/// <summary>
	/// Stored as passed. Unlike in the list response, this value is not counted from Response.
	/// </summary>
	public int TotalCount { get; }

	public int PageCount { get; }

	public int NextIndex { get; }

	public int CurrentIndex { get; }

	public IEnumerable<TResponse> Response { get; }

	public static ApiPagedListResponse<TResponse, TEnum> Create(IEnumerable<TResponse> response, int totalCount, int pageCount, int nextIndex, int currentIndex, TEnum errorCode, string message = "Success")
	{
		return new ApiPagedListResponse<TResponse, TEnum>(message, totalCount, pageCount, nextIndex, currentIndex, response, errorCode);
	}

	public static ApiPagedListResponse<TResponse, TEnum> Create(IEnumerable<TResponse> response, TEnum errorCode, string message = "Success")
	{
		return new ApiPagedListResponse<TResponse, TEnum>(message, response, errorCode);
	}
}
