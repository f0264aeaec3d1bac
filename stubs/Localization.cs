// Stand-in for the Jalvavik.Localization package, which can't be had here: the request's language,
// translation files embedded in an assembly, and the lookup of a key's text.
using System.Reflection;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;

namespace Jalvavik.Localization
{
    public static class TranslatorLanguageContext
    {
        private static readonly AsyncLocal<string?> ScopedLanguage = new();
        private static string? _language;

        /// <summary>
        /// When true, each async flow (each request) keeps its own <see cref="Current"/>.
        /// </summary>
        public static bool UseScopedLanguageChoice { get; set; }

        public static string Current
        {
            get => (UseScopedLanguageChoice ? ScopedLanguage.Value : _language) ?? Translator.DefaultLanguage;
            set
            {
                if (UseScopedLanguageChoice)
                    ScopedLanguage.Value = value;
                else
                    _language = value;
            }
        }
    }

    public static class Translator
    {
        public const string DefaultLanguage = "en";

        private static readonly Dictionary<string, Dictionary<string, string>> Translations = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Loads the embedded resources named like "Translations.fr.json": a JSON object of key and text.
        /// </summary>
        public static IServiceCollection AddTranslationsFromResource(this IServiceCollection services, Assembly assembly)
        {
            foreach (var name in assembly.GetManifestResourceNames())
            {
                var parts = name.Split('.');
                if (parts.Length < 3 || parts[^1] != "json" || parts[^3] != "Translations")
                    continue;

                using var stream = assembly.GetManifestResourceStream(name)!;
                var texts = JsonSerializer.Deserialize<Dictionary<string, string>>(stream) ?? [];
                lock (Translations)
                {
                    if (!Translations.TryGetValue(parts[^2], out var language))
                        Translations[parts[^2]] = language = [];
                    foreach (var (key, text) in texts)
                        language[key] = text;
                }
            }

            return services;
        }

        /// <summary>
        /// The key's text in the current language, else in English, else the key itself.
        /// </summary>
        public static string Translate(this string key)
        {
            lock (Translations)
            {
                foreach (var language in new[] { TranslatorLanguageContext.Current, DefaultLanguage })
                {
                    if (Translations.TryGetValue(language, out var texts) && texts.TryGetValue(key, out var text))
                        return text;
                }
            }

            return key;
        }
    }
}
