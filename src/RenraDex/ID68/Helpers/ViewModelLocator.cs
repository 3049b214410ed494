/*
 * Exposes the ID68 keyboard's view models to XAML as read-only properties, so views can reach each
 * one by a binding path on a single locator object. Every getter forwards to the static Instance
 * member of the type with the same name. The locator therefore keeps no state of its own, and
 * creating several locators does not change which objects views receive. Properties are grouped by
 * screen: navigation; the mixed-lighting middle, top, Enter and Circle keys with one view model
 * per lighting mode; combo-key editing; layer and Fn editing; quick keys; about and settings; and
 * the linkage centre. Nothing here depends on call order, so any property can be read first.
 */
using RenraDex.Keyboard.ID68;

namespace RenraDex.ID68.Helpers
{
    /// <summary>
    /// 视图模型类（视图模型定位）
    /// </summary>
    public class ViewModelLocator
    {

        #region 导航模块的属性列表

        /// <summary>
        /// 导航页面控制
        /// </summary>
        public NavigationViewModel NavigationViewModel
        {
            // The getter has no backing field and no cache, so each read goes straight to
            // NavigationViewModel.Instance, and a binding receives whatever object that member
            // returns at that moment.
            get
            {
                // The name NavigationViewModel matches both this property and its type. C# binds
                // NavigationViewModel.Instance to the type's static member, so this is not a
                // recursive read of the property. Renaming only the type would make the name
                // resolve to the property instead.
                return NavigationViewModel.Instance;
            }
        }

        #endregion

        #region 混控模块的属性列表

        /// <summary>
        /// 混控中键界面控制
        /// </summary>
        public MixButtomViewModel MixButtomViewModel
        {
            // The middle-key mix screen has its own view model, separate from each per-mode view
            // model that follows. The locator does not link them, so any hand-off between the
            // screen and a mode belongs to those types.
            get
            {
                // Keep the property spelled exactly like the type, MixButtomViewModel. XAML
                // binding paths use the property name, and this line relies on the two names
                // matching.
                return MixButtomViewModel.Instance;
            }
        }

        // MB_EqViewModel属性
        /// <summary>
        /// 混控中键 均衡混控模式界面控制
        /// </summary>
        public MB_EqViewModel MB_EqViewModel
        {
            // From here through MB_NormallyViewModel, each middle-key lighting mode has one
            // property. Adding a mode means adding a property in the same form so a view can bind
            // to it by name.
            get
            {
                return MB_EqViewModel.Instance;
            }
        }

        // MB_BreathViewModel属性
        /// <summary>
        /// 混控中键 呼吸混控模式界面控制
        /// </summary>
        public MB_BreathViewModel MB_BreathViewModel
        {
            get
            {
                // Binding paths are resolved at run time, not by the compiler. Removing or
                // renaming one of these properties leaves any XAML that names it with a silent
                // binding failure rather than a build error.
                return MB_BreathViewModel.Instance;
            }
        }

        // MB_WaveViewModel属性
        /// <summary>
        /// 混控中键 波浪混控模式界面控制
        /// </summary>
        public MB_WaveViewModel MB_WaveViewModel
        {
            get
            {
                return MB_WaveViewModel.Instance;
            }
        }

        // MB_RainViewModel属性
        /// <summary>
        /// 混控中键 雨滴混控模式界面控制
        /// </summary>
        public MB_RainViewModel MB_RainViewModel
        {
            get
            {
                // No property has a setter. A WPF binding that targets one of them with TwoWay or
                // OneWayToSource mode throws, so views should use them only as sources, such as a
                // DataContext.
                return MB_RainViewModel.Instance;
            }
        }

        // MB_LadderViewModel属性
        /// <summary>
        /// 混控中键 阶梯混控模式界面控制
        /// </summary>
        public MB_LadderViewModel MB_LadderViewModel
        {
            get
            {
                return MB_LadderViewModel.Instance;
            }
        }

        // MB_CrossViewModel属性
        /// <summary>
        /// 混控中键 波浪交叉混控模式界面控制
        /// </summary>
        public MB_CrossViewModel MB_CrossViewModel
        {
            get
            {
                return MB_CrossViewModel.Instance;
            }
        }

        // MB_MobaViewModel属性
        /// <summary>
        /// 混控中键 MOBA模式界面控制
        /// </summary>
        public MB_MobaViewModel MB_MobaViewModel
        {
            get
            {
                return MB_MobaViewModel.Instance;
            }
        }

        // MB_FpsViewModel属性
        /// <summary>
        /// 混控中键 FPS模式界面控制
        /// </summary>
        public MB_FpsViewModel MB_FpsViewModel
        {
            get
            {
                // Each mode property is independent. Reading MB_FpsViewModel does not touch or
                // reset MB_MobaViewModel or any other mode, so switching modes on screen needs
                // handling elsewhere.
                return MB_FpsViewModel.Instance;
            }
        }

        // MB_LoveViewModel属性
        /// <summary>
        /// 混控中键 爱心模式界面控制
        /// </summary>
        public MB_LoveViewModel MB_LoveViewModel
        {
            get
            {
                return MB_LoveViewModel.Instance;
            }
        }

        // MB_DonutViewModel属性
        /// <summary>
        /// 混控中键 甜甜圈模式界面控制
        /// </summary>
        public MB_DonutViewModel MB_DonutViewModel
        {
            get
            {
                return MB_DonutViewModel.Instance;
            }
        }

        // MB_HelixViewModel属性
        /// <summary>
        /// 混控中键 螺旋模式界面控制
        /// </summary>
        public MB_HelixViewModel MB_HelixViewModel
        {
            get
            {
                return MB_HelixViewModel.Instance;
            }
        }

        // MB_BlinkViewModel属性
        /// <summary>
        /// 混控中键 闪烁模式界面控制
        /// </summary>
        public MB_BlinkViewModel MB_BlinkViewModel
        {
            get
            {
                return MB_BlinkViewModel.Instance;
            }
        }

        // MB_RotationViewModel属性
        /// <summary>
        /// 混控中键 旋涡模式界面控制
        /// </summary>
        public MB_RotationViewModel MB_RotationViewModel
        {
            get
            {
                return MB_RotationViewModel.Instance;
            }
        }

        // MB_WvViewModel属性
        /// <summary>
        /// 混控中键 电涌模式界面控制
        /// </summary>
        public MB_WvViewModel MB_WvViewModel
        {
            get
            {
                // Property and type names with the MB_ prefix must keep matching one to one. Here
                // MB_WvViewModel resolves to the type only because the property carries the
                // identical name.
                return MB_WvViewModel.Instance;
            }
        }

        // MB_BumpViewModel属性
        /// <summary>
        /// 混控中键 欲罢不能模式界面控制
        /// </summary>
        public MB_BumpViewModel MB_BumpViewModel
        {
            get
            {
                return MB_BumpViewModel.Instance;
            }
        }

        // MB_GradientViewModel属性
        /// <summary>
        /// 混控中键 YY渐变模式界面控制
        /// </summary>
        public MB_GradientViewModel MB_GradientViewModel
        {
            get
            {
                return MB_GradientViewModel.Instance;
            }
        }

        // MB_StreamViewModel属性
        /// <summary>
        /// 混控中键 天溅瀑模式界面控制
        /// </summary>
        public MB_StreamViewModel MB_StreamViewModel
        {
            get
            {
                return MB_StreamViewModel.Instance;
            }
        }

        // MB_WindViewModel属性
        /// <summary>
        /// 混控中键 强风模式界面控制
        /// </summary>
        public MB_WindViewModel MB_WindViewModel
        {
            get
            {
                return MB_WindViewModel.Instance;
            }
        }

        // MB_RollViewModel属性
        /// <summary>
        /// 混控中键 风火轮模式界面控制
        /// </summary>
        public MB_RollViewModel MB_RollViewModel
        {
            get
            {
                return MB_RollViewModel.Instance;
            }
        }

        // MB_RippleViewModel属性
        /// <summary>
        /// 混控中键 圆环模式界面控制
        /// </summary>
        public MB_RippleViewModel MB_RippleViewModel
        {
            get
            {
                return MB_RippleViewModel.Instance;
            }
        }

        // MB_StarViewModel属性
        /// <summary>
        /// 混控中键 流星模式界面控制
        /// </summary>
        public MB_StarViewModel MB_StarViewModel
        {
            get
            {
                return MB_StarViewModel.Instance;
            }
        }

        // MB_NormallyViewModel属性
        /// <summary>
        /// 混控中键 常亮模式界面控制
        /// </summary>
        public MB_NormallyViewModel MB_NormallyViewModel
        {
            get
            {
                // MB_NormallyViewModel, MT_NormallyViewModel and MC_NormallyViewModel are three
                // distinct types. Binding a view to the wrong prefix shows another key's state
                // without any error.
                return MB_NormallyViewModel.Instance;
            }
        }

        /// <summary>
        /// 混控上键界面控制
        /// </summary>
        public MixTopViewModel MixTopViewModel
        {
            get
            {
                // The top-key screen and its modes follow the same split as the middle key: one
                // screen view model, plus a property per mode with the MT_ prefix.
                return MixTopViewModel.Instance;
            }
        }

        // MT_NormallyViewModel属性
        /// <summary>
        /// 混控上键 常亮模式界面控制
        /// </summary>
        public MT_NormallyViewModel MT_NormallyViewModel
        {
            get
            {
                return MT_NormallyViewModel.Instance;
            }
        }

        /// <summary>
        /// 混控Enter界面控制
        /// </summary>
        public MixEnterViewModel MixEnterViewModel
        {
            get
            {
                // MixEnterViewModel has no per-mode properties in this locator, unlike the middle,
                // top and circle keys. Its view binds only to this one object.
                return MixEnterViewModel.Instance;
            }
        }

        /// <summary>
        /// 混控Circle界面控制
        /// </summary>
        public MixCircleViewModel MixCircleViewModel
        {
            get
            {
                // The MC_ properties that follow belong beside this circle-key screen view model
                // and are reached the same way, through each type's static Instance.
                return MixCircleViewModel.Instance;
            }
        }

        // MC_ApmStreamViewModel属性
        /// <summary>
        /// 混控上键 呼吸 APM切换界面控制
        /// </summary>
        public MC_ApmStreamViewModel MC_ApmStreamViewModel
        {
            get
            {
                // The APM variants (stream, gradient, reptile) are separate types from the plain
                // MC_StreamViewModel and MC_GradientViewModel. Each view must name the exact
                // variant it shows.
                return MC_ApmStreamViewModel.Instance;
            }
        }

        // MC_StreamViewModel属性
        /// <summary>
        /// 混控上键 屏幕分析模式界面控制
        /// </summary>
        public MC_StreamViewModel MC_StreamViewModel
        {
            get
            {
                return MC_StreamViewModel.Instance;
            }
        }

        // MC_BreathViewModel属性
        /// <summary>
        /// 混控上键 呼吸模式界面控制
        /// </summary>
        public MC_BreathViewModel MC_BreathViewModel
        {
            get
            {
                return MC_BreathViewModel.Instance;
            }
        }

        // MC_ApmGradientViewModel属性
        /// <summary>
        /// 混控上键 渐变 APM切换模式界面控制
        /// </summary>
        public MC_ApmGradientViewModel MC_ApmGradientViewModel
        {
            get
            {
                return MC_ApmGradientViewModel.Instance;
            }
        }

        // MC_ApmReptileViewModel属性
        /// <summary>
        /// 混控上键 动物队列模式界面控制
        /// </summary>
        public MC_ApmReptileViewModel MC_ApmReptileViewModel
        {
            get
            {
                return MC_ApmReptileViewModel.Instance;
            }
        }

        // MC_GradientViewModel属性
        /// <summary>
        /// 混控上键 YY渐变模式界面控制
        /// </summary>
        public MC_GradientViewModel MC_GradientViewModel
        {
            get
            {
                return MC_GradientViewModel.Instance;
            }
        }

        // MC_StarViewModel属性
        /// <summary>
        /// 混控上键 流星模式界面控制
        /// </summary>
        public MC_StarViewModel MC_StarViewModel
        {
            get
            {
                return MC_StarViewModel.Instance;
            }
        }

        // MC_NormallyViewModel属性
        /// <summary>
        /// 混控上键 常亮模式界面控制
        /// </summary>
        public MC_NormallyViewModel MC_NormallyViewModel
        {
            get
            {
                return MC_NormallyViewModel.Instance;
            }
        }

        // MC_BlinkViewModel属性
        /// <summary>
        /// 混控上键 闪烁模式界面控制
        /// </summary>
        public MC_BlinkViewModel MC_BlinkViewModel
        {
            get
            {
                return MC_BlinkViewModel.Instance;
            }
        }

        // MC_TimerViewModel属性
        /// <summary>
        /// 混控上键 按键计时器模式界面控制
        /// </summary>
        public MC_TimerViewModel MC_TimerViewModel
        {
            get
            {
                // The timer mode is exposed like any lighting mode. Any timing or key counting
                // lives in MC_TimerViewModel, not in this getter.
                return MC_TimerViewModel.Instance;
            }
        }

        // MC_BumpViewModel属性
        /// <summary>
        /// 混控上键 欲罢不能模式界面控制
        /// </summary>
        public MC_BumpViewModel MC_BumpViewModel
        {
            get
            {
                return MC_BumpViewModel.Instance;
            }
        }

        // MC_LazerViewModel属性
        /// <summary>
        /// 混控上键 激光模式界面控制
        /// </summary>
        public MC_LazerViewModel MC_LazerViewModel
        {
            get
            {
                return MC_LazerViewModel.Instance;
            }
        }

        // MC_HorseViewModel属性
        /// <summary>
        /// 混控上键 跑马灯模式界面控制
        /// </summary>
        public MC_HorseViewModel MC_HorseViewModel
        {
            get
            {
                return MC_HorseViewModel.Instance;
            }
        }

        #endregion

        #region 组合键编辑模块的属性列表

        /// <summary>
        /// 组合键编辑 组合编辑界面控制
        /// </summary>
        public ComboKeyProgViewModel ComboKeyProgViewModel
        {
            get
            {
                // The combo-key editor view model sits beside its four page view models: trigger,
                // modifier, function and media. This locator does not track which page is active.
                return ComboKeyProgViewModel.Instance;
            }
        }

        // CBKTrigViewModel属性
        /// <summary>
        /// 组合键编辑 触发键设置界面控制
        /// </summary>
        public CBKTrigViewModel CBKTrigViewModel
        {
            get
            {
                return CBKTrigViewModel.Instance;
            }
        }

        // CBKModViewModel属性
        /// <summary>
        /// 组合键编辑 组合键设置界面控制
        /// </summary>
        public CBKModViewModel CBKModViewModel
        {
            get
            {
                return CBKModViewModel.Instance;
            }
        }

        // CBKProgViewModel属性
        /// <summary>
        /// 组合键编辑 功能键设置界面控制
        /// </summary>
        public CBKProgViewModel CBKProgViewModel
        {
            get
            {
                return CBKProgViewModel.Instance;
            }
        }

        // CBKMediaViewModel属性
        /// <summary>
        /// 媒体键设置界面控制
        /// </summary>
        public CBKMediaViewModel CBKMediaViewModel
        {
            get
            {
                // CBKMediaViewModel is reached like the other combo-key pages even though its
                // summary omits the combo-key prefix.
                return CBKMediaViewModel.Instance;
            }
        }

        #endregion

        #region 系统编辑模块的属性列表

        /// <summary>
        /// 全局编辑 全键界面控制
        /// </summary>
        public FullKeyProgViewModel FullKeyProgViewModel
        {
            get
            {
                return FullKeyProgViewModel.Instance;
            }
        }

        /// <summary>
        /// 层Fn编辑 键盘层界面控制
        /// </summary>
        public KeyLayerViewModel KeyLayerViewModel
        {
            get
            {
                // KeyLayerViewModel and the mode view models below serve layer and Fn editing.
                // They are separate types from the CBKMod, CBKProg and CBKMedia ones above, so the
                // two sets share no object through this locator.
                return KeyLayerViewModel.Instance;
            }
        }

        /// <summary>
        /// 层Fn编辑 修饰键界面控制
        /// </summary>
        public ModModeViewModel ModModeViewModel
        {
            get
            {
                return ModModeViewModel.Instance;
            }
        }

        /// <summary>
        /// 层Fn编辑 组合键界面控制
        /// </summary>
        public ProgModeViewModel ProgModeViewModel
        {
            get
            {
                return ProgModeViewModel.Instance;
            }
        }

        /// <summary>
        /// 层Fn编辑 媒体键界面控制
        /// </summary>
        public MediaModeViewModel MediaModeViewModel
        {
            get
            {
                return MediaModeViewModel.Instance;
            }
        }

        // ME_SingleViewModel属性
        /// <summary>
        /// 快捷按键 单键界面控制
        /// </summary>
        public ME_SingleViewModel ME_SingleViewModel
        {
            get
            {
                // The ME_ properties for single, area and custom quick keys each resolve on their
                // own. Reading one has no effect on the others.
                return ME_SingleViewModel.Instance;
            }
        }

        // ME_AreaViewModel属性
        /// <summary>
        /// 快捷按键 区域界面控制
        /// </summary>
        public ME_AreaViewModel ME_AreaViewModel
        {
            get
            {
                return ME_AreaViewModel.Instance;
            }
        }

        // ME_CustomViewModel属性
        /// <summary>
        /// 快捷按键 自定义界面控制
        /// </summary>
        public ME_CustomViewModel ME_CustomViewModel
        {
            get
            {
                return ME_CustomViewModel.Instance;
            }
        }

        #endregion

        #region 其他模块的属性列表

        /// <summary>
        /// 版权信息 关于页面控制
        /// </summary>
        public AboutViewModel AboutViewModel
        {
            get
            {
                // The about and settings view models are exposed the same way, so their views get
                // the same object that any other code reading Instance gets.
                return AboutViewModel.Instance;
            }
        }

        //  SettingViewModel属性
        /// <summary>
        /// 全局设置 时间设置界面控制
        /// </summary>
        public SettingViewModel SettingViewModel
        {
            get
            {
                return SettingViewModel.Instance;
            }
        }

        #endregion

        #region 联动中心模块的属性列表

        /// <summary>
        /// 联动中心界面控制
        /// </summary>
        public MB_AssociateViewModel MB_AssociateViewModel
        {
            get
            {
                // MB_AssociateViewModel carries the MB_ prefix but sits in its own linkage-centre
                // region. It is reached exactly like the other properties.
                return MB_AssociateViewModel.Instance;
            }
        }

        #endregion

    }
}
