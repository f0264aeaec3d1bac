namespace Jalvavik.Api.Core.ApiMapper;

/// <summary>
/// This interface defines methods for mapping between entities and responses / requests.
/// It needs to be build into the Api via implementing <see cref="BaseApiMapper"/> abstract class
/// and the corresponding methods of this interface and the according cases (implementations of
/// <see cref="IApiResponseMapperCase{TResponse, TEntity}"/> or <see cref="IApiRequestMapperCase{TRequest, TEntity}"/>).
/// </summary>
/// <example>
/// Example implementation of IApiMapper:
/// <code>
/// public sealed class MyApiMapper : BaseApiMapper { }
/// </code>
/// </example>
public interface IApiMapper
    {
    /// <summary>
    /// Gets the mapper case for the specified request, response and entity types.
    /// </summary>
    /// <returns>The mapper case.</returns>
    IApiMapperCase<TRequest, TResponse, TEntity> GetCase<TRequest, TResponse, TEntity>();

    /// <summary>
    /// Adds a mapper case for the specified request, response and entity types.
    /// </summary>
    /// <param name="mapperCase">The mapper case to add.</param>
    void AddCase<TRequest, TResponse, TEntity>(IApiMapperCase<TRequest, TResponse, TEntity> mapperCase);

    /// <summary>
    /// Removes a mapper case for the specified request, response and entity types.
    /// </summary>
    /// <param name="mapperCase">The mapper case to remove.</param>
    void RemoveCase<TRequest, TResponse, TEntity>(IApiMapperCase<TRequest, TResponse, TEntity> mapperCase);

    /// <summary>
    /// Maps a list of entities to a list of responses.
    /// </summary>
    /// <typeparam name="TResponse">The response type.</typeparam>
    /// <typeparam name="TEntity">The entity type.</typeparam>
    /// <param name="entities">The list of entities to map.</param>
    /// <returns>The list of responses.</returns>
    IList<TResponse> MapEntitiesToResponses<TResponse, TEntity>(IEnumerable<TEntity> entities)
        {
        // The null tag selects the two-argument overload; an implementing class must provide that
        // overload, since this default only forwards to it.
        return MapEntitiesToResponses<TResponse, TEntity>(entities, null);
        }

    /// <summary>
    /// Maps a list of entities to a list of responses.
    /// </summary>
    /// <typeparam name="TResponse">The response type.</typeparam>
    /// <typeparam name="TEntity">The entity type.</typeparam>
    /// <param name="entities">The list of entities to map.</param>
    /// <param name="tag">An optional tag to provide additional information during the mapping process.</param>
    /// <returns>The list of responses.</returns>
    IList<TResponse> MapEntitiesToResponses<TResponse, TEntity>(IEnumerable<TEntity> entities, object tag);

    /// <summary>
    /// Maps an entity to a response.
    /// </summary>
    /// <typeparam name="TResponse">The response type.</typeparam>
    /// <typeparam name="TEntity">The entity type.</typeparam>
    /// <param name="entity">The entity to map.</param>
    /// <returns>The response.</returns>
    TResponse MapEntityToResponse<TResponse, TEntity>(TEntity entity)
        {
        // Forwards with a null tag, so cases that reject a non-null tag still accept calls made
        // through this overload.
        return MapEntityToResponse<TResponse, TEntity>(entity, null);
        }

    /// <summary>
    /// Maps an entity to a response.
    /// </summary>
    /// <typeparam name="TResponse">The response type.</typeparam>
    /// <typeparam name="TEntity">The entity type.</typeparam>
    /// <param name="entity">The entity to map.</param>
    /// <param name="tag">An optional tag to provide additional information during the mapping process.</param>
    /// <returns>The response.</returns>
    TResponse MapEntityToResponse<TResponse, TEntity>(TEntity entity, object tag);

    /// <summary>
    /// Maps a list of requests to a list of entities.
    /// </summary>
    /// <typeparam name="TRequest">The request type.</typeparam>
    /// <typeparam name="TEntity">The entity type.</typeparam>
    /// <param name="requests">The list of requests to map.</param>
    /// <returns>The list of entities.</returns>
    IList<TEntity> MapRequestsToEntities<TRequest, TEntity>(IEnumerable<TRequest> requests)
        {
        // Forwards with a null tag; the mapping itself and any failure for an unregistered case
        // come from the two-argument overload.
        return MapRequestsToEntities<TRequest, TEntity>(requests, null);
        }

    /// <summary>
    /// Maps a list of requests to a list of entities.
    /// </summary>
    /// <typeparam name="TRequest">The request type.</typeparam>
    /// <typeparam name="TEntity">The entity type.</typeparam>
    /// <param name="requests">The list of requests to map.</param>
    /// <param name="tag">An optional tag to provide additional information during the mapping process.</param>
    /// <returns>The list of entities.</returns>
    IList<TEntity> MapRequestsToEntities<TRequest, TEntity>(IEnumerable<TRequest> requests, object tag);

    /// <summary>
    /// Maps a request to an entity.
    /// </summary>
    /// <typeparam name="TRequest">The request type.</typeparam>
    /// <typeparam name="TEntity">The entity type.</typeparam>
    /// <param name="request">The request to map.</param>
    /// <returns>The entity.</returns>
    TEntity MapRequestToEntity<TRequest, TEntity>(TRequest request)
        {
        // Forwards with a null tag to the overload that does the lookup and mapping.
        return MapRequestToEntity<TRequest, TEntity>(request, null);
        }

    /// <summary>
    /// Maps a request to an entity.
    /// </summary>
    /// <typeparam name="TRequest">The request type.</typeparam>
    /// <typeparam name="TEntity">The entity type.</typeparam>
    /// <param name="request">The request to map.</param>
    /// <param name="tag">An optional tag to provide additional information during the mapping process.</param>
    /// <returns>The entity.</returns>
    TEntity MapRequestToEntity<TRequest, TEntity>(TRequest request, object tag);
    }
