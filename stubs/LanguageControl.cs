// Stands in for the program's language resources (LanguageControl.Instance.Resources[key]), whose
// text is hidden like the string heap: a lookup gives the token "#" + key, never the text.
namespace RenraDex
{
    public class LanguageControl
    {
        public static LanguageControl Instance { get; } = new LanguageControl();

        public TokenTable Resources { get; } = new TokenTable();

        public class TokenTable
        {
            public object this[string key] => "#" + key;
        }
    }
}
