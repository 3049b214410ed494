/*
 * Gives views one object through which every shared view model of this keyboard screen set can be
 * reached, grouped by screen. Each property returns the static Instance of its own type at the
 * moment it is read. The locator keeps no fields, so nothing is cached here, and any number of
 * locators hand back the same objects that Instance yields. All properties are get-only, so a
 * binding can read them but never replace a view model through them.
 */
using RenraDex.Keyboard.Pro84;

namespace RenraDex.Pro84.Helpers
{
    /// <summary>
    /// 全局单例ViewModel管理
    /// </summary>
    public class ViewModelLocator
    {
        #region   导航界面
        /// <summary>
        /// The property shares its type's name. C# therefore resolves NavigationViewModel.Instance
        /// in the getter to the static member on the type, not to this property, so the getter does
        /// not call itself. Every getter below relies on the same rule.
        /// </summary>
        public NavigationViewModel NavigationViewModel
        {
            get { return NavigationViewModel.Instance; }
        }
        #endregion
        #region 混合按键属性页面
        /// <summary>
        /// A new screen needs its own getter like these. Nothing here lists or discovers view
        /// models, so a view model without a getter cannot be reached through the locator.
        /// </summary>
        public MixButtomViewModel MixButtomViewModel { get { return MixButtomViewModel.Instance; } }
        #endregion
        #region  底灯管理界面
        /// <summary>
        /// One getter for each bottom-light effect view model. Each reads its own type's Instance,
        /// so changing one effect's state never touches another.
        /// </summary>
        public MB_EqViewModel MB_EqViewModel { get { return MB_EqViewModel.Instance; } }
        public MB_BreathViewModel MB_BreathViewModel { get { return MB_BreathViewModel.Instance; } }
        public MB_GradientViewModel MB_GradientViewModel { get { return MB_GradientViewModel.Instance; } }
        public MB_StreamViewModel MB_StreamViewModel { get { return MB_StreamViewModel.Instance; } }
        public MB_WindViewModel MB_WindViewModel { get { return MB_WindViewModel.Instance; } }
        public MB_RollViewModel MB_RollViewModel { get { return MB_RollViewModel.Instance; } }
        public MB_RippleViewModel MB_RippleViewModel { get { return MB_RippleViewModel.Instance; } }
        public MB_StarViewModel MB_StarViewModel { get { return MB_StarViewModel.Instance; } }
        public MB_NormallyViewModel MB_NormallyViewModel { get { return MB_NormallyViewModel.Instance; } }
        #endregion
        #region   模式管理界面
        /// <summary>
        /// The mode-screen getters mix top-level and circle-effect view models. Their order has no
        /// effect, since each is read independently by name.
        /// </summary>
        public MixTopViewModel MixTopViewModel { get { return MixTopViewModel.Instance; } }
        public MT_NormallyViewModel MT_NormallyViewModel { get { return MT_NormallyViewModel.Instance; } }
        public MixEnterViewModel MixEnterViewModel { get { return MixEnterViewModel.Instance; } }
        public MixCircleViewModel MixCircleViewModel { get { return MixCircleViewModel.Instance; } }
        public MC_ApmStreamViewModel MC_ApmStreamViewModel { get { return MC_ApmStreamViewModel.Instance; } }
        public MC_StreamViewModel MC_StreamViewModel { get { return MC_StreamViewModel.Instance; } }
        public MC_BreathViewModel MC_BreathViewModel { get { return MC_BreathViewModel.Instance; } }
        public MC_ApmGradientViewModel MC_ApmGradientViewModel { get { return MC_ApmGradientViewModel.Instance; } }
        public MC_ApmReptileViewModel MC_ApmReptileViewModel { get { return MC_ApmReptileViewModel.Instance; } }
        public MC_GradientViewModel MC_GradientViewModel { get { return MC_GradientViewModel.Instance; } }
        public MC_StarViewModel MC_StarViewModel { get { return MC_StarViewModel.Instance; } }
        public MC_NormallyViewModel MC_NormallyViewModel { get { return MC_NormallyViewModel.Instance; } }
        public MC_BlinkViewModel MC_BlinkViewModel { get { return MC_BlinkViewModel.Instance; } }
        #endregion
        #region 全键编程界面
        public FullKeyProgViewModel FullKeyProgViewModel { get { return FullKeyProgViewModel.Instance; } }
        #endregion
        #region 分层管理界面
        public KeyLayerViewModel KeyLayerViewModel { get { return KeyLayerViewModel.Instance; } }
        #endregion
        #region 模块卡界面
        public ModModeViewModel ModModeViewModel { get { return ModModeViewModel.Instance; } }
        #endregion
        #region 编程卡界面
        public ProgModeViewModel ProgModeViewModel { get { return ProgModeViewModel.Instance; } }
        #endregion
        #region 多媒体卡界面
        public MediaModeViewModel MediaModeViewModel { get { return MediaModeViewModel.Instance; } }
        #endregion
        #region 宏管理界面
        /// <summary>
        /// Three separate macro view models, one per getter. Screens bound to different ones do not
        /// share state through this class.
        /// </summary>
        public ME_SingleViewModel ME_SingleViewModel { get { return ME_SingleViewModel.Instance; } }
        public ME_AreaViewModel ME_AreaViewModel { get { return ME_AreaViewModel.Instance; } }
        public ME_CustomViewModel ME_CustomViewModel { get { return ME_CustomViewModel.Instance; } }
        #endregion
        #region   关于界面
        public AboutViewModel AboutViewModel { get { return AboutViewModel.Instance; } }
        #endregion
    }
}
