namespace RenraDex.Pro84_2.IAP
{
    /// <summary>
    /// The page command the IAP page hands the main window when it leaves: the name its siblings
    /// (SK87MAX's IAP page) pass as a literal.
    /// </summary>
    internal static class Ppm
    {
        internal static class Page
        {
            internal const string NavigationView = "NavigationView";
        }
    }
}
