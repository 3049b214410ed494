/*
 * Gives XAML one object whose properties reach the keyboard's view models, so a binding can name a
 * view model as a path instead of constructing it. Each getter reads that type's static Instance
 * at the moment of access, and the locator stores nothing itself, so separate locator objects all
 * forward to the same source. The order of members has no effect on binding.
 */
using RenraDex.Keyboard.IFDNL68;
namespace RenraDex.IFDNL68.Helpers
{
    /// <summary>
    /// Holds no fields and has only the default constructor, so several locators keep no state of
    /// their own.
    /// </summary>
    public class ViewModelLocator
    {

        /// <summary>
        /// Property names match their type names, so a binding path such as NavigationViewModel
        /// resolves here; renaming a property breaks every path that names it, and the compiler
        /// will not report it.
        /// </summary>
        public NavigationViewModel NavigationViewModel =>NavigationViewModel.Instance;
        public MixButtomViewModel MixButtomViewModel => MixButtomViewModel.Instance;
        public MB_EqViewModel MB_EqViewModel => MB_EqViewModel.Instance;
        public MB_BreathViewModel MB_BreathViewModel => MB_BreathViewModel.Instance;
        public MB_GradientViewModel MB_GradientViewModel => MB_GradientViewModel.Instance;
        public MB_StreamViewModel MB_StreamViewModel => MB_StreamViewModel.Instance;
        public MB_WindViewModel MB_WindViewModel => MB_WindViewModel.Instance;
        public MB_RollViewModel MB_RollViewModel => MB_RollViewModel.Instance;
        public MB_RippleViewModel MB_RippleViewModel => MB_RippleViewModel.Instance;
        public MB_StarViewModel MB_StarViewModel => MB_StarViewModel.Instance;
        public MB_NormallyViewModel MB_NormallyViewModel =>MB_NormallyViewModel.Instance;
        public MixTopViewModel MixTopViewModel => MixTopViewModel.Instance;
        public MT_NormallyViewModel MT_NormallyViewModel => MT_NormallyViewModel.Instance;
        public MixEnterViewModel MixEnterViewModel => MixEnterViewModel.Instance;
        public MixCircleViewModel MixCircleViewModel => MixCircleViewModel.Instance;
        public MC_ApmStreamViewModel MC_ApmStreamViewModel =>MC_ApmStreamViewModel.Instance;
        public MC_StreamViewModel MC_StreamViewModel => MC_StreamViewModel.Instance;
        public MC_BreathViewModel MC_BreathViewModel => MC_BreathViewModel.Instance;
        public MC_ApmGradientViewModel MC_ApmGradientViewModel => MC_ApmGradientViewModel.Instance;
        public MC_ApmReptileViewModel MC_ApmReptileViewModel =>MC_ApmReptileViewModel.Instance;
        public MC_GradientViewModel MC_GradientViewModel =>MC_GradientViewModel.Instance;
        public MC_StarViewModel MC_StarViewModel => MC_StarViewModel.Instance;
        public MC_NormallyViewModel MC_NormallyViewModel => MC_NormallyViewModel.Instance;
        public MC_BlinkViewModel MC_BlinkViewModel => MC_BlinkViewModel.Instance;

        /// <summary>
        /// Like the getters above, these have no setter, so a binding can read the view model but
        /// cannot replace it.
        /// </summary>
        public FullKeyProgViewModel FullKeyProgViewModel =>FullKeyProgViewModel.Instance;
        public KeyLayerViewModel KeyLayerViewModel => KeyLayerViewModel.Instance;
        public ModModeViewModel ModModeViewModel => ModModeViewModel.Instance;
        public ProgModeViewModel ProgModeViewModel => ProgModeViewModel.Instance;
        public MediaModeViewModel MediaModeViewModel => MediaModeViewModel.Instance;

        public ME_SingleViewModel ME_SingleViewModel => ME_SingleViewModel.Instance;
        public ME_AreaViewModel ME_AreaViewModel => ME_AreaViewModel.Instance;
        public ME_CustomViewModel ME_CustomViewModel => ME_CustomViewModel.Instance;
        /// <summary>
        /// Getters use Instance rather than new, so the About page binds to whatever object other
        /// code reaches through AboutViewModel.Instance.
        /// </summary>
        public AboutViewModel AboutViewModel => AboutViewModel.Instance;
    }
}
