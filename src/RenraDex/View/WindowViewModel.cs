using System.Windows;

namespace RenraDex.View
{
    /// <summary>The window-level commands the pages call: MessageBoxCmd shows its argument in a message box.</summary>
    public class WindowViewModel
    {
        private static WindowViewModel _instance;
        public static WindowViewModel Instance => _instance ?? (_instance = new WindowViewModel());

        public global::Helpers.RelayCommand MessageBoxCmd { get; } = new global::Helpers.RelayCommand(p => MessageBox.Show(p as string));
    }
}
