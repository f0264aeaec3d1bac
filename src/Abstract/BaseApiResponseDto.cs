/*
 * Empty abstract base that typed response payloads must derive from.
 */
namespace Jalvavik.Api.Core.Abstract;

public abstract class BaseApiResponseDto
{
    protected BaseApiResponseDto() { }
}
