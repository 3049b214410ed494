using RenraDex.Keyboard;
using RenraDex.Keyboard.Pro96;

namespace RenraDex.Pro96.Helpers
{
    /// <summary>
    /// Exposes the singleton view models as properties so XAML can bind to each one through a
    /// single locator. The getters only return each type's shared Instance and create nothing, so
    /// several locator objects still lead to the same view models.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// The simple name binds to the NavigationViewModel type, not to this property, because the
        /// property has the same name as its type, so the getter does not call itself.
        /// </summary>
        public NavigationViewModel NavigationViewModel => NavigationViewModel.Instance;

        #region 全部按键
        /// <summary>
        /// 混合按键 - 底部模式
        /// </summary>
        public MixButtomViewModel MixButtomViewModel => MixButtomViewModel.Instance;

        /// <summary>
        /// 混合按键 - 底部模式 - 音量
        /// </summary>
        public MB_EqViewModel MB_EqViewModel
        {
            // Keyboard.Pro96 resolves through the enclosing RenraDex namespace to
            // RenraDex.Keyboard.Pro96. Every block-bodied getter below uses this form and returns
            // the same Instance an expression-bodied getter would.
            get { return Keyboard.Pro96.MB_EqViewModel.Instance; }
        }
        /// <summary>
        /// 混合按键 - 底部模式 - 呼吸
        /// </summary>
        public MB_BreathViewModel MB_BreathViewModel
        {
            get { return Keyboard.Pro96.MB_BreathViewModel.Instance; }
        }
        /// <summary>
        /// 混合按键 - 底部模式 - 流光
        /// </summary>
        public MB_GradientViewModel MB_GradientViewModel
        {
            get { return Keyboard.Pro96.MB_GradientViewModel.Instance; }
        }
        /// <summary>
        /// 混合按键 - 底部模式 - 拖影
        /// </summary>
        public MB_StreamViewModel MB_StreamViewModel
        {
            get { return Keyboard.Pro96.MB_StreamViewModel.Instance; }
        }
        /// <summary>
        /// 混合按键 - 底部模式 - 风暴
        /// </summary>
        public MB_WindViewModel MB_WindViewModel
        {
            get { return Keyboard.Pro96.MB_WindViewModel.Instance; }
        }
        /// <summary>
        /// 混合按键 - 底部模式 - 滚轮
        /// </summary>
        public MB_RollViewModel MB_RollViewModel
        {
            get { return Keyboard.Pro96.MB_RollViewModel.Instance; }
        }
        /// <summary>
        /// 混合按键 - 底部模式 - 涟漪
        /// </summary>
        public MB_RippleViewModel MB_RippleViewModel
        {
            get { return Keyboard.Pro96.MB_RippleViewModel.Instance; }
        }
        /// <summary>
        /// 混合按键 - 底部模式 - 星空
        /// </summary>
        public MB_StarViewModel MB_StarViewModel
        {
            get { return Keyboard.Pro96.MB_StarViewModel.Instance; }
        }
        /// <summary>
        /// 混合按键 - 底部模式 - 常态
        /// </summary>
        public MB_NormallyViewModel MB_NormallyViewModel
        {
            get { return Keyboard.Pro96.MB_NormallyViewModel.Instance; }
        }

        /// <summary>
        /// 混合按键 - 顶部模式
        /// </summary>
        public MixTopViewModel MixTopViewModel => MixTopViewModel.Instance;
        /// <summary>
        /// 混合按键 - 顶部模式 - 常态
        /// </summary>
        public MT_NormallyViewModel MT_NormallyViewModel
        {
            // The top mode exposes only this one effect view model, while the bottom and circle
            // modes list several.
            get { return Keyboard.Pro96.MT_NormallyViewModel.Instance; }
        }

        /// <summary>
        /// 混合按键 - 回车模式
        /// </summary>
        public MixEnterViewModel MixEnterViewModel => MixEnterViewModel.Instance;

        /// <summary>
        /// 混合按键 - 环形模式
        /// </summary>
        public MixCircleViewModel MixCircleViewModel => MixCircleViewModel.Instance;
        /// <summary>
        /// 混合按键 - 环形模式 - 拖影APM
        /// </summary>
        public MC_ApmStreamViewModel MC_ApmStreamViewModel
        {
            get { return Keyboard.Pro96.MC_ApmStreamViewModel.Instance; }
        }
        /// <summary>
        /// 混合按键 - 环形模式 - 拖影
        /// </summary>
        public MC_StreamViewModel MC_StreamViewModel
        {
            get { return Keyboard.Pro96.MC_StreamViewModel.Instance; }
        }
        /// <summary>
        /// 混合按键 - 环形模式 - 呼吸
        /// </summary>
        public MC_BreathViewModel MC_BreathViewModel
        {
            get { return Keyboard.Pro96.MC_BreathViewModel.Instance; }
        }
        /// <summary>
        /// 混合按键 - 环形模式 - 流光APM
        /// </summary>
        public MC_ApmGradientViewModel MC_ApmGradientViewModel
        {
            get { return Keyboard.Pro96.MC_ApmGradientViewModel.Instance; }
        }
        /// <summary>
        /// 混合按键 - 环形模式 - 爬行APM
        /// </summary>
        public MC_ApmReptileViewModel MC_ApmReptileViewModel
        {
            get { return Keyboard.Pro96.MC_ApmReptileViewModel.Instance; }
        }
        /// <summary>
        /// 混合按键 - 环形模式 - 流光
        /// </summary>
        public MC_GradientViewModel MC_GradientViewModel
        {
            get { return Keyboard.Pro96.MC_GradientViewModel.Instance; }
        }
        /// <summary>
        /// 混合按键 - 环形模式 - 星空
        /// </summary>
        public MC_StarViewModel MC_StarViewModel
        {
            get { return Keyboard.Pro96.MC_StarViewModel.Instance; }
        }
        /// <summary>
        /// 混合按键 - 环形模式 - 常态
        /// </summary>
        public MC_NormallyViewModel MC_NormallyViewModel
        {
            get { return Keyboard.Pro96.MC_NormallyViewModel.Instance; }
        }
        /// <summary>
        /// 混合按键 - 环形模式 - 闪烁
        /// </summary>
        public MC_BlinkViewModel MC_BlinkViewModel
        {
            get { return Keyboard.Pro96.MC_BlinkViewModel.Instance; }
        }

        /// <summary>
        /// 全部按键 - 宏/组合键
        /// </summary>
        public FullKeyProgViewModel FullKeyProgViewModel => FullKeyProgViewModel.Instance;

        /// <summary>
        /// 彩光霓虹键
        /// </summary>
        public KeyLayerViewModel KeyLayerViewModel => KeyLayerViewModel.Instance;
        #endregion

        #region 三种模式
        /// <summary>
        /// 键位模式 - 修改模式
        /// </summary>
        public ModModeViewModel ModModeViewModel => ModModeViewModel.Instance;

        /// <summary>
        /// 键位模式 - 编程模式
        /// </summary>
        public ProgModeViewModel ProgModeViewModel => ProgModeViewModel.Instance;

        /// <summary>
        /// 键位模式 - 媒体模式 - 自定义媒体
        /// </summary>
        public MediaModeViewModel MediaModeViewModel => MediaModeViewModel.Instance;
        /// <summary>
        /// 键位模式 - 媒体模式 - 单灯模式
        /// </summary>
        public ME_SingleViewModel ME_SingleViewModel
        {
            // Each media sub-view has its own type and singleton, apart from MediaModeViewModel,
            // so their states are never held in one object.
            get { return Keyboard.Pro96.ME_SingleViewModel.Instance; }
        }
        /// <summary>
        /// 键位模式 - 媒体模式 - 区域模式
        /// </summary>
        public ME_AreaViewModel ME_AreaViewModel
        {
            get { return Keyboard.Pro96.ME_AreaViewModel.Instance; }
        }
        /// <summary>
        /// 键位模式 - 媒体模式 - 自定义切换
        /// </summary>
        public ME_CustomViewModel ME_CustomViewModel
        {
            get { return Keyboard.Pro96.ME_CustomViewModel.Instance; }
        }
        #endregion

        /// <summary>
        /// 软件版本
        /// </summary>
        public AboutViewModel AboutViewModel => AboutViewModel.Instance;
    }
}
