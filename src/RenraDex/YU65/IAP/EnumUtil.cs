namespace RenraDex.YU65.IAP
{
    /// <summary>
    /// The main window's pages as the IAP page names them when it hands back to the device list
    /// (MainWindowViewModel's PageCmd returns to the list whatever it is given).
    /// </summary>
    public static class EnumUtil
    {
        public enum MainPage
        {
            sor_IAP,
        }
    }
}
