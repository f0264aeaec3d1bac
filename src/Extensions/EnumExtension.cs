/*
 * Adds a check whether a response error code equals Success.
 */
using Jalvavik.Api.Core.Enums;

namespace Jalvavik.Api.Core.Extensions;

public static class EnumExtension
{
	public static bool IsSuccess(this ResponseErrorCode code)
		=> code == ResponseErrorCode.Success;
}
