namespace RenraDex.BraveRel.Helpers
{
    using RenraDex.Keyboard.BraveRel;

    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Each getter returns the shared Instance, so bindings across all views reach the same
        /// view model object.
        /// </summary>
        public NavigationViewModel NavigationViewModel
        {
            get { return NavigationViewModel.Instance; }
        }

        public G24IDViewModel G24IDViewModel
        {
            get { return G24IDViewModel.Instance; }
        }

        public AboutViewModel AboutViewModel
        {
            get { return AboutViewModel.Instance; }
        }
    }
}
