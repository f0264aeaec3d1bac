/*
 * Tests of small helpers: environment values read into ref variables, a CORS policy with wildcard
 * subdomains, string checks and conversions, stream cloning, registration lookup, error-code
 * success checks and creation through a constructor with default arguments.
 */
using Jalvavik.Api.Core.Configuration;
using Jalvavik.Api.Core.CORS;
using Jalvavik.Api.Core.Enums;
using Jalvavik.Api.Core.Extensions;
using Jalvavik.Api.Core.Tools;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.Extensions.DependencyInjection;

namespace Jalvavik.Api.Core.Tests;

public class HelpersTests
{
    [Fact]
    public void EnvValuesAreReadOnceAndKeptByRef()
    {
        System.Environment.SetEnvironmentVariable("API_CORE_TEST_NAME", "from-env");
        System.Environment.SetEnvironmentVariable("API_CORE_TEST_FLAG", "true");
        System.Environment.SetEnvironmentVariable("API_CORE_TEST_NUMBER", "x");

        // GetEnvValue fills the ref variable only when it is blank or null: name, all spaces,
        // takes the environment value, while kept stays "kept" and is returned.
        string name = "   ", kept = "kept";
        bool? flag = null;
        int? number = null;

        Assert.Equal("from-env", EnvVars.GetEnvValue("API_CORE_TEST_NAME", ref name));
        Assert.Equal("from-env", name);
        Assert.Equal("kept", EnvVars.GetEnvValue("API_CORE_TEST_NAME", ref kept));
        Assert.True(EnvVars.GetEnvValue("API_CORE_TEST_FLAG", ref flag));
        // Once flag holds a value the variable is not read again, so changing it to false still
        // gives true.
        System.Environment.SetEnvironmentVariable("API_CORE_TEST_FLAG", "false");
        Assert.True(EnvVars.GetEnvValue("API_CORE_TEST_FLAG", ref flag));
        // "x" is not an int, so -1 comes back.
        Assert.Equal(-1, EnvVars.GetEnvValue("API_CORE_TEST_NUMBER", ref number));
    }

    [Theory]
    [InlineData("https://example.org", true)]
    [InlineData("https://shop.example.com", true)]
    [InlineData("https://example.com", true)]
    [InlineData("https://badexample.com", false)]
    [InlineData("http://example.org", false)]
    [InlineData("https://example.org:8443", false)]
    [InlineData("http://shop.example.com", false)]
    public void CorsAllowsListedHostsAndWildcardSubdomains(string origin, bool allowed)
    {
        // Scheme and port must match, so the http and :8443 origins fail; the wildcard entry
        // admits subdomains and, per this data, the bare domain too, but not a lookalike name.
        // Credentials are allowed.
        var policy = new CorsPolicyBuilder().SetupCORSForOrigins("https://example.org", "https://*.example.com").Build();

        Assert.Equal(allowed, policy.IsOriginAllowed(origin));
        Assert.True(policy.SupportsCredentials);
    }

    private sealed class Widget
    {
        public Widget(int size, string name) => (Size, Name) = (size, name);

        public Widget(int size) => Size = size + 1;

        public int Size { get; }

        public string? Name { get; }
    }

    [Fact]
    public void HelpersCheckStringsCloneStreamsAndFindRegistrations()
    {
        Assert.True("123".IsDigitsOnly(out var number) && number == 123);
        Assert.False("12a".IsDigitsOnly());
        // Eleven nines fail too, so a digit string too large to parse is refused.
        Assert.False("99999999999".IsDigitsOnly());
        Assert.True("0512345678".IsValidPhoneNumber());
        Assert.False("051234567a".IsValidPhoneNumber());
        Assert.True(Guid.NewGuid().ToString().IsValidUUID());
        // Only the hyphenated form counts; the N format without hyphens fails.
        Assert.False(Guid.NewGuid().ToString("N").IsValidUUID());
        Assert.False("   ".IsValidStr());
        Assert.True("a".IsValidStr());
        Assert.Equal("orderItems", "OrderItems".ToCamelCase());
        Assert.Equal("image/png", ".png".AsContentType());
        // Extension lookup is case-sensitive: .PNG is not found.
        Assert.False(".PNG".TryAsContentType(out _));
        Assert.True("total".StrContains("tal"));

        var source = new MemoryStream([1, 2, 3]);
        source.Position = 3;
        // Clone copies from the start although source sits at its end, and leaves both positions
        // at 0.
        var clone = source.Clone();
        Assert.Equal([1, 2, 3], clone.ToArray());
        Assert.Equal((0L, 0L), (clone.Position, source.Position));

        // IsRegistered also finds a registration made through a factory delegate.
        var services = new ServiceCollection().AddSingleton<Widget>(_ => new Widget(1));
        Assert.True(services.IsRegistered<Widget>());
        Assert.False(services.IsRegistered<string>());

        Assert.True(EnumExtension.IsSuccess(ResponseErrorCode.Success));
        Assert.False(ResponseErrorCodeExtension.IsSuccess(ResponseErrorCode.Constraint));

        // The one-argument constructor is chosen with 0, so Size is 0 + 1 = 1; the two-argument
        // one would give 0.
        Assert.Equal(1, ActivatorTools.CreateInstanceWithDefaultParams<Widget>().Size);
    }
}
