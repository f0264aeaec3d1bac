namespace Jalvavik.Api.Core.ApiMapper;

/// <summary>
/// A full mapper case: maps a request to an entity and an entity to a response.
/// Registered through <see cref="IApiMapper.AddCase{TRequest, TResponse, TEntity}"/>.
/// </summary>
public interface IApiMapperCase<TRequest, TResponse, TEntity>
    : IApiRequestMapperCase<TRequest, TEntity>, IApiResponseMapperCase<TResponse, TEntity>
    {
    }
