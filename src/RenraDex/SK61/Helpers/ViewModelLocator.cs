/*
 * Gathers the SK61 view models behind one object, each exposed as a read-only property that
 * returns its type's static Instance. The locator has no fields and no state of its own. Every get
 * reads Instance afresh, so a binding sees whatever object that member returns at that moment. The
 * parameterless constructor does nothing, so the locator can be created without arguments.
 */
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace RenraDex.SK61.Helpers
{
    public class ViewModelLocator
    {
        /// <summary>
        /// The full Keyboard.SK61 path picks this type by namespace; a bare NavigationViewModel
        /// would be looked up from RenraDex.SK61.Helpers outward instead.
        /// </summary>
        public Keyboard.SK61.NavigationViewModel NavigationViewModel => Keyboard.SK61.NavigationViewModel.Instance;

        /// <summary>
        /// Binding paths refer to these property names, which match their type names exactly.
        /// </summary>
        public Keyboard.SK61.MixButtomViewModel MixButtomViewModel => Keyboard.SK61.MixButtomViewModel.Instance;

        public Keyboard.SK61.MB_EqViewModel MB_EqViewModel => Keyboard.SK61.MB_EqViewModel.Instance;

        public Keyboard.SK61.MB_BreathViewModel MB_BreathViewModel => Keyboard.SK61.MB_BreathViewModel.Instance;

        public Keyboard.SK61.MB_GradientViewModel MB_GradientViewModel => Keyboard.SK61.MB_GradientViewModel.Instance;

        public Keyboard.SK61.MB_StreamViewModel MB_StreamViewModel => Keyboard.SK61.MB_StreamViewModel.Instance;

        public Keyboard.SK61.MB_WindViewModel MB_WindViewModel => Keyboard.SK61.MB_WindViewModel.Instance;

        public Keyboard.SK61.MB_RollViewModel MB_RollViewModel => Keyboard.SK61.MB_RollViewModel.Instance;

        public Keyboard.SK61.MB_RippleViewModel MB_RippleViewModel => Keyboard.SK61.MB_RippleViewModel.Instance;

        public Keyboard.SK61.MB_StarViewModel MB_StarViewModel => Keyboard.SK61.MB_StarViewModel.Instance;

        public Keyboard.SK61.MB_NormallyViewModel MB_NormallyViewModel => Keyboard.SK61.MB_NormallyViewModel.Instance;

        /// <summary>
        /// Like the others, this getter has no null check, so a null Instance reaches the binding
        /// as null.
        /// </summary>
        public Keyboard.SK61.MixTopViewModel MixTopViewModel => Keyboard.SK61.MixTopViewModel.Instance;

        public Keyboard.SK61.MT_NormallyViewModel MT_NormallyViewModel => Keyboard.SK61.MT_NormallyViewModel.Instance;

        public Keyboard.SK61.MixEnterViewModel MixEnterViewModel => Keyboard.SK61.MixEnterViewModel.Instance;

        public Keyboard.SK61.MixCircleViewModel MixCircleViewModel => Keyboard.SK61.MixCircleViewModel.Instance;

        public Keyboard.SK61.MC_ApmStreamViewModel MC_ApmStreamViewModel => Keyboard.SK61.MC_ApmStreamViewModel.Instance;

        public Keyboard.SK61.MC_StreamViewModel MC_StreamViewModel => Keyboard.SK61.MC_StreamViewModel.Instance;

        public Keyboard.SK61.MC_BreathViewModel MC_BreathViewModel => Keyboard.SK61.MC_BreathViewModel.Instance;

        public Keyboard.SK61.MC_ApmGradientViewModel MC_ApmGradientViewModel => Keyboard.SK61.MC_ApmGradientViewModel.Instance;

        public Keyboard.SK61.MC_ApmReptileViewModel MC_ApmReptileViewModel => Keyboard.SK61.MC_ApmReptileViewModel.Instance;

        public Keyboard.SK61.MC_GradientViewModel MC_GradientViewModel => Keyboard.SK61.MC_GradientViewModel.Instance;

        public Keyboard.SK61.MC_StarViewModel MC_StarViewModel => Keyboard.SK61.MC_StarViewModel.Instance;

        public Keyboard.SK61.MC_NormallyViewModel MC_NormallyViewModel => Keyboard.SK61.MC_NormallyViewModel.Instance;

        public Keyboard.SK61.MC_BlinkViewModel MC_BlinkViewModel => Keyboard.SK61.MC_BlinkViewModel.Instance;

        /// <summary>
        /// Adding a view model means adding one more property of this form; the constructor needs
        /// no change.
        /// </summary>
        public Keyboard.SK61.FullKeyProgViewModel FullKeyProgViewModel => Keyboard.SK61.FullKeyProgViewModel.Instance;

        public Keyboard.SK61.KeyLayerViewModel KeyLayerViewModel => Keyboard.SK61.KeyLayerViewModel.Instance;

        public Keyboard.SK61.ModModeViewModel ModModeViewModel => Keyboard.SK61.ModModeViewModel.Instance;

        public Keyboard.SK61.ProgModeViewModel ProgModeViewModel => Keyboard.SK61.ProgModeViewModel.Instance;

        public Keyboard.SK61.MediaModeViewModel MediaModeViewModel => Keyboard.SK61.MediaModeViewModel.Instance;

        public Keyboard.SK61.ME_SingleViewModel ME_SingleViewModel => Keyboard.SK61.ME_SingleViewModel.Instance;

        public Keyboard.SK61.ME_AreaViewModel ME_AreaViewModel => Keyboard.SK61.ME_AreaViewModel.Instance;

        public Keyboard.SK61.ME_CustomViewModel ME_CustomViewModel => Keyboard.SK61.ME_CustomViewModel.Instance;

        /// <summary>
        /// None of these properties has a setter, so nothing can be written back to them through a
        /// binding.
        /// </summary>
        public Keyboard.SK61.AboutViewModel AboutViewModel => Keyboard.SK61.AboutViewModel.Instance;

        /// <summary>
        /// Left empty because the locator keeps no state, and any number of locators reach the same
        /// static Instance objects.
        /// </summary>
        public ViewModelLocator()
        {
        }
    }
}
