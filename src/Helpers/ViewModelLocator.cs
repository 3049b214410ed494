using RenraDex;

namespace Helpers
{
	#region Class ViewModelLocator
    public class ViewModelLocator
    {
		/// <summary>
		/// Returns whatever MainWindowViewModel.Instance holds at the time of each read, so XAML
		/// bound through the locator sees that object.
		/// </summary>
		public MainWindowViewModel MainWindowViewModel
        {
            get { return MainWindowViewModel.Instance; }
        }
    }
    #endregion
}
