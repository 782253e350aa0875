/*
 * Base for text tables. Subclasses fill _values keyed by language and text key, and the indexer
 * looks keys up in the language fixed at construction.
 */
namespace zenvavo.WebLogin.Helper
{
    public abstract class TranslationAbstract
    {
        public enum Language
        {
            Russian,
            English
        }
        protected readonly Dictionary<(Language language, string @string), string> _values = new();
        protected TranslationAbstract(Language language)
        {
            SelectedLanguage = language;
        }

        public Language SelectedLanguage { get; }

        public string this[string stringindex]
        {
            get
            {
                if (_values.TryGetValue((SelectedLanguage, stringindex), out var value))
                {
                    return value;
                }

                // A missing key, including one defined only for the other language, gives an empty
                // string rather than an exception.
                return "";
            }
        }
    }
}
