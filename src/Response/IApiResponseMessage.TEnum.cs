/*
 * Base contract for the responses. ErrorCodeStr has a default implementation that returns the code
 * as text.
 */
using System;

namespace Jalvavik.Api.Core.Response;

public interface IApiResponseMessage<out TEnum>
    where TEnum : Enum
{
    TEnum ErrorCode { get; }

    string Message { get; }

    public string ErrorCodeStr => ErrorCode.ToString();
}
