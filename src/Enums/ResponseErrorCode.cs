/*
 * Defines the result codes a response can carry; IsSuccess treats only Success as success.
 */
namespace Jalvavik.Api.Core.Enums;

public static class ResponseErrorCodeExtension
{
	public static bool IsSuccess(this ResponseErrorCode code)
	{
		return code == ResponseErrorCode.Success;
	}
}

public enum ResponseErrorCode
{
	Success,

	Unauthorized,

	Failed,

	Forbidden,

	NotFound,

	BadRequest,

	AlreadyExist,

	Fatal,

	Constraint,

	UnreachableThirdPartyService
}
