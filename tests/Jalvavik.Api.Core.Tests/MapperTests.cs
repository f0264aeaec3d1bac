/*
 * Tests the API mapper, which sends each conversion to the case object registered for a given
 * request, response and entity type. The first test registers a case, gets it back and maps single
 * items and lists through it. The second shows that two closed forms of one generic case class can
 * be registered side by side. The third shows that mapping or lookup without a matching case
 * throws InvalidOperationException, and so does registering a second case for the same types.
 */
using Jalvavik.Api.Core.ApiMapper;

namespace Jalvavik.Api.Core.Tests;

public class MapperTests
{
    public record Person(string Name);

    public record PersonRequest(string Name);

    public record PersonResponse(string Label);

    private sealed class Mapper : BaseApiMapper;

    private sealed class PersonCase : IApiMapperCase<PersonRequest, PersonResponse, Person>
    {
        public Person MapRequestToEntity(PersonRequest request, object tag) => new(request.Name);

        /// <summary>
        /// The label is the entity name followed by the tag's text, so "Ada" with tag "!" becomes
        /// "Ada!".
        /// </summary>
        public PersonResponse MapEntityToResponse(Person entity, object tag) => new($"{entity.Name}{tag}");
    }

    [Fact]
    public void MapsRequestsToEntitiesAndEntitiesToResponsesThroughTheRegisteredCase()
    {
        IApiMapper mapper = new Mapper();
        var mapperCase = new PersonCase();
        mapper.AddCase(mapperCase);

        Assert.Same(mapperCase, mapper.GetCase<PersonRequest, PersonResponse, Person>());
        Assert.Equal(new Person("Ada"), mapper.MapRequestToEntity<PersonRequest, Person>(new PersonRequest("Ada")));
        Assert.Equal(new PersonResponse("Ada!"), mapper.MapEntityToResponse<PersonResponse, Person>(new Person("Ada"), "!"));
        // No tag is passed here, and the expected labels equal the names, so the list overload
        // adds no tag text.
        Assert.Equal([new("A"), new("B")], mapper.MapEntitiesToResponses<PersonResponse, Person>([new("A"), new("B")]));
        Assert.Equal([new("C")], mapper.MapRequestsToEntities<PersonRequest, Person>([new PersonRequest("C")]));
    }

    public record Box<T>(T Value);

    private sealed class BoxCase<T> : IApiMapperCase<Box<T>, Box<T>, Person>
    {
        public Person MapRequestToEntity(Box<T> request, object tag) => new($"{request.Value}");

        /// <summary>
        /// Only the request side and lookup of this case are checked, so the response side just
        /// returns a default value.
        /// </summary>
        public Box<T> MapEntityToResponse(Person entity, object tag) => new(default(T)!);
    }

    [Fact]
    public void CasesOfOneGenericTypeKeepTheirOwnKeys()
    {
        var mapper = new Mapper();
        mapper.AddCase(new BoxCase<int>());
        // This registration succeeds only because BoxCase<int> and BoxCase<string> are told apart;
        // otherwise it would throw as a duplicate.
        mapper.AddCase(new BoxCase<string>());

        Assert.Equal(new Person("7"), mapper.MapRequestToEntity<Box<int>, Person>(new Box<int>(7)));
        Assert.IsType<BoxCase<string>>(mapper.GetCase<Box<string>, Box<string>, Person>());
    }

    [Fact]
    public void MissingOrRepeatedCaseThrows()
    {
        var mapper = new Mapper();
        Assert.Throws<InvalidOperationException>(() => mapper.MapEntityToResponse<PersonResponse, Person>(new Person("A"), null!));

        mapper.AddCase(new PersonCase());
        Assert.Throws<InvalidOperationException>(() => mapper.AddCase(new PersonCase()));

        // A new instance is removed here, not the one that was registered, and the lookups below
        // then fail, so removal goes by the case's types.
        mapper.RemoveCase(new PersonCase());
        Assert.Throws<InvalidOperationException>(() => mapper.GetCase<PersonRequest, PersonResponse, Person>());
        Assert.Throws<InvalidOperationException>(() => mapper.MapRequestToEntity<PersonRequest, Person>(new PersonRequest("A"), null!));
    }
}
