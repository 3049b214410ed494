namespace RenraDex.YU65.IAP.Helpers
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        public NavigationViewModel NavigationViewModel
        {
            // Returns the shared singleton, so every binding through this locator sees the same
            // view model state.
            get { return RenraDex.YU65.IAP.NavigationViewModel.Instance; }
        }
    }
}
