namespace Jalvavik.Api.Core.Abstract;

/// <summary>
/// Marks the type of the context data that the host stores for a request and a controller reads back.
/// </summary>
public interface IContextMetaData
{
}
