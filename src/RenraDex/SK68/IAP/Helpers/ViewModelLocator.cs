namespace RenraDex.SK68.IAP.Helpers
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Returns the shared singleton, so every binding sees the same NavigationViewModel.
        /// </summary>
        public NavigationViewModel NavigationViewModel
        {
            get { return NavigationViewModel.Instance; }
        }
    }
}
