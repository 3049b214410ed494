/*
 * Lets the user pick keys on an on-screen keyboard and set each key's LED active state, mode and
 * color, then queues each change for the connected device. LoadedCmd_Execute fills a 5x14 button
 * grid from the stored mixTop.led table. KeyCmd_Execute selects a key and shows the mode selector,
 * and the selector commands bind that key's LedColor, Mode and IsActived to the CurLed properties.
 * Those setters copy a value to one key, its row or every key, according to MixTopRegion, and bump
 * newTaskID. PageThread_Proc, on the page thread started at OPEN, packs the selected key's state
 * into the connection's send ring, and UnloadedCmd_Execute writes all button state back to
 * mixTop.led.
 */
using System;
using System.Windows.Input;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Data;
using Helpers;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.SK61
{
    //协议文档：SK61_先锋RGB_API Version 1.4.0.PDF  3.1.2 混合顶部 第4页

    public class MixTopViewModel : ViewModelBase
    {
        /// <summary>
        /// These names are kept as constants so that RaisePropertyChanged and the binding paths in
        /// BindingSet use the same strings.
        /// </summary>
        private const string SelectorVisible_PropName = nameof(SelectorVisible);
        private const string CurLedActiced_PropName = nameof(CurLedActiced);
        private const string CurLedColor_PropName = nameof(CurLedColor);
        private const string MixTopRegion_PropName = nameof(MixTopRegion);
        private const string CurLedMode_PropName = nameof(CurLedMode);
        static MixTopViewModel instance;
        /// <summary>
        /// Creates one shared instance lazily. MT_NormallyViewModel reaches it through this
        /// property to release bindings on CLOSE.
        /// </summary>
        public static MixTopViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MixTopViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// The key currently being edited, or null when none is selected. KeyCmd_Execute sets it,
        /// and CurLed_ClearBinding and SELECTOR_RETURN clear it.
        /// </summary>
        public MixTopKeyboardButton curLed;

        /// <summary>
        /// Coordinates of the last selected key. They stay set after curLed is cleared, so
        /// PageThread_Proc and the region 1 and 2 updates keep using the last key.
        /// </summary>
        private byte curLed_colNum;
        private byte curLed_rowNum;
        /// <summary>
        /// Two candidate positions for the Fn and Alt keys at the same vertical offset. FnMargin
        /// and AltMargin hand them out, swapped or not, depending on RomVer.
        /// </summary>
        private Thickness funMargin = new Thickness(481, 182, 0, 0);
        private Thickness altMargin = new Thickness(528, 182, 0, 0); //JP版ALT键位置不一样
        public MixTopViewModel()
        {
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            
        }

        public Thickness FnMargin
        {
            get
            {
                // Compares the last character of RomVer with NavigationViewModel.CHINA. On a
                // match, Fn sits at x 481 and Alt at x 528; otherwise the two positions swap. An
                // empty RomVer makes Substring throw.
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == NavigationViewModel.CHINA)
                {
                    return funMargin;
                }
                else
                {
                    return altMargin;
                }
            }
        }
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == NavigationViewModel.CHINA)
                {
                    return altMargin;
                }
                else
                {
                    return funMargin;
                }
            }
        }

        /// <summary>
        /// Passes straight through to the device config. NavigationViewModel's newTaskID is bumped
        /// only when the value actually changes, so writing the same speed again leaves the counter
        /// alone.
        /// </summary>
        public byte MT_BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.mtBreathSpeed;
            }
            set
            {
                if (NavigationViewModel.Instance.devCfg.mtBreathSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.mtBreathSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        /// <summary>
        /// Uses the same pass-through and change check as MT_BreathSpeed, but for the gradient
        /// speed.
        /// </summary>
        public byte MT_GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.mtGradientSpeed;
            }
            set
            {
                if (NavigationViewModel.Instance.devCfg.mtGradientSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.mtGradientSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }

        Visibility selectorVisible = Visibility.Hidden;
        /// <summary>
        /// Raises a change notification on every set, even when the value is unchanged.
        /// SelectorVisible_Show and SelectorVisible_Hide guard against redundant sets.
        /// </summary>
        public Visibility SelectorVisible
        {
            get
            {
                return selectorVisible;
            }
            set
            {
                selectorVisible = value;

                RaisePropertyChanged(SelectorVisible_PropName);
            }
        }

        bool curLedActiced;
        /// <summary>
        /// 激活
        /// </summary>
        public bool CurLedActiced
        {
            get
            {
                return curLedActiced;
            }
            set
            {
                curLedActiced = value;

                // MixTopRegion decides how far the value spreads. Region 1 sets only the selected
                // key, region 2 every key in that key's row, and region 5 every key on the grid.
                // Empty grid slots are skipped, and any other region updates only the backing
                // field. Example: with region 2 and a key at row 3, all non-null mtkb[3, 0..13]
                // are written.
                switch (MixTopRegion)
                {
                    case 1:
                        mtkb[curLed_rowNum, curLed_colNum].IsActived = value;
                        break;

                    case 2:
                        for (uint colNum = 0; colNum < 14; colNum++)
                        {
                            if(mtkb[curLed_rowNum, colNum] != null)
                            {
                                mtkb[curLed_rowNum, colNum].IsActived = value;
                            }
                        }
                        break;

                    case 5:
                        for (uint colNum = 0; colNum < 14; colNum++)
                        {
                            for (uint rowNum = 0; rowNum < 5; rowNum++)
                            {
                                if (mtkb[rowNum, colNum] != null)
                                {
                                    mtkb[rowNum, colNum].IsActived = value;
                                }
                            }
                        }
                        break;
                }
                
                RaisePropertyChanged(CurLedActiced_PropName);
                // Bumped on every set, even when the value is unchanged, unlike CurLedColor.
                newTaskID++;
            }
        }
        byte curLedMode;
        /// <summary>
        /// 模式
        /// </summary>
        public byte CurLedMode
        {
            get
            {
                return curLedMode;
            }
            set
            {
                // Spreads the mode the same way as CurLedActiced, but raises no change
                // notification itself.
                curLedMode = value;
                switch (MixTopRegion)
                {
                    case 1:
                        mtkb[curLed_rowNum, curLed_colNum].Mode = value;
                        break;

                    case 2:
                        for (uint colNum = 0; colNum < 14; colNum++)
                        {
                            if (mtkb[curLed_rowNum, colNum] != null)
                            {
                                mtkb[curLed_rowNum, colNum].Mode = value;
                            }
                        }
                        break;

                    case 5:
                        for (uint colNum = 0; colNum < 14; colNum++)
                        {
                            for (uint rowNum = 0; rowNum < 5; rowNum++)
                            {
                                if (mtkb[rowNum, colNum] != null)
                                {
                                    mtkb[rowNum, colNum].Mode = value;
                                }
                            }
                        }
                        break;
                }
                newTaskID++;
            }
        }

        SolidColorBrush curLedColor;        
        /// <summary>
        /// LED颜色
        /// </summary>
        public SolidColorBrush CurLedColor
        {
            get
            {
                return curLedColor;
            }
            set
            {
                // Compares brush references, so a new brush with the same color still counts as a
                // change and spreads across the region.
                if (curLedColor != value)
                {
                    curLedColor = value;
                    switch (MixTopRegion)
                    {
                        case 1:
                            mtkb[curLed_rowNum, curLed_colNum].LedColor = value;
                            break;

                        case 2:
                            for (uint colNum = 0; colNum < 14; colNum++)
                            {
                                if (mtkb[curLed_rowNum, colNum] != null)
                                {
                                    mtkb[curLed_rowNum, colNum].LedColor = value;
                                }
                            }
                            break;

                        case 5:
                            for (uint colNum = 0; colNum < 14; colNum++)
                            {
                                for (uint rowNum = 0; rowNum < 5; rowNum++)
                                {
                                    if (mtkb[rowNum, colNum] != null)
                                    {
                                        mtkb[rowNum, colNum].LedColor = value;
                                    }
                                }
                            }
                            break;
                    }

                    RaisePropertyChanged(CurLedColor_PropName);
                    newTaskID++;
                }
            }
        }

        //功能区、数字区、全键盘
        byte mixTopRegion = 1;
        public byte MixTopRegion
        {
            get
            {
                return mixTopRegion;
            }
            set
            {
                // Zero is ignored, so the region keeps its previous nonzero value. The
                // notification fires only on a real change.
                if (value != 0)
                {
                    if (mixTopRegion != value)
                    {
                        mixTopRegion = value;

                        RaisePropertyChanged(MixTopRegion_PropName);
                    }
                }
            }
        }
        bool curLedReset = false;
        /// <summary>
        /// A read-once flag: the getter returns true a single time and clears itself.
        /// PageThread_Proc's reset branch therefore runs once per request, and any other read would
        /// consume that request.
        /// </summary>
        public bool CurLedReset
        {
            get
            {
                if (curLedReset)
                {
                    curLedReset = false;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                // Writes the backing fields directly, so no change notification is raised. Only
                // IsActived is pushed to the region's buttons; their Mode and LedColor stay as
                // they were.
                curLedReset = value;
                curLedActiced = false;
                curLedMode = 1;
                // Matches the default color that PageThread_Proc stores in both color tables on
                // reset.
                curLedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                switch (MixTopRegion)
                {
                    case 1:
                        mtkb[curLed_rowNum, curLed_colNum].IsActived = false;
                        break;

                    case 2:
                        for (uint colNum = 0; colNum < 14; colNum++)
                        {
                            if (mtkb[curLed_rowNum, colNum] != null)
                            {
                                mtkb[curLed_rowNum, colNum].IsActived = false;
                            }
                        }
                        break;

                    case 5:
                        for (uint colNum = 0; colNum < 14; colNum++)
                        {
                            for (uint rowNum = 0; rowNum < 5; rowNum++)
                            {
                                if (mtkb[rowNum, colNum] != null)
                                {
                                    mtkb[rowNum, colNum].IsActived = false;
                                }
                            }
                        }
                        break;
                }

                // Bumped even when the flag is set to false.
                newTaskID++;
            }
        }

        //private method
        void BindingSet()
        {
            // Each property is loaded from the key first and bound only afterwards. Assigning a
            // CurLed property spreads the key's own value across the current region and bumps
            // newTaskID, so the binding's first value equals what the key already shows. Example:
            // with region 5, every key on the grid takes this key's color.
            CurLedColor = curLed.LedColor;
            // The binding is OneWay from the view model to the key, so later CurLedColor sets
            // repaint this key.
            curLed.SetBinding(MixTopKeyboardButton.LedColorProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath(CurLedColor_PropName),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });
            CurLedMode = curLed.Mode;
            curLed.SetBinding(MixTopKeyboardButton.ModeProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath(CurLedMode_PropName),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });

            CurLedActiced = curLed.IsActived;
            curLed.SetBinding(MixTopKeyboardButton.IsActivedProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath(CurLedActiced_PropName),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });
        }

        /// <summary>
        /// Does nothing when no key is selected.
        /// </summary>
        public void CurLed_ClearBinding()
        {
            if (curLed != null)
            {
                // ClearBinding also removes the bound value. Each property is therefore written
                // back right afterwards, so the key keeps its last color, mode and active state as
                // local values.
                BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.LedColorProperty);
                curLed.LedColor = CurLedColor;

                BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.ModeProperty);
                curLed.Mode = CurLedMode;

                BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.IsActivedProperty);
                curLed.IsActived = CurLedActiced;

                curLed.IsChecked = false;

                curLed = null;
            }
        }

        #region command
        RelayCommand keyCmd;
        public RelayCommand KeyCmd
        {
            get { return keyCmd; }
            set { keyCmd = value; }
        }
        public void KeyCmd_Execute(object parameter)
        {
            // An open sub-page means another key is still bound. Its bindings are released and the
            // page closed before switching, so the two keys do not both follow the CurLed
            // properties.
            if (CurPage != null)
            {
                CurLed_ClearBinding();
                CurPage = null;
            }

            // The parameter must be a MixTopKeyboardButton. Its row and column are cached for the
            // region updates and for PageThread_Proc.
            curLed = parameter as MixTopKeyboardButton;
            curLed_rowNum = curLed.RowNum;
            curLed_colNum = curLed.ColNum;

            //开启选择器
            SelectorVisible_Show();
        }

        
        override public void UnloadedCmd_Execute(object parameter)
        {
            // Bindings are released first, so every key holds its final local values before the
            // loop below reads them.
            CurLed_ClearBinding();

            //关闭选择器
            SelectorVisible_Hide();
            
            CurPage = null;
            // The page thread is suspended through mre, and oldTaskID is brought level with
            // newTaskID so the two counters agree while the page is away.
            if(tPage != null)
            {
                mre.Reset();//挂起
                oldTaskID = newTaskID;
            }

            //功能区 + 数字 + 全键盘
            for (uint colNum = 0; colNum < 14; colNum++)
            {
                // Copies every button back into mixTop.led; mtkb is indexed [row, col] while led
                // is [col, row]. Convert.ToByte turns the active flag into 1 or 0. The color is
                // stored under normally or breath according to the mode, and other modes keep
                // their stored colors.
                for (uint rowNum = 0; rowNum < 5; rowNum++)
                {
                    if(mtkb[rowNum, colNum] != null)
                    {
                        //是否被激活
                        NavigationViewModel.Instance.mixTop.led[colNum, rowNum].actived = Convert.ToByte(mtkb[rowNum, colNum].IsActived);
                        //按键模式
                        NavigationViewModel.Instance.mixTop.led[colNum, rowNum].mode = mtkb[rowNum, colNum].Mode;

                        switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[colNum, rowNum].mode)
                        {
                            case MT_MODE_CMD.NORMALLY: //常黑
                                NavigationViewModel.Instance.mixTop.led[colNum, rowNum].normally.r = mtkb[rowNum, colNum].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[colNum, rowNum].normally.g = mtkb[rowNum, colNum].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[colNum, rowNum].normally.b = mtkb[rowNum, colNum].LedColor.Color.B;
                                break;
                            case MT_MODE_CMD.BREATH://呼吸
                                NavigationViewModel.Instance.mixTop.led[colNum, rowNum].breath.r = mtkb[rowNum, colNum].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[colNum, rowNum].breath.g = mtkb[rowNum, colNum].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[colNum, rowNum].breath.b = mtkb[rowNum, colNum].LedColor.Color.B;
                                break;
                            default:
                                break;
                        }
                    }
                }
 
            }
        }

        /// <summary>
        /// Rebuilt from the page's Grid on each load as 5 rows by 14 columns. Positions with no
        /// button stay null, and the region loops skip them.
        /// </summary>
        public MixTopKeyboardButton[,] mtkb;
        override public void LoadedCmd_Execute(object parameter)
        {   
            mtkb = new MixTopKeyboardButton[5, 14];

            // Every Grid child must be a MixTopKeyboardButton. When two buttons share a position,
            // only the first goes into mtkb, but both still get their state loaded from
            // mixTop.led.
            foreach (var led in (parameter as Grid).Children)
            {
                if (mtkb[(led as MixTopKeyboardButton).RowNum, (led as MixTopKeyboardButton).ColNum] == null)
                {
                    mtkb[(led as MixTopKeyboardButton).RowNum, (led as MixTopKeyboardButton).ColNum] = led as MixTopKeyboardButton;
                }

                //是否被激活
                (led as MixTopKeyboardButton).IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mixTop.led[(led as MixTopKeyboardButton).ColNum, (led as MixTopKeyboardButton).RowNum].actived);

                //按键模式
                (led as MixTopKeyboardButton).Mode = NavigationViewModel.Instance.mixTop.led[(led as MixTopKeyboardButton).ColNum, (led as MixTopKeyboardButton).RowNum].mode;

                // The color comes from the stored normally or breath values, depending on the
                // mode. For other modes, LedColor is left as it was.
                switch ((MT_MODE_CMD)(led as MixTopKeyboardButton).Mode)
                {
                    case MT_MODE_CMD.NORMALLY: //常黑
                        (led as MixTopKeyboardButton).LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixTop.led[(led as MixTopKeyboardButton).ColNum, (led as MixTopKeyboardButton).RowNum].normally.r,
                                                                                                                        NavigationViewModel.Instance.mixTop.led[(led as MixTopKeyboardButton).ColNum, (led as MixTopKeyboardButton).RowNum].normally.g,
                                                                                                                        NavigationViewModel.Instance.mixTop.led[(led as MixTopKeyboardButton).ColNum, (led as MixTopKeyboardButton).RowNum].normally.b));
                        break;
                    case MT_MODE_CMD.BREATH:   //呼吸
                        (led as MixTopKeyboardButton).LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixTop.led[(led as MixTopKeyboardButton).ColNum, (led as MixTopKeyboardButton).RowNum].breath.r,
                                                                                                                        NavigationViewModel.Instance.mixTop.led[(led as MixTopKeyboardButton).ColNum, (led as MixTopKeyboardButton).RowNum].breath.g,
                                                                                                                        NavigationViewModel.Instance.mixTop.led[(led as MixTopKeyboardButton).ColNum, (led as MixTopKeyboardButton).RowNum].breath.b));
                        break;
                }
            }

            // Every load starts the selection at region 1, then opens the page through the PageCmd
            // command.
            MixTopRegion = 1;
            PageCmd.Execute(MixTopPageCmd.OPEN.ToString());
        }

        override public bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        override public void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A null, non-string or unknown parameter makes Enum.Parse
            // throw.
            MixTopPageCmd pageCmd = (MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), (parameter as string), true);
            switch (pageCmd)
            {
                case MixTopPageCmd.OPEN: //目前都是强制打开
                    //开启线程
                    if(tPage == null)
                    {
                        // The page thread is created only on the first OPEN and reused after that.
                        PageThreadInit(30);
                    }

                    // Resumes the page thread; this pairs with mre.Reset in UnloadedCmd_Execute.
                    mre.Set();

                    IsEnabled = true;
                    break;
                // NORMALLY and BREATH follow the same steps: set the key's mode, load its color
                // from the matching stored table, activate it, bind it through BindingSet, open
                // MT_NormallyPage, then hide the selector.
                case MixTopPageCmd.NORMALLY: //常黑
                    
                    //设置按键模式
                    curLed.Mode = 1;
                    //给旧控件加上颜色
                    curLed.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].normally.r, NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].normally.g, NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].normally.b));
                    //激活此键
                    curLed.IsActived = true;

                    //改变控件样式属性
                    BindingSet();

                    // A non-null CurPage is what later sends KeyCmd_Execute through
                    // CurLed_ClearBinding when another key is picked.
                    CurPage = new Uri("Keyboard/SK61/MT_NormallyPage.xaml", UriKind.Relative);
                    //关闭选择器
                    SelectorVisible_Hide();
                    break;
                // Sets mode 2 and uses the breath color; otherwise it matches NORMALLY.
                case MixTopPageCmd.BREATH: //呼吸
                    
                    //设置按键模式
                    curLed.Mode = 2;
                    //给控件上颜色（用于显示装饰）
                    curLed.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].breath.r, NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].breath.g, NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].breath.b));
                    //激活此键
                    curLed.IsActived = true;

                    //改变控件样式属性
                    BindingSet();

                    CurPage = new Uri("Keyboard/SK61/MT_NormallyPage.xaml", UriKind.Relative);
                    //关闭选择器
                    SelectorVisible_Hide();
                    break;
                // Gradient carries no color, so it opens no binding or sub-page. The mode and
                // active state go through the CurLed setters, which spread them across the region
                // and bump newTaskID. SUB_CLOSE does nothing here.
                case MixTopPageCmd.GRADIENT: //渐变
                    //设置按键模式
                    curLed.Mode = 3;
                    //激活此键
                    curLed.IsActived = true;

                    CurLedMode = curLed.Mode;
                    CurLedActiced = curLed.IsActived;

                    PageCmd_Execute(MixTopPageCmd.SUB_CLOSE.ToString());
                    break;
                // CurLedReset's setter resets the CurLed values and deactivates the region's keys.
                // The flag itself is consumed by the next PageThread_Proc run.
                case MixTopPageCmd.RESET: //恢复默认
                    CurLedReset = true;

                    PageCmd.Execute(MixTopPageCmd.SUB_CLOSE.ToString());
                    break;
                // Hides the selector and drops the key without touching any bindings.
                case MixTopPageCmd.SELECTOR_RETURN: //重现显示选择器
                    //关闭选择器
                    SelectorVisible_Hide();

                    if (curLed != null)
                    {
                        curLed.IsChecked = false;
                        curLed = null;
                    }

                    break;
                // Only SUB_CLOSE_OVER clears CurPage; SUB_CLOSE falls through as a no-op.
                case MixTopPageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    break;
                case MixTopPageCmd.SUB_CLOSE:
                    break;
                default:

                    break;
            }
        }

        /// <summary>
        /// 打开选择字
        /// </summary>
        private void SelectorVisible_Show()
        {
            // Checks first, so no redundant change notification is raised.
            if (SelectorVisible != Visibility.Visible)
            {
                //开启选择器
                SelectorVisible = Visibility.Visible;
            }

        }
        /// <summary>
        /// 关闭选择器
        /// </summary>
        private void SelectorVisible_Hide()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                //关闭选择器
                SelectorVisible = Visibility.Hidden;
            }

        }

        #endregion

        public override void PageThread_Proc()
        {
            // Runs only while a connection is selected, meaning conn_index is not -1. The active
            // flag and mode are stored for the last selected key only; other keys reached by a
            // region spread get to mixTop.led through UnloadedCmd_Execute.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].actived = Convert.ToByte(CurLedActiced);
                NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].mode = CurLedMode;

                // Fills one slot of the connection's send ring at writeAddr. Bytes 0 and 1 are 8,
                // bytes 2 and 3 the key's column and row, byte 4 the region, byte 5 the active
                // state or 0xFF for reset, byte 6 the mode, and bytes 7 to 9 the RGB color.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = curLed_colNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = curLed_rowNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = MixTopRegion;

                // Reading CurLedReset clears it, so only this run sends the reset slot. A reset
                // overwrites the active flag and mode just stored with their defaults and sets
                // both stored colors to the same default as the setter. Bytes 6 to 9 of the slot
                // are not written.
                if (CurLedReset)
                {
                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].actived = 0;
                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].mode = 1;

                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].normally.r = 0xFF;
                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].normally.g = 0x00;
                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].normally.b = 0xff;

                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].breath.r = 0xFF;
                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].breath.g = 0x00;
                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].breath.b = 0xff;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0xFF;
                }
                else
                {
                    if (CurLedActiced)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 1;
                    }
                    else
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0;
                    }

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = CurLedMode;

                    //取色
                    App.Current.Dispatcher.Invoke(() =>
                    {
                        // Runs on the UI thread through Dispatcher.Invoke, because the brush is a
                        // dispatcher object owned by that thread; Invoke blocks the worker until
                        // the color is copied. With no color set, bytes 7 to 9 stay unwritten.
                        if (CurLedColor != null)
                        {
                            // The color is filed under the mode stored above.
                            switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].mode)
                            {
                                case MT_MODE_CMD.NORMALLY:
                                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].normally.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].normally.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].normally.b = CurLedColor.Color.B;
                                    break;
                                case MT_MODE_CMD.BREATH:
                                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].breath.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].breath.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].breath.b = CurLedColor.Color.B;
                                    break;
                                default:
                                    break;
                            }

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = CurLedColor.Color.R;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = CurLedColor.Color.G;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = CurLedColor.Color.B;
                        }

                    });

                }
                // writeAddr advances only after the slot is filled and wraps at 512, so 511
                // becomes 0 and the index stays within 0 to 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;


            }
        }

    }
}
