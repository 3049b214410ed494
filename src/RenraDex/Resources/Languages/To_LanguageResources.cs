namespace RenraDex.Resources.Languages
{
    /// <summary>
    /// IFDNL68's page text: the command a lighting page sends itself when it loads.
    /// </summary>
    public class To_LanguageResources
    {
        public const string Message_PageInit = "OPEN";
    }
}
