using System.ComponentModel.DataAnnotations;

namespace Jalvavik.Api.Core.Validation
{
    /// <summary>
    /// In the api specification we can define types as strings "[a,b,c]"
    /// This attribute does declarative validation on the property depending on AllowedValues
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = false)]
    public sealed class LanguageAttribute : BaseAnyOfAttribute
    {
        /// <summary>
        /// Matching is case-sensitive, so both casings are listed. "FR" is rejected.
        /// </summary>
        public LanguageAttribute() : base(false, "Fr", "En", "Ar", "fr", "en", "ar") { }

    }
}
