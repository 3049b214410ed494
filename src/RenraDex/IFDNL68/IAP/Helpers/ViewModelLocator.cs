/*
 * Two locator classes without fields let XAML reach view models through property names, and every
 * getter returns the static Instance of the property's own type without keeping anything itself.
 * Because both classes are named ViewModelLocator, the namespace decides which view-model types
 * the names resolve to: the first class resolves through the RenraDex.IFDNL68.IAP namespaces, and
 * the second also through RenraDex.Keyboard.Mon65. Creating several locators changes nothing,
 * since each property read goes straight to Instance.
 */
namespace RenraDex.IFDNL68.IAP.Helpers
{
    /// <summary>
    /// Exposes only the navigation view model. The class in RenraDex.Mon65.Helpers has the same name
    /// and exposes the rest, so XAML must choose one by namespace.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// The getter reads Instance on every call, so XAML bound here gets whatever the navigation
        /// view model exposes at that moment; the locator holds no reference of its own.
        /// </summary>
        public NavigationViewModel NavigationViewModel
        {
            get
            {
                // The property shares its name with its type, so C# lets
                // NavigationViewModel.Instance resolve to the type when Instance is static; if
                // Instance were an instance member, this access would go back through this getter.
                return NavigationViewModel.Instance;
            }
        }
    }
}
namespace RenraDex.Mon65.Helpers
{
    using RenraDex.Keyboard.Mon65;

    /// <summary>
    /// The using directive inside this namespace block applies only to this class. Types declared
    /// in RenraDex.Mon65.Helpers itself would still take precedence, and RenraDex.Keyboard.Mon65
    /// outranks outer namespaces such as RenraDex.Mon65.
    /// </summary>
    public class ViewModelLocator
    {
        public NavigationViewModel NavigationViewModel
        {
            get
            {
                // Type lookup here goes through RenraDex.Keyboard.Mon65, not RenraDex.IFDNL68.IAP,
                // so this may be a different NavigationViewModel than the one above.
                return NavigationViewModel.Instance;
            }
        }
        /// <summary>
        /// Property names equal type names, including spellings such as MixButtom, and a XAML
        /// binding path must use them exactly. Renaming a property breaks every binding that names
        /// it, even though the C# still compiles.
        /// </summary>
        public MixButtomViewModel MixButtomViewModel
        {
            get
            {
                return MixButtomViewModel.Instance;
            }
        }
        /// <summary>
        /// MB_EqViewModel and MC_EqViewModel, like the other MB_ and MC_ pairs, are distinct types
        /// behind distinct properties, so a binding must name the prefix it needs.
        /// </summary>
        public MB_EqViewModel MB_EqViewModel
        {
            get
            {
                return MB_EqViewModel.Instance;
            }
        }
        public MB_BreathViewModel MB_BreathViewModel
        {
            get
            {
                return MB_BreathViewModel.Instance;
            }
        }
        public MB_GradientViewModel MB_GradientViewModel
        {
            get
            {
                return MB_GradientViewModel.Instance;
            }
        }
        public MB_StreamViewModel MB_StreamViewModel
        {
            get
            {
                return MB_StreamViewModel.Instance;
            }
        }
        public MB_WindViewModel MB_WindViewModel
        {
            get
            {
                return MB_WindViewModel.Instance;
            }
        }
        public MB_RollViewModel MB_RollViewModel
        {
            get
            {
                return MB_RollViewModel.Instance;
            }
        }
        public MB_RippleViewModel MB_RippleViewModel
        {
            get
            {
                return MB_RippleViewModel.Instance;
            }
        }
        public MB_StarViewModel MB_StarViewModel
        {
            get
            {
                return MB_StarViewModel.Instance;
            }
        }
        public MB_NormallyViewModel MB_NormallyViewModel
        {
            get
            {
                return MB_NormallyViewModel.Instance;
            }
        }
        public MixTopViewModel MixTopViewModel
        {
            get
            {
                return MixTopViewModel.Instance;
            }
        }
        public MT_NormallyViewModel MT_NormallyViewModel
        {
            get
            {
                return MT_NormallyViewModel.Instance;
            }
        }
        public MixEnterViewModel MixEnterViewModel
        {
            get
            {
                return MixEnterViewModel.Instance;
            }
        }
        public MixCircleViewModel MixCircleViewModel
        {
            get
            {
                return MixCircleViewModel.Instance;
            }
        }
        public MC_ApmStreamViewModel MC_ApmStreamViewModel
        {
            get
            {
                return MC_ApmStreamViewModel.Instance;
            }
        }
        public MC_StreamViewModel MC_StreamViewModel
        {
            get
            {
                return MC_StreamViewModel.Instance;
            }
        }
        public MC_BreathViewModel MC_BreathViewModel
        {
            get
            {
                return MC_BreathViewModel.Instance;
            }
        }
        public MC_ApmGradientViewModel MC_ApmGradientViewModel
        {
            get
            {
                return MC_ApmGradientViewModel.Instance;
            }
        }
        public MC_ApmReptileViewModel MC_ApmReptileViewModel
        {
            get
            {
                return MC_ApmReptileViewModel.Instance;
            }
        }
        public MC_GradientViewModel MC_GradientViewModel
        {
            get
            {
                return MC_GradientViewModel.Instance;
            }
        }
        public MC_StarViewModel MC_StarViewModel
        {
            get
            {
                return MC_StarViewModel.Instance;
            }
        }
        public MC_NormallyViewModel MC_NormallyViewModel
        {
            get
            {
                return MC_NormallyViewModel.Instance;
            }
        }
        public MC_BlinkViewModel MC_BlinkViewModel
        {
            get
            {
                return MC_BlinkViewModel.Instance;
            }
        }
        public MC_EqViewModel MC_EqViewModel
        {
            get
            {
                return MC_EqViewModel.Instance;
            }
        }
        /// <summary>
        /// Adding a view model means adding a getter like these; XAML cannot reach a view model
        /// through this locator unless a property exposes it.
        /// </summary>
        public FullKeyProgViewModel FullKeyProgViewModel
        {
            get
            {
                return FullKeyProgViewModel.Instance;
            }
        }
        public KeyLayerViewModel KeyLayerViewModel
        {
            get
            {
                return KeyLayerViewModel.Instance;
            }
        }
        public ModModeViewModel ModModeViewModel
        {
            get
            {
                return ModModeViewModel.Instance;
            }
        }
        public ProgModeViewModel ProgModeViewModel
        {
            get
            {
                return ProgModeViewModel.Instance;
            }
        }
        public MediaModeViewModel MediaModeViewModel
        {
            get
            {
                return MediaModeViewModel.Instance;
            }
        }
        public ME_SingleViewModel ME_SingleViewModel
        {
            get
            {
                return ME_SingleViewModel.Instance;
            }
        }
        public ME_AreaViewModel ME_AreaViewModel 
        {
            get
            {
                return ME_AreaViewModel.Instance;
            }
        }
        public ME_CustomViewModel ME_CustomViewModel
        {
            get
            {
                return ME_CustomViewModel.Instance;
            }
        }
        public AboutViewModel AboutViewModel
        {
            get
            {
                // The class raises no change notifications, so a WPF binding keeps the object it
                // first read even if Instance later returns another one.
                return AboutViewModel.Instance;
            }
        }
    }
}
