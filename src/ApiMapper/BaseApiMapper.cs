namespace Jalvavik.Api.Core.ApiMapper;
/// <summary>
/// This is the base abstract class which must be implemented, 
/// in order to map entities to responses and requests to entities to the API.
/// </summary>
public abstract class BaseApiMapper: IApiMapper
    {
    /// <summary>
    /// Keys join the full type names with a separator, so generic instantiations and same-named
    /// types in other namespaces each get their own key.
    /// </summary>
    private readonly IDictionary<string, object> _mapperCases = new Dictionary<string, object>();
    /// <summary>
    /// Holds the first registered case for each response and entity pair; later cases sharing that
    /// pair never replace it.
    /// </summary>
    private readonly IDictionary<string, object> _mapperResponsePartCases = new Dictionary<string, object>();
    private readonly IDictionary<string, object> _mapperRequestPartCases = new Dictionary<string, object>();

    /// <inheritdoc/>
    public IApiMapperCase<TRequest, TResponse, TEntity> GetCase<TRequest, TResponse, TEntity>()
        {
        if (_mapperCases.TryGetValue(GetFullCaseId<TRequest, TResponse, TEntity>(), out var mapperCase))
            {
            return (IApiMapperCase<TRequest, TResponse, TEntity>)mapperCase;
            }

        throw new InvalidOperationException($"No mapper case found for {typeof(TRequest)}, {typeof(TResponse)} and {typeof(TEntity)}! did you call AddCase()");
        }

    /// <inheritdoc/>
    public void AddCase<TRequest, TResponse, TEntity>(IApiMapperCase<TRequest, TResponse, TEntity> mapperCase)
        {
        if (!_mapperCases.TryAdd(GetFullCaseId<TRequest, TResponse, TEntity>(), mapperCase))
            {
            throw new InvalidOperationException($"Mapper case for {typeof(TRequest)}, {typeof(TResponse)} and {typeof(TEntity)} already registered");
            }

        // TryAdd ignores an existing entry, so when two full cases share a response and entity
        // pair, single-sided mapping keeps using the first one.
        _mapperResponsePartCases.TryAdd(GetResponsePartId<TResponse, TEntity>(), mapperCase);
        _mapperRequestPartCases.TryAdd(GetRequestPartId<TRequest, TEntity>(), mapperCase);
        }

    /// <inheritdoc/>
    public void RemoveCase<TRequest, TResponse, TEntity>(IApiMapperCase<TRequest, TResponse, TEntity> mapperCase)
        {
        // Removes by type key only; the passed instance is not compared. A partial entry is removed
        // only when it holds the removed case, so another case sharing that pair keeps it.
        var fullCaseId = GetFullCaseId<TRequest, TResponse, TEntity>();
        _mapperCases.TryGetValue(fullCaseId, out var registeredCase);
        _mapperCases.Remove(fullCaseId);
        _mapperResponsePartCases.Remove(new KeyValuePair<string, object>(GetResponsePartId<TResponse, TEntity>(), registeredCase));
        _mapperRequestPartCases.Remove(new KeyValuePair<string, object>(GetRequestPartId<TRequest, TEntity>(), registeredCase));
        }

    /// <inheritdoc/>
    public TResponse MapEntityToResponse<TResponse, TEntity>(
        TEntity entity,
        object tag = null)
        {
        if (!_mapperResponsePartCases.TryGetValue(GetResponsePartId<TResponse, TEntity>(), out var mapperCase))
            {
            throw new InvalidOperationException($"No mapper case found for {typeof(TResponse)} and {typeof(TEntity)}! did you call AddCase()");
            }
        // The cast assumes the stored IApiMapperCase also implements the response-side interface;
        // otherwise it throws InvalidCastException.
        return ((IApiResponseMapperCase<TResponse, TEntity>)mapperCase).MapEntityToResponse(entity, tag);
        }

    /// <inheritdoc/>
    public TEntity MapRequestToEntity<TRequest, TEntity>(
        TRequest request,
        object tag = null)
        {
        if (!_mapperRequestPartCases.TryGetValue(GetRequestPartId<TRequest, TEntity>(), out var mapperCase))
            {
            throw new InvalidOperationException($"No mapper case found for {typeof(TRequest)} and {typeof(TEntity)}! did you call AddCase()");
            }
        return ((IApiRequestMapperCase<TRequest, TEntity>)mapperCase).MapRequestToEntity(request, tag);
        }

    /// <inheritdoc/>
    public IList<TResponse> MapEntitiesToResponses<TResponse, TEntity>(
        IEnumerable<TEntity> entities,
        object tag = null)
        {
        if (!_mapperResponsePartCases.TryGetValue(GetResponsePartId<TResponse, TEntity>(), out var mapperCase))
            {
            throw new InvalidOperationException($"No mapper case found for {typeof(TResponse)} and {typeof(TEntity)}! did you call AddCase()");
            }
        var responsePartMapperCase = (IApiResponseMapperCase<TResponse, TEntity>)mapperCase;
        var list = new List<TResponse>();

        // Enumerates the input exactly once; a null sequence throws here, and an empty one yields
        // an empty list.
        foreach (var entity in entities)
            {
            list.Add(responsePartMapperCase.MapEntityToResponse(entity, tag));
            }

        return list;
        }

    /// <inheritdoc/>
    public IList<TEntity> MapRequestsToEntities<TRequest, TEntity>(
        IEnumerable<TRequest> requests,
        object tag = null)
        {
        if (!_mapperRequestPartCases.TryGetValue(GetRequestPartId<TRequest, TEntity>(), out var mapperCase))
            {
            throw new InvalidOperationException($"No mapper case found for {typeof(TRequest)} and {typeof(TEntity)}! Did you call AddCase()?");
            }
        var requestPartMapperCase = (IApiRequestMapperCase<TRequest, TEntity>)mapperCase;
        var list = new List<TEntity>();

        // Enumerates the input exactly once; a null sequence throws here, and an empty one yields
        // an empty list.
        foreach (var request in requests)
            {
            list.Add(requestPartMapperCase.MapRequestToEntity(request, tag));
            }

        return list;
        }


    /// <summary>
    /// Example: request A, response B, entity C gives the key "A|B|C", with each full type name.
    /// </summary>
    private string GetFullCaseId<TRequest, TResponse, TEntity>() => $"{typeof(TRequest).FullName}|{typeof(TResponse).FullName}|{typeof(TEntity).FullName}";

    private string GetResponsePartId<TResponse, TEntity>() => $"{typeof(TResponse).FullName}|{typeof(TEntity).FullName}";

    private string GetRequestPartId<TRequest, TEntity>() => $"{typeof(TRequest).FullName}|{typeof(TEntity).FullName}";
    }
