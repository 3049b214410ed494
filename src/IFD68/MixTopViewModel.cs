/*
 * Drives the mix-top key lighting screen: a 5-row by 15-column grid of key buttons whose on state,
 * mode and colour are edited and sent to the connected device. Loading fills the grid from
 * NavigationViewModel.Instance.mixTop.led. Clicking a key selects it and shows the mode selector,
 * and choosing normal or breath mode binds that key one-way to the CurLed properties. Each CurLed
 * setter also spreads its value over the selected region and bumps newTaskID. PageThread_Proc
 * writes a ten-byte command for the selected key into a 512-slot send buffer, and unloading copies
 * every key's state back into mixTop.led, whose indices run [col, row] against the grid's [row,
 * col].
 */
using System;
using RenraDex.Common;
using RenraDex.UserControl;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using System.Windows.Data;
using System.Runtime.Remoting.Messaging;

namespace RenraDex.Keyboard.IFD68
{
    public class MixTopViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance. The setter can replace it and the constructor is
        /// public, so other instances can exist.
        /// </summary>
        private static MixTopViewModel _Instance;

        public static MixTopViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MixTopViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// The key being edited, or null when none is selected. KeyCmd_Execute sets it;
        /// CurLed_ClearBinding and SELECTOR_RETURN clear it.
        /// </summary>
        public MixTopKeyboardButton curLed;
        /// <summary>
        /// Key buttons indexed [row, col], 5 by 15, rebuilt on each load. Cells with no button stay
        /// null, and every region loop skips them.
        /// </summary>
        public MixTopKeyboardButton[,] mtkb;
        // 开关键选中的列坐标
        private byte curLedColNum = 0;
        // 开关键选中的行坐标
        private byte curLedRowNum = 0;
        /// <summary>
        /// Backing fields for CurLedActiced and CurLedMode. CurLedReset writes them directly, so
        /// their setters do not run.
        /// </summary>
        private bool LedActiced;
        private byte LedMode;
        private SolidColorBrush color;
        /// <summary>
        /// One-shot flag, consumed by the CurLedReset getter.
        /// </summary>
        private bool resetFlag;
        /// <summary>
        /// Two left-edge positions that FnMargin and AltMargin swap between the Fn and Alt keys
        /// according to the last character of RomVer.
        /// </summary>
        private Thickness fnMargin = new Thickness(481, 182, 0, 0);
        private Thickness altMargin = new Thickness(528, 182, 0, 0);

        public Thickness FnMargin
        {
            get
            {
                // A RomVer ending in "A" puts Fn at left 481 and Alt at 528; any other final
                // character swaps them. An empty RomVer makes Substring throw.
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "A")
                {
                    return fnMargin;
                 }
                return altMargin;
            }
        }
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "A")
                {
                    return altMargin;
                }
                return fnMargin;
            }
        }
        public byte MT_BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.mtBreathSpeed;
            }
            set
            {
                // Writes straight into the shared device configuration and bumps
                // NavigationViewModel's newTaskID only on a real change, so setting the same speed
                // again leaves newTaskID untouched.
                if (NavigationViewModel.Instance.devCfg.mtBreathSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.mtBreathSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        public byte MT_GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.mtGradientSpeed;
            }
            set
            {
                // Same change-only rule as MT_BreathSpeed.
                if (NavigationViewModel.Instance.devCfg.mtGradientSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.mtGradientSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        /// <summary>
        /// Visibility of the mode selector. SelectedCmd_Execute shows it and
        /// SelectorReturnCmd_Execute hides it.
        /// </summary>
        private Visibility _SelectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get
            {
                return _SelectorVisible;
            }
            set
            {
                _SelectorVisible = value;
                OnPropertyChanged("SelectorVisible");
            }
        }
        /// <summary>
        /// 设置开关的开关状态  true--开
        /// </summary>
        public bool CurLedActiced
        {
            get
            {
                return LedActiced;
            }
            set
            {
                LedActiced = value;
                // Spreads the value by region. Region 1 sets only the selected key, 2 sets every
                // non-null key in its row, and 5 sets every non-null key on the board. Regions 3
                // and 4, and any other value, change only the stored field.
                switch (MixTopRegion)
                {
                    case 1:
                        mtkb[curLedRowNum, curLedColNum].IsActived = value;
                        break;
                    case 2:
                        for (byte i = 0; i < 15; i++)
                        {
                            if (mtkb[curLedRowNum, i] != null)
                            {
                                mtkb[curLedRowNum, i].IsActived = value;
                            }
                        }
                        break;
                    case 5:
                        for (byte i = 0; i < 15; i++)
                        {
                            for (byte j = 0; j < 5; j++)
                            {
                                if (mtkb[j, i] != null)
                                {
                                    mtkb[j, i].IsActived = value;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
                OnPropertyChanged("CurLedActiced");
                // Bumping newTaskID marks that the edited state changed. UnloadedCmd_Execute
                // brings oldTaskID level with it.
                newTaskID++;
            }
        }

        /// <summary>
        /// 设置开关的模式
        /// </summary>
        /// <param name="ledMode">1:常亮 2：呼吸 3：渐变</param>
        public byte CurLedMode
        {
            get
            {
                return LedMode;
            }
            set
            {
                LedMode = value;
                // Same region spread as CurLedActiced. For example, region 2 with the key at row 1
                // sets Mode on the up-to-15 keys of row 1.
                switch (MixTopRegion)
                {
                    case 1:
                        mtkb[curLedRowNum, curLedColNum].Mode = value;
                        break;
                    case 2:
                        for (byte i = 0; i < 15; i++)
                        {
                            if (mtkb[curLedRowNum, i] != null)
                            {
                                mtkb[curLedRowNum, i].Mode = value;
                            }
                        }
                        break;
                    case 5:
                        for (byte i = 0; i < 15; i++)
                        {
                            for (byte j = 0; j < 5; j++)
                            {
                                if (mtkb[j, i] != null)
                                {
                                    mtkb[j, i].Mode = value;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// 设置开关当前颜色
        /// </summary>
        public SolidColorBrush CurLedColor
        {
            get
            {
                return color;
            }
            set
            {
                // Brushes are compared by reference here, so a new brush with the same colour
                // still counts as a change and is spread and counted again.
                if (color != value)
                {
                    color = value;
                    switch (MixTopRegion)
                    {
                        case 1:
                            mtkb[curLedRowNum, curLedColNum].LedColor = value;
                            break;
                        case 2:
                            for (byte i = 0; i < 15; i++)
                            {
                                if (mtkb[curLedRowNum, i] != null)
                                {
                                    mtkb[curLedRowNum, i].LedColor = value;
                                }
                            }
                            break;
                        case 5:
                            for (byte i = 0; i < 15; i++)
                            {
                                for (byte j = 0; j < 5; j++)
                                {
                                    if (mtkb[j, i] != null)
                                    {
                                        mtkb[j, i].LedColor = value;
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    // Raising PropertyChanged refreshes the bound selected key through its one-way
                    // binding.
                    OnPropertyChanged("CurLedColor");
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// 选择区间设置
        /// 1单键，2整行，3右边模块，4功能区,5灯光全键盘
        /// </summary>
        private byte mixTopRegion = 1;
        public byte MixTopRegion
        {
            get
            {
                return mixTopRegion;
            }
            set
            {
                // Zero is ignored, and assigning the current value raises no notification. The
                // CurLed setters act only on regions 1, 2 and 5.
                if (value != 0 && mixTopRegion != value)
                {
                    mixTopRegion = value;
                    OnPropertyChanged(nameof(MixTopRegion));
                }
            }
        }

        public bool CurLedReset
        {
            get
            {
                // Read-once: the first read after a set returns true and clears the flag, so
                // PageThread_Proc sees each reset only once.
                if (resetFlag)
                {
                    resetFlag = false;
                    return true;
                }
                return false;
            }
            set
            {
                // Any assignment, including false, resets the stored state to off, mode 1 and
                // colour FF00FF. The backing fields are written directly, so only IsActived is
                // pushed to the keys of the region.
                resetFlag = value;
                LedActiced = false;
                LedMode = 1;
                color = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                switch (MixTopRegion)
                {
                    case 1:
                        mtkb[curLedRowNum, curLedColNum].IsActived = false;
                        break;
                    case 2:
                        for (byte i = 0; i < 15; i++)
                        {
                            if (mtkb[curLedRowNum, i] != null)
                            {
                                mtkb[curLedRowNum, i].IsActived = false;
                            }
                        }
                        break;
                    case 5:
                        for (byte i = 0; i < 15; i++)
                        {
                            for (byte j = 0; j < 5; j++)
                            {
                                if (mtkb[j, i] != null)
                                {
                                    mtkb[j, i].IsActived = false;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
                newTaskID++;
            }
        }

        private void CurLed_SetBinding()
        {
            // Each value is copied from the key into the view-model first, which through the
            // setter also spreads it over the region, and only then bound. The binding therefore
            // starts from the key's own value rather than overwriting it with the previous key's.
            CurLedColor = curLed.LedColor;
            // One-way: later changes to CurLedColor reach the key, but changes made on the key do
            // not flow back.
            curLed.SetBinding(MixTopKeyboardButton.LedColorProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("CurLedColor"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            CurLedMode = curLed.Mode;
            curLed.SetBinding(MixTopKeyboardButton.ModeProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("CurLedMode"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            CurLedActiced = curLed.IsActived;
            curLed.SetBinding(MixTopKeyboardButton.IsActivedProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("CurLedActiced"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }

        public void CurLed_ClearBinding()
        {
            if (curLed != null)
            {
                // Clearing a binding drops the bound value, so each property is written back from
                // the view-model right after. This keeps what the key currently shows.
                BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.LedColorProperty);
                curLed.LedColor = CurLedColor;
                BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.ModeProperty);
                curLed.Mode = CurLedMode;
                BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.IsActivedProperty);
                curLed.IsActived = CurLedActiced;

                // Deselects and forgets the key. Calling again with no key selected does nothing.
                curLed.IsChecked = false;
                curLed = null;
            }
        }

        private Helpers.RelayCommand keyCmd;
        public Helpers.RelayCommand KeyCmd
        {
            get
            {
                return keyCmd;
            }
            set
            {
                keyCmd = value;
            }
        }
        public MixTopViewModel()
        {
            KeyCmd = new Helpers.RelayCommand(KeyCmd_Execute);
        }
        public void KeyCmd_Execute(object parameter)
        {
            // 当前页面显示灯光设置 并且选中按键
            if(CurPage != null)
            {
                CurLed_ClearBinding();
                CurPage = null;
            }
            // The parameter must be a MixTopKeyboardButton. Anything else leaves curLed null, and
            // the next line throws.
            curLed = parameter as MixTopKeyboardButton;
            curLedColNum = curLed.ColNum;
            curLedRowNum = curLed.RowNum;
            // Selecting a key only shows the mode selector; the mode commands in PageCmd_Execute
            // do the rest.
            SelectedCmd_Execute();
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Unbinds the selected key first so its shown values are fixed, then hides the
            // selector and closes the sub-page.
            CurLed_ClearBinding();
            SelectorReturnCmd_Execute();
            CurPage = null;
            // mre is reset here and set again by OPEN, and oldTaskID is brought level with
            // newTaskID.
            if (tPage != null)
            {
                mre.Reset();
                oldTaskID = newTaskID;
            }
            // Copies every key back into mixTop.led with the indices swapped. Only normal and
            // breath modes store their colour; in other modes the stored colours stay as they
            // were.
            for (byte i = 0; i < 15; i++)
            {
                for (byte j = 0; j < 5; j++)
                {
                    if (mtkb[j, i] != null)
                    {
                        // Convert.ToByte turns the on state into 1 or 0.
                        NavigationViewModel.Instance.mixTop.led[i, j].actived = Convert.ToByte(mtkb[j, i].IsActived);
                        NavigationViewModel.Instance.mixTop.led[i, j].mode = mtkb[j, i].Mode;
                        switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[i, j].mode)
                        {
                            case MT_MODE_CMD.NORMALLY:
                                NavigationViewModel.Instance.mixTop.led[i, j].normally.r = mtkb[j, i].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[i, j].normally.g = mtkb[j, i].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[i, j].normally.b = mtkb[j, i].LedColor.Color.B;
                                break;
                            case MT_MODE_CMD.BREATH:
                                NavigationViewModel.Instance.mixTop.led[i, j].breath.r = mtkb[j, i].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[i, j].breath.g = mtkb[j, i].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[i, j].breath.b = mtkb[j, i].LedColor.Color.B;
                                break;                            
                            default:
                                break;
                        }
                    }
                }
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // The parameter must be the Grid holding the keys, and every child must be a
            // MixTopKeyboardButton or the foreach cast throws. Each RowNum must be below 5 and
            // each ColNum below 15.
            mtkb = new MixTopKeyboardButton[5, 15];
            foreach (MixTopKeyboardButton kb in (parameter as Grid).Children)
            {
                // If two buttons share a position, the first stays in the grid, but both are still
                // loaded from mixTop.led below.
                if(mtkb[kb.RowNum, kb.ColNum] ==null)
                {
                    mtkb[kb.RowNum, kb.ColNum] = kb;
                }
                // Any nonzero stored byte reads as on.
                kb.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mixTop.led[kb.ColNum, kb.RowNum].actived);
                kb.Mode = NavigationViewModel.Instance.mixTop.led[kb.ColNum, kb.RowNum].mode;
                // NORMALLY and BREATH each have their own stored colour in led. Other modes leave
                // LedColor as it was.
                switch ((MT_MODE_CMD)kb.Mode)
                {
                    case MT_MODE_CMD.NORMALLY:
                        kb.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixTop.led[kb.ColNum, kb.RowNum].normally.r, NavigationViewModel.Instance.mixTop.led[kb.ColNum, kb.RowNum].normally.g, NavigationViewModel.Instance.mixTop.led[kb.ColNum, kb.RowNum].normally.b));
                        break;
                    case MT_MODE_CMD.BREATH:
                        kb.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixTop.led[kb.ColNum, kb.RowNum].breath.r, NavigationViewModel.Instance.mixTop.led[kb.ColNum, kb.RowNum].breath.g, NavigationViewModel.Instance.mixTop.led[kb.ColNum, kb.RowNum].breath.b));
                        break;
                    default:
                        break;
                }
            }
            // Starts in the single-key region before opening the page.
            MixTopRegion = 1;
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter is a string naming a MixTopPageCmd member, matched ignoring case; an
            // unknown name throws.
            switch ((MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), (string)parameter, true))
            {
                case MixTopPageCmd.SELECTED_RETURN_OVER:
                    break;
                case MixTopPageCmd.OPEN:
                    // The page thread is created once, with 30 passed to PageThreadInit. Later
                    // opens only set mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    IsEnabled = true;
                    break;
                case MixTopPageCmd.NORMALLY:
                    // Needs a selected key. Sets mode 1 and loads that key's stored normal colour,
                    // which CurLed_SetBinding then copies into the CurLed properties and spreads
                    // over the region. For example, with region 2 and the key at row 1, column 3,
                    // that colour reaches every key in row 1.
                    curLed.Mode = 1;
                    curLed.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].normally.r, NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].normally.g, NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].normally.b));
                    curLed.IsActived = true;
                    CurLed_SetBinding();
                    // Opens the colour settings sub-page and hides the selector. BREATH opens the
                    // same page.
                    CurPage = new Uri("MixTop/MT_NormallySetting.xaml", UriKind.Relative);
                    SelectorReturnCmd_Execute();
                    break;
                case MixTopPageCmd.BREATH:
                    // Same as NORMALLY, but with mode 2 and the stored breath colour.
                    curLed.Mode = 2;
                    curLed.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].breath.r, NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].breath.g, NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].breath.b));
                    curLed.IsActived = true;
                    CurLed_SetBinding();
                    CurPage = new Uri("MixTop/MT_NormallySetting.xaml", UriKind.Relative);
                    SelectorReturnCmd_Execute();
                    break;
                case MixTopPageCmd.GRADIENT:
                    // Gradient has no colour, so there is no binding and no sub-page. Mode and on
                    // state go through the setters, which spread them over the region and bump
                    // newTaskID. SELECTED_RETURN_OVER then does nothing.
                    curLed.Mode = 3;
                    curLed.IsActived = true;
                    CurLedMode = curLed.Mode;
                    CurLedActiced = curLed.IsActived;
                    PageCmd_Execute(nameof(MixTopPageCmd.SELECTED_RETURN_OVER));
                    break;
                case MixTopPageCmd.RESET:
                    // The setter switches the region's keys off at once. PageThread_Proc sees the
                    // reset the next time it reads the read-once CurLedReset.
                    CurLedReset = true;
                    PageCmd.Execute(nameof(MixTopPageCmd.SELECTED_RETURN_OVER));
                    break;
                case MixTopPageCmd.SELECTOR_RETURN:
                    // Hides the selector and deselects the key without clearing its bindings.
                    SelectorReturnCmd_Execute();
                    if (curLed != null)
                    {
                        curLed.IsChecked = false;
                        curLed = null;
                    }
                    break;
                case MixTopPageCmd.SUB_CLOSE_OVER:
                    // Closes the sub-page only; the key stays selected and bound.
                    CurPage = null;
                    break;
                default:
                    break;
            }
        }
        private void SelectedCmd_Execute()
        {
            // Assigns only on a real change, so PropertyChanged fires only then.
            if(SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        private void SelectorReturnCmd_Execute()
        {
            if(SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        public override void PageThread_Proc()
        {
            // Does nothing while conn_index is -1. Otherwise it stores the key's on state and mode
            // into mixTop.led, then builds one packet in the current send slot. Bytes 0 and 1 are
            // 0x08, 2 is the column, 3 the row, 4 the region, 5 on/off or 0xFF for reset, 6 the
            // mode and 7 to 9 the RGB colour.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].actived = Convert.ToByte(CurLedActiced);
                NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].mode = CurLedMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = curLedColNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = curLedRowNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = MixTopRegion;
                // Reading CurLedReset consumes the flag, so a reset is sent once. A reset stores
                // off, mode 1 and FF00FF for both colours, and writes only bytes 0 to 5 of the
                // slot.
                if (CurLedReset)
                {
                    NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].actived = 0;
                    NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].mode = 1;
                    NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].normally.r = 0xFF;
                    NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].normally.g = 0x00;
                    NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].normally.b = 0xFF;
                    NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].breath.r = 0xFF;
                    NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].breath.g = 0x00;
                    NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].breath.b = 0xFF;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0xFF;
                }
                else
                {
                    if (CurLedActiced)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0x01;
                    }
                    else
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0x00;
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = CurLedMode;
                    // The brush belongs to the UI thread, so it is read through the dispatcher.
                    // Invoke waits for completion, so the colour bytes are in place before
                    // writeAddr advances.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (CurLedColor != null)
                        {
                            // The colour is saved under the mode stored for the key just above, so
                            // gradient mode keeps both stored colours unchanged.
                            switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].mode)
                            {
                                case MT_MODE_CMD.NORMALLY:
                                    NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].normally.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].normally.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].normally.b = CurLedColor.Color.B;
                                    break;
                                case MT_MODE_CMD.BREATH:
                                    NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].breath.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].breath.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].breath.b = CurLedColor.Color.B;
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
                // Advances to the next slot, wrapping after 512: slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
