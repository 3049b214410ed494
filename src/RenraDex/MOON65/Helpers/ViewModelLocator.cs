/*
 * Gives one place from which callers reach the program's shared view models, one read-only
 * property per view model type. Each getter reads that type's static Instance member on every
 * access and returns it unchanged. The locator keeps no fields and no state, so every locator
 * object hands out the same objects. Properties are grouped into regions, and no property depends
 * on another, so they can be read in any order.
 */
using RenraDex.Keyboard.MOON65;
using System.Windows.Media.Animation;

namespace RenraDex.MOON65.Helpers
{
    /// <summary>
    /// With no fields and no constructor logic, creating extra locators costs nothing, and all of
    /// them hand out the same view models because each getter reads a static member.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// The property and its type share a name; every property below follows this pattern.
        /// </summary>
        public NavigationViewModel NavigationViewModel
        {
            get
            {
                // Inside this getter, NavigationViewModel.Instance binds to the type's static
                // Instance rather than to this property, because C# resolves a simple name that
                // matches both a member and its type to whichever fits the member access. The
                // getter therefore does not call itself recursively, and the same holds for every
                // getter below.
                return NavigationViewModel.Instance;
            }
        }
       
        #region 混合灯光首页控制器
        /// <summary>
        /// Nothing is cached here: each read goes back to Instance, so if that static value is ever
        /// reassigned, the next read sees the new object.
        /// </summary>
        public MixButtomViewModel MixButtomViewModel
        { 
            get
            {
                // The value passes through without a null check, so if Instance has not been set,
                // the caller receives null rather than an exception.
                return MixButtomViewModel.Instance;
            }
        }
        #endregion
        #region 混合灯顶部-底层灯光
        /// <summary>
        /// Each of the following MB_ properties is a read-only forwarder to its own type's
        /// Instance, so it can be read repeatedly without side effects in this class.
        /// </summary>
        public MB_EqViewModel MB_EqViewModel
        {
            get
            {
                
                // Any creation or setup work for the returned object happens inside
                // MB_EqViewModel's Instance member, not here.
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
        public MB_WaveViewModel MB_WaveViewModel
        {
            get
            {
                
                return MB_WaveViewModel.Instance;
            }
        }
        public MB_RainViewModel MB_RainViewModel
        {
            get
            {
                
                return MB_RainViewModel.Instance;
            }
        }
        public MB_LadderViewModel MB_LadderViewModel
        {
            get
            {
                
                return MB_LadderViewModel.Instance;
            }
        }
        public MB_CrossViewModel MB_CrossViewModel
        {
            get
            {
                
                return MB_CrossViewModel.Instance;
            }
        }
        public MB_MobaViewModel MB_MobaViewModel
        {
            get
            {
                
                return MB_MobaViewModel.Instance;
            }
        }
        public MB_FpsViewModel MB_FpsViewModel
        {
            get
            {
                
                return MB_FpsViewModel.Instance;
            }
        }
        public MB_LoveViewModel MB_LoveViewModel
        {
            get
            {
                
                return MB_LoveViewModel.Instance;
            }
        }
        public MB_DonutViewModel MB_DonutViewModel
        {
            get
            {
                
                return MB_DonutViewModel.Instance;
            }
        }
        /// <summary>
        /// Like the rest of this region, this getter has no setter, so bound views can read the
        /// shared object but cannot swap it out through the locator.
        /// </summary>
        public MB_HelixViewModel MB_HelixViewModel
        {
            get
            {
                
                return MB_HelixViewModel.Instance;
            }
        }
        public MB_BlinkViewModel MB_BlinkViewModel
        {
            get
            {
                
                return MB_BlinkViewModel.Instance;
            }
        }
        public MB_RotationViewModel MB_RotationViewModel
        {
            get
            {
                
                return MB_RotationViewModel.Instance;
            }
        }
        public MB_WvViewModel MB_WvViewModel
        {
            get
            {
                
                return MB_WvViewModel.Instance;
            }
        }
        public MB_BumpViewModel MB_BumpViewModel
        {
            get
            {
                
                return MB_BumpViewModel.Instance;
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
        #endregion
        #region 混合灯顶部-顶部灯光
        /// <summary>
        /// MixTopViewModel sits in the same region as the MT_ entry and follows the same forwarding
        /// pattern.
        /// </summary>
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
        #endregion
        #region 混合灯侧标底部
        /// <summary>
        /// This region holds only this one forwarder, and it still reads Instance on each access.
        /// </summary>
        public MixEnterViewModel MixEnterViewModel
        {
            get
            {
                return MixEnterViewModel.Instance;
            }
        }
        #endregion
        #region 混合等-侧标灯光
        /// <summary>
        /// MixCircleViewModel heads the MC_ group, and like every getter in it, it returns the
        /// type's Instance directly.
        /// </summary>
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
                
                // The stray second semicolon is an empty statement and does not change the value
                // returned.
                return MC_ApmGradientViewModel.Instance; ;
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
        public MC_TimerViewModel MC_TimerViewModel
        {
            get
            {
                
                return MC_TimerViewModel.Instance;
            }
        }
        public MC_BumpViewModel MC_BumpViewModel
        {
            get
            {

                return MC_BumpViewModel.Instance;
            }
        }
        public MC_LazerViewModel MC_LazerViewModel
        {
            get
            {
                
                return MC_LazerViewModel.Instance;
            }
        }
        public MC_HorseViewModel MC_HorseViewModel
        {
            get
            {
                
                return MC_HorseViewModel.Instance;
            }
        }
        #endregion

        #region 常规功能
        /// <summary>
        /// Key-programming view models follow; they are reached through this locator the same way
        /// as the lighting ones.
        /// </summary>
        public ComboKeyProgViewModel ComboKeyProgViewModel
        {
            get
            {
                return ComboKeyProgViewModel.Instance;
            }
        }
        public CBKTrigViewModel CBKTrigViewModel
        {
            get
            {
                return CBKTrigViewModel.Instance;
            }
        }
        public CBKModViewModel CBKModViewModel
        {
            get
            {
                return CBKModViewModel.Instance;
            }
        }
        public CBKProgViewModel CBKProgViewModel
        {
            get
            {
                return CBKProgViewModel.Instance;
            }
        }
        public CBKMediaViewModel CBKMediaViewModel
        {
            get
            {
                return CBKMediaViewModel.Instance;
            }
        }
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
        #endregion

        #region 组合模式控制
        /// <summary>
        /// The mode view models in this region are independent properties, so reading one does not
        /// touch the others.
        /// </summary>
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
        #endregion

        #region 宏设置
        /// <summary>
        /// The two ME_ view models are exposed the same way; adding another one means adding a
        /// matching getter that returns its type's Instance.
        /// </summary>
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
        #endregion

        #region 设置中心
        /// <summary>
        /// The blank line inside this getter has no effect; the getter simply returns
        /// AboutViewModel.Instance.
        /// </summary>
        public AboutViewModel AboutViewModel
        {
            get
            {
               
                return AboutViewModel.Instance;
            }
        }
        /// <summary>
        /// Both settings-area properties return the shared instances, so a change made through one
        /// reference is seen by every other reader.
        /// </summary>
        public SettingViewModel SettingViewModel
        {
            get
            {
                return SettingViewModel.Instance;
            }
        }
        
        #endregion
        #region 混合灯关联
        /// <summary>
        /// Kept in its own region, this forwarder behaves exactly like the MB_ getters above.
        /// </summary>
        public MB_AssociateViewModel MB_AssociateViewModel
        {
            get
            {
                return MB_AssociateViewModel.Instance;
            }
        }
        #endregion
        #region 混合灯模式Page界面


        /// <summary>
        /// The final group consists of MixMonitorViewModel and the MM_ view models, and each one
        /// forwards to its type's Instance.
        /// </summary>
        public MixMonitorViewModel MixMonitorViewModel
        {
            get
            {
                return MixMonitorViewModel.Instance;
            }
        }
        public MM_PicViewModel MM_PicViewModel
        {
            get
            {
                return MM_PicViewModel.Instance;
            }
        }
        public MM_EqViewModel MM_EqViewModel
        {
            get
            {
                // Like every property in this class, this getter performs no work beyond the
                // static read, so it is cheap to evaluate repeatedly during binding or lookup.
                return MM_EqViewModel.Instance;
            }
        }
        #endregion
    }
}
