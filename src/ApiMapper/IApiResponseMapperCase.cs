namespace Jalvavik.Api.Core.ApiMapper;

/// <summary>
/// Based Case that must be user 
/// defines a method for mapping an entity to a response.
/// Needs to be user by <see cref="IApiMapper"/>.
/// </summary>
/// <example>
/// Example implementation of IApiResponseMapperCase:
/// <code>
/// public sealed class LocationResponseMapperCase : IApiResponseMapperCase&lt;LocationResponse, Location&gt;
/// {
///    public LocationResponse MapEntityToResponse(Location entity, object tag)
///    {
///      if (tag != null)
///        throw new ArgumentException("Mapping doesn't support tag argument!");
///      return new LocationResponse
///      {
///        Id = entity.Id,
///        Name = entity.Name,
///        Latitude = entity.Latitude,
///        Longitude = entity.Longitude,
///        Zoom = entity.Zoom
///      };
///    }
/// }
/// </code>
/// </example>
public interface IApiResponseMapperCase<TResponse, TEntity>
    {
    /// <summary>
    /// Maps an entity to a response.
    /// </summary>
    /// <param name="entity">The entity to map.</param>
    /// <returns>The mapped response.</returns>
    TResponse MapEntityToResponse(TEntity entity)
        {
        // Forwards with a null tag, so an implementation only has to write the two-argument
        // overload.
        return MapEntityToResponse(entity, null);
        }

    /// <summary>
    /// Maps an entity to a response.
    /// </summary>
    /// <param name="entity">The entity to map.</param>
    /// <param name="tag">An additional parameter. (Optional)</param>
    /// <returns>The mapped response.</returns>
    TResponse MapEntityToResponse(TEntity entity, object tag);
    }
