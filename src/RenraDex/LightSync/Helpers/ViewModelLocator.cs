/*
 * Exposes each view model's static Instance through an instance property so that XAML bindings can
 * reach them all through one locator object. Each getter reads Instance again on every access and
 * caches nothing, so a binding gets whatever object Instance returns at that moment.
 */
namespace RenraDex.LightSync.Helpers
{
    public class ViewModelLocator
    {
        /// <summary>
        /// This is the same Instance that NavigationView assigns as its DataContext.
        /// </summary>
        public NavigationViewModel NavigationViewModel => NavigationViewModel.Instance;
        public SyncDeviceViewModel SyncDeviceViewModel => SyncDeviceViewModel.Instance;
        public MixButtomViewModel MixButtomViewModel => MixButtomViewModel.Instance;

        public MB_EqViewModel MB_EqViewModel => MB_EqViewModel.Instance;
        public MB_BreathViewModel MB_BreathViewModel => MB_BreathViewModel.Instance;
        public MB_GradientViewModel MB_GradientViewModel => MB_GradientViewModel.Instance;
        public MB_StreamViewModel MB_StreamViewModel => MB_StreamViewModel.Instance;
        public MB_WindViewModel MB_WindViewModel => MB_WindViewModel.Instance;
        public MB_StarViewModel MB_StarViewModel => MB_StarViewModel.Instance;
        public MB_NormallyViewModel MB_NormallyViewModel => MB_NormallyViewModel.Instance;
        public MB_Pad64_ComboStreamViewModel MB_Pad64_ComboStreamViewModel => MB_Pad64_ComboStreamViewModel.Instance;

        public AboutViewModel AboutViewModel => AboutViewModel.Instance;
    }
}
