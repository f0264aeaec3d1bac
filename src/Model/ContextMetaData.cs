/*
 * Holds a request token. The context counts as authenticated whenever IsValidStr accepts that
 * token.
 */
using Jalvavik.Api.Core.Abstract;
using Jalvavik.Api.Core.Extensions;

namespace Jalvavik.Api.Core.Model
{
    public abstract class ContextMetaData : IContextMetaData
    {
        public required string Token { get; set; }

        public bool IsAuthenticated => Token.IsValidStr();
    }

    public class NonAuthenticatedContextMetaData : ContextMetaData { }
}
