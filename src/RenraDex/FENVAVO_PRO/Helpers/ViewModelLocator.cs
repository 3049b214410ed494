/*
 * Gathers the keyboard's view models behind instance properties so XAML can bind to each one
 * through a single locator object. Every getter returns its type's static Instance, so all
 * bindings to one property share one object, and the locator creates none itself.
 */
namespace RenraDex.FENVAVO_PRO.Helpers;

using RenraDex.Keyboard.FENVAVO_PRO;

public class ViewModelLocator
{
    /// <summary>
    /// Each expression-bodied getter reads Instance on every access, so a replaced Instance is what
    /// later bindings receive.
    /// </summary>
    public NavigationViewModel NavigationViewModel => NavigationViewModel.Instance;
    public MixButtomViewModel MixButtomViewModel => MixButtomViewModel.Instance;
    public MB_EqViewModel MB_EqViewModel => MB_EqViewModel.Instance;
    public MB_BreathViewModel MB_BreathViewModel => MB_BreathViewModel.Instance;
    public MB_GradientViewModel MB_GradientViewModel => MB_GradientViewModel.Instance;
    public MB_StreamViewModel MB_StreamViewModel => MB_StreamViewModel.Instance;
    public MB_StarViewModel MB_StarViewModel => MB_StarViewModel.Instance;
    public MB_NormallyViewModel MB_NormallyViewModel => MB_NormallyViewModel.Instance;
    public MB_RollViewModel MB_RollViewModel => MB_RollViewModel.Instance;
    public MB_RippleViewModel MB_RippleViewModel => MB_RippleViewModel.Instance;
    public G24IDViewModel G24IDViewModel => G24IDViewModel.Instance;

    /// <summary>
    /// The getters hold no state, so their order and grouping here do not change what bindings
    /// receive.
    /// </summary>
    public MixTopViewModel MixTopViewModel => MixTopViewModel.Instance;
    public MT_NormallyViewModel MT_NormallyViewModel => MT_NormallyViewModel.Instance;



    public MixEnterViewModel MixEnterViewModel => MixEnterViewModel.Instance;
    public ME_BreathViewModel ME_BreathViewModel => ME_BreathViewModel.Instance;
    public ME_StreamViewModel ME_StreamViewModel => ME_StreamViewModel.Instance;


    public AboutViewModel AboutViewModel => AboutViewModel.Instance;
};
