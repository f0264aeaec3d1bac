namespace Jalvavik.Api.Core.ApiMapper;

/// <summary>
/// Based case that must be user 
/// defines a method for mapping a request to an entity.
/// Needs to be user by <see cref="IApiMapper"/>.
/// </summary>
/// <example>
/// Example implementation of IApiRequestMapperCase:
/// <code>
/// public sealed class CreateLocationRequestMapperCase : IApiRequestMapperCase&lt;CreateLocationRequest, Location&gt;
/// {
///   public Location MapRequestToEntity(CreateLocationRequest request, object tag)
///   {
///     if (tag != null)
///       throw new ArgumentException("Mapping doesn't support tag argument!");
///     return new Location
///     {
///       Name = request.Name,
///       Latitude = request.Latitude,
///       Longitude = request.Longitude,
///       Zoom = 5F
///     };
///   }
/// }
/// </code>
/// </example>
public interface IApiRequestMapperCase<TRequest, TEntity>
    {
    /// <summary>
    /// Maps a request to an entity.
    /// </summary>
    /// <param name="request">The request to map.</param>
    /// <returns>The mapped entity.</returns>
    TEntity MapRequestToEntity(TRequest request)
        {
        // Forwards with a null tag, so an implementation only has to write the two-argument
        // overload.
        return MapRequestToEntity(request, null);
        }

    /// <summary>
    /// Maps a request to an entity.
    /// </summary>
    /// <param name="request">The request to map.</param>
    /// <param name="tag">An additional parameter. (Optional)</param>
    /// <returns>The mapped entity.</returns>
    TEntity MapRequestToEntity(TRequest request, object tag);
    }
