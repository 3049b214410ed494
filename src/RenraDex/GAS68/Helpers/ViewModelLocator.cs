/*
 * Gathers the GAS68 view models behind one class of read-only properties, so that a single object
 * can hand out each of them by name. Every property forwards to that view model's static Instance
 * member and keeps no field of its own. The locator therefore carries no state and can be created
 * any number of times. What a caller receives is whatever Instance yields at the moment of the
 * read.
 */
using RenraDex.Keyboard.GAS68;

namespace RenraDex.GAS68.Helpers
{
    /// <summary>
    /// Each property name matches its type name exactly, so a lookup by property name reaches the
    /// type of the same name.
    /// </summary>
    public class ViewModelLocator
    {
		/// <summary>
		/// The getter is evaluated on every access, not once at construction, so the next read
		/// picks up any later change to Instance.
		/// </summary>
		public NavigationViewModel NavigationViewModel => NavigationViewModel.Instance;
		public MixButtomViewModel MixButtomViewModel => MixButtomViewModel.Instance;
		public MB_EqViewModel MB_EqViewModel => MB_EqViewModel.Instance;
		public MB_BreathViewModel MB_BreathViewModel => MB_BreathViewModel.Instance;
		public MB_GradientViewModel MB_GradientViewModel => MB_GradientViewModel.Instance;
		public MB_StreamViewModel MB_StreamViewModel => MB_StreamViewModel.Instance;
		public MB_WindViewModel MB_WindViewModel => MB_WindViewModel.Instance;
		public MB_RollViewModel MB_RollViewModel => MB_RollViewModel.Instance;
		public MB_RippleViewModel MB_RippleViewModel => MB_RippleViewModel.Instance;
		public MB_StarViewModel MB_StarViewModel => MB_StarViewModel.Instance;
		public MB_NormallyViewModel MB_NormallyViewModel => MB_NormallyViewModel.Instance;
		public MixTopViewModel MixTopViewModel => MixTopViewModel.Instance;
		public MT_NormallyViewModel MT_NormallyViewModel => MT_NormallyViewModel.Instance;
		public MixEnterViewModel MixEnterViewModel => MixEnterViewModel.Instance;
		public MixCircleViewModel MixCircleViewModel => MixCircleViewModel.Instance;
		/// <summary>
		/// The MC_ properties follow the same forwarding pattern, and none of them wraps or
		/// combines the instance it returns.
		/// </summary>
		public MC_ApmStreamViewModel MC_ApmStreamViewModel => MC_ApmStreamViewModel.Instance;
		public MC_StreamViewModel MC_StreamViewModel => MC_StreamViewModel.Instance;
		public MC_BreathViewModel MC_BreathViewModel => MC_BreathViewModel.Instance;
		public MC_ApmGradientViewModel MC_ApmGradientViewModel => MC_ApmGradientViewModel.Instance;
		public MC_ApmReptileViewModel MC_ApmReptileViewModel => MC_ApmReptileViewModel.Instance;
		public MC_GradientViewModel MC_GradientViewModel => MC_GradientViewModel.Instance;
		public MC_StarViewModel MC_StarViewModel => MC_StarViewModel.Instance;
		public MC_NormallyViewModel MC_NormallyViewModel => MC_NormallyViewModel.Instance;
		public MC_BlinkViewModel MC_BlinkViewModel => MC_BlinkViewModel.Instance;
		public FullKeyProgViewModel FullKeyProgViewModel => FullKeyProgViewModel.Instance;
		public KeyLayerViewModel KeyLayerViewModel => KeyLayerViewModel.Instance;
		public ModModeViewModel ModModeViewModel => ModModeViewModel.Instance;
		public ProgModeViewModel ProgModeViewModel => ProgModeViewModel.Instance;
		public MediaModeViewModel MediaModeViewModel => MediaModeViewModel.Instance;
		public ME_SingleViewModel ME_SingleViewModel => ME_SingleViewModel.Instance;
		public ME_AreaViewModel ME_AreaViewModel => ME_AreaViewModel.Instance;
		public ME_CustomViewModel ME_CustomViewModel => ME_CustomViewModel.Instance;
		/// <summary>
		/// Adding a view model needs only one more property in this pattern, with no registration
		/// step.
		/// </summary>
		public AboutViewModel AboutViewModel => AboutViewModel.Instance;
    }
}
