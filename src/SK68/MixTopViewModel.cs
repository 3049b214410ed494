/*
 * Edits per-key LED settings on a 5-row by 15-column keyboard grid, keeps them in
 * NavigationViewModel.Instance.mixTop.led, and queues device records in the connected device's
 * send buffer. LoadedCmd_Execute builds mtkb from a Grid's buttons and colours them from the
 * stored data. KeyCmd_Execute selects a key and shows the selector, and PageCmd_Execute applies
 * the chosen mode and binds the key one-way to the CurLed* properties. Those setters fan out over
 * MixTopRegion and bump newTaskID. PageThread_Proc writes one record per call, and
 * UnloadedCmd_Execute copies every button back into mixTop.led.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

namespace RenraDex.Keyboard.SK68
{
    public class MixTopViewModel : ViewModelBase
    {
        private static MixTopViewModel _instance;
        public static MixTopViewModel Instance
        {
            get
            {
                // The shared instance is created lazily on first read. MT_NormallyViewModel
                // reaches this same object through Instance to end editing.
                _instance = _instance ?? new MixTopViewModel();
                return _instance;
            }

            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// curLed is the key being edited, and it is null when no key is selected. KeyCmd_Execute
        /// sets it; CurLed_ClearBinding and SELECTOR_RETURN clear it.
        /// </summary>
        public MixTopKeyboardButton curLed;
        /// <summary>
        /// mtkb is indexed [row, col] while mixTop.led is indexed [col, row]. Every copy between
        /// the two swaps the indexes.
        /// </summary>
        public MixTopKeyboardButton[,] mtkb;
        /// <summary>
        /// CurCol and CurRow keep the last selected key's position even after curLed is cleared.
        /// PageThread_Proc and the region fan-out use them.
        /// </summary>
        private byte CurCol;
        private byte CurRow;

        public MixTopViewModel()
        {
            // The clicked button arrives as the command parameter.
            KeyCmd = new RelayCommand(new Action<object>(KeyCmd_Execute));
        }

        private Thickness _FnMargin = new Thickness(481, 182, 0, 0);
        private Thickness _AltMargin = new Thickness(528, 182, 0, 0);
        public Thickness FnMargin
        {
            get
            {
                // The choice depends on the last character of RomVer, which therefore needs at
                // least one character. With "1", FnMargin returns _FnMargin and AltMargin returns
                // _AltMargin; any other character swaps them.
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "1")
                {
                    return _FnMargin;
                }
                else
                {
                    return _AltMargin;
                }
            }
        }
        //Alt方向上是和FN方向上对称的
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "1")
                {
                    return _AltMargin;
                }
                else
                {
                    return _FnMargin;
                }
            }
        }

        //呼吸速率
        public byte MT_BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.mtBreathSpeed;
            }
            set
            {
                // Only a real change counts. This bumps NavigationViewModel.Instance.newTaskID,
                // not the newTaskID that this view model's key setters bump.
                if (NavigationViewModel.Instance.devCfg.mtBreathSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.mtBreathSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        //渐变速率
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

        //下拉选框可见性
        private Visibility _selectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get
            {
                return _selectorVisible;
            }
            set
            {
                _selectorVisible = value;
                RaisePropertyChanged("SelectorVisible");
            }
        }

        //按键是否启用
        private bool _curLedActiced = false;
        public bool CurLedActiced
        {
            get
            {
                return _curLedActiced;
            }

            set
            {
                _curLedActiced = value;

                // Region 1 updates only the selected key. Region 2 updates every column 0–14 of
                // CurRow (the loop variable r walks columns), and region 5 updates all 75 cells.
                // Empty cells are skipped. Any other region value changes no button, but the field
                // still stores the value. Example: region 2 with CurRow 3 touches mtkb[3,0]
                // through mtkb[3,14].
                switch (MixTopRegion)
                {
                    case 1:
                        // The selected position always comes from a real button, so region 1 needs
                        // no null check.
                        mtkb[CurRow, CurCol].IsActived = value;
                        break;
                    case 2:
                        for (int r = 0; r < 15; r++)
                        {
                            if (mtkb[CurRow, r] != null)
                            {
                                mtkb[CurRow, r].IsActived = value;
                            }
                        }
                        break;
                    case 5:
                        for (int c = 0; c < 15; c++)
                        {
                            for (int r = 0; r < 5; r++)
                            {
                                if (mtkb[r, c] != null)
                                {
                                    mtkb[r, c].IsActived = value;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }

                RaisePropertyChanged("CurLedActiced");
                newTaskID++;
            }
        }

        //按键模式
        private byte _curLedMode = 1;
        public byte CurLedMode
        {
            get
            {
                return _curLedMode;
            }
            set
            {
                // The value is assigned without an equality check and raises no change
                // notification. Buttons receive the mode only through the switch below.
                _curLedMode = value;

                switch (MixTopRegion)
                {
                    case 1:
                        mtkb[CurRow, CurCol].Mode = value;
                        break;
                    case 2:
                        for (int r = 0; r < 15; r++)
                        {
                            if (mtkb[CurRow, r] != null)
                            {
                                mtkb[CurRow, r].Mode = value;
                            }
                        }
                        break;
                    case 5:
                        for (int c = 0; c < 15; c++)
                        {
                            for (int r = 0; r < 5; r++)
                            {
                                if (mtkb[r, c] != null)
                                {
                                    mtkb[r, c].Mode = value;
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

        //按键选择颜色
        private SolidColorBrush _curLedColor;
        public SolidColorBrush CurLedColor
        {
            get
            {
                return _curLedColor;
            }

            set
            {
                // Brushes are compared by reference. A new brush with the same colour still counts
                // as a change and fans out.
                if (_curLedColor != value)
                {
                    _curLedColor = value;

                    switch (MixTopRegion)
                    {
                        case 1:
                            mtkb[CurRow, CurCol].LedColor = value;
                            break;
                        case 2:
                            for (int r = 0; r < 15; r++)
                            {
                                if (mtkb[CurRow, r] != null)
                                {
                                    mtkb[CurRow, r].LedColor = value;
                                }
                            }
                            break;
                        case 5:
                            for (int c = 0; c < 15; c++)
                            {
                                for (int r = 0; r < 5; r++)
                                {
                                    if (mtkb[r, c] != null)
                                    {
                                        mtkb[r, c].LedColor = value;
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }

                    RaisePropertyChanged("CurLedColor");
                    newTaskID++;
                }
            }
        }

        //取消选择
        private bool _bCurLedReset = false;
        public bool CurLedReset
        {
            get
            {
                // Reading consumes the flag. The first read after it is set to true returns true
                // and clears it, and later reads return false. PageThread_Proc relies on this to
                // send a reset record once; any other read would use up the flag.
                if (_bCurLedReset)
                {
                    _bCurLedReset = false;
                    return true;
                }
                return false;
            }

            set
            {
                _bCurLedReset = value;
                // The fields are written directly, so no change notification fires and no mode or
                // colour reaches the buttons. Only IsActived is cleared over the region. The
                // magenta default matches the 255,0,255 that PageThread_Proc stores on reset.
                _curLedActiced = false;
                _curLedMode = 1;
                _curLedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                switch (MixTopRegion)
                {
                    case 1:
                        mtkb[CurRow, CurCol].IsActived = false;
                        break;
                    case 2:
                        for (int r = 0; r < 15; r++)
                        {
                            if (mtkb[CurRow, r] != null)
                            {
                                mtkb[CurRow, r].IsActived = false;
                            }
                        }
                        break;
                    case 5:
                        for (int c = 0; c < 15; c++)
                        {
                            for (int r = 0; r < 5; r++)
                            {
                                if (mtkb[r, c] != null)
                                {
                                    mtkb[r, c].IsActived = false;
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

        //操作区域
        private byte _mixTopRegion = 1;
        public byte MixTopRegion
        {
            get
            {
                return _mixTopRegion;
            }
            set
            {
                // Zero and repeated values are ignored. The region therefore never becomes 0, and
                // a notification fires only on a real change.
                if (value != 0 && _mixTopRegion != value)
                {
                    _mixTopRegion = value;
                    RaisePropertyChanged("MixTopRegion");
                }
            }
        }

        //将当前按键的属性绑定到编辑状态
        private void UpdateCurLedStatus()
        {
            // The order matters. Each key value is first copied into its CurLed* property, and the
            // key is then bound to that property one-way, so later edits show on the key. Because
            // these setters fan out, in region 2 a red key turns its whole row red here.
            CurLedColor = curLed.LedColor;
            curLed.SetBinding(MixTopKeyboardButton.LedColorProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("CurLedColor"),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });

            // CurLedMode raises no notification, so this binding takes the value only when it is
            // bound. Later mode edits reach the key through the setter's switch.
            CurLedMode = curLed.Mode;
            curLed.SetBinding(MixTopKeyboardButton.ModeProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("CurLedMode"),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });

            CurLedActiced = curLed.IsActived;
            curLed.SetBinding(MixTopKeyboardButton.IsActivedProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("CurLedActiced"),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }

        //清除按键属性设置的绑定
        public void CurLed_ClearBinding()
        {
            // With no key selected this does nothing, so repeated calls have no effect.
            if (curLed != null)
            {
                // ClearBinding removes the binding together with the value it supplied. Each value
                // is therefore written back right after its clear, which keeps the last edit as
                // the key's own value.
                System.Windows.Data.BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.LedColorProperty);
                curLed.LedColor = CurLedColor;
                System.Windows.Data.BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.ModeProperty);
                curLed.Mode = CurLedMode;
                System.Windows.Data.BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.IsActivedProperty);
                curLed.IsActived = CurLedActiced;
                curLed.IsChecked = false;
                curLed = null;
            }
        }

        //按键点击后显示下拉选择框
        private RelayCommand _keyCmd;
        public RelayCommand KeyCmd
        {
            get
            {
                return _keyCmd;
            }
            set
            {
                _keyCmd = value;
            }
        }
        public void KeyCmd_Execute(object parameter)
        {
            // A non-null CurPage means a sub page is open and the previous key is still bound.
            // Unbinding it first stops the previous key from following edits made to the new one.
            if (CurPage != null)
            {
                CurLed_ClearBinding();
                CurPage = null;
            }
            // The parameter must be a MixTopKeyboardButton. Otherwise curLed becomes null and the
            // next line throws NullReferenceException.
            curLed = parameter as MixTopKeyboardButton;
            CurCol = curLed.ColNum;
            CurRow = curLed.RowNum;
            ShowSelector();
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            CurLed_ClearBinding();
            HideSelector();
            CurPage = null;
            // The pause through mre.Reset happens only if the page thread was ever started.
            // oldTaskID is then brought level with newTaskID.
            if (tPage != null)
            {
                mre.Reset();
                oldTaskID = newTaskID;
            }

            // Every button is written back to the transposed slot led[c, r]. Convert.ToByte turns
            // true into 1 and false into 0. The colour goes only into the slot for the button's
            // mode, the other slot keeps its value, and other modes store no colour.
            for (int c = 0; c < 15; c++)
            {
                for(int r = 0; r < 5; r++)
                {
                    if (mtkb[r, c] != null)
                    {
                        NavigationViewModel.Instance.mixTop.led[c, r].actived = Convert.ToByte(mtkb[r, c].IsActived);
                        NavigationViewModel.Instance.mixTop.led[c, r].mode = mtkb[r, c].Mode;
                        switch ((MT_MODE_CMD)(NavigationViewModel.Instance.mixTop.led[c, r].mode))
                        {
                            case MT_MODE_CMD.NORMALLY:
                                NavigationViewModel.Instance.mixTop.led[c, r].normally.r = mtkb[r, c].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[c, r].normally.g = mtkb[r, c].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[c, r].normally.b = mtkb[r, c].LedColor.Color.B;
                                break;
                            case MT_MODE_CMD.BREATH:
                                NavigationViewModel.Instance.mixTop.led[c, r].breath.r = mtkb[r, c].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[c, r].breath.g = mtkb[r, c].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[c, r].breath.b = mtkb[r, c].LedColor.Color.B;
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
            // A fresh array on each load drops the buttons from any earlier load.
            mtkb = new MixTopKeyboardButton[5, 15];
            // The foreach casts each Grid child, so every child must be a MixTopKeyboardButton,
            // with RowNum below 5 and ColNum below 15.
            foreach (MixTopKeyboardButton b in (parameter as Grid).Children)
            {
                // The first button at a cell wins. A duplicate is still loaded from the data, but
                // no region fan-out or save on unload reaches it.
                if (mtkb[b.RowNum, b.ColNum] == null)
                {
                    mtkb[b.RowNum, b.ColNum] = b;
                }
                b.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mixTop.led[b.ColNum, b.RowNum].actived);
                b.Mode = NavigationViewModel.Instance.mixTop.led[b.ColNum, b.RowNum].mode;
                // Buttons in any other mode keep their current LedColor, because led holds colours
                // only for these two modes.
                switch ((MT_MODE_CMD)(b.Mode))
                {
                    case MT_MODE_CMD.NORMALLY:
                        b.LedColor = new SolidColorBrush(Color.FromRgb(
                            NavigationViewModel.Instance.mixTop.led[b.ColNum, b.RowNum].normally.r,
                            NavigationViewModel.Instance.mixTop.led[b.ColNum, b.RowNum].normally.g,
                            NavigationViewModel.Instance.mixTop.led[b.ColNum, b.RowNum].normally.b));
                        break;
                    case MT_MODE_CMD.BREATH:
                        b.LedColor = new SolidColorBrush(Color.FromRgb(
                            NavigationViewModel.Instance.mixTop.led[b.ColNum, b.RowNum].breath.r,
                            NavigationViewModel.Instance.mixTop.led[b.ColNum, b.RowNum].breath.g,
                            NavigationViewModel.Instance.mixTop.led[b.ColNum, b.RowNum].breath.b));
                        break;
                    default:
                        break;
                }
            }
            // The setter ignores this if the region is already 1.
            MixTopRegion = 1;
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            MixTopPageCmd cmd = (MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MixTopPageCmd.OPEN:
                    // The page thread is created once per instance. Later OPENs only resume it
                    // through mre.Set.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    IsEnabled = true;
                    break;
                case MixTopPageCmd.NORMALLY:
                    // NORMALLY needs curLed set by KeyCmd_Execute. It loads this mode's stored
                    // colour from led[CurCol, CurRow], so switching modes brings back each mode's
                    // saved colour. It then binds the key and opens MT_Normally.xaml.
                    curLed.Mode = 1;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(
                            NavigationViewModel.Instance.mixTop.led[CurCol, CurRow].normally.r,
                            NavigationViewModel.Instance.mixTop.led[CurCol, CurRow].normally.g,
                            NavigationViewModel.Instance.mixTop.led[CurCol, CurRow].normally.b));
                    curLed.IsActived = true;
                    UpdateCurLedStatus();
                    CurPage = new Uri("Keyboard/SK68/MT_Normally.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                case MixTopPageCmd.BREATH:
                    // BREATH follows the same steps as NORMALLY, using the breath colour slot and
                    // the same sub page.
                    curLed.Mode = 2;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(
                            NavigationViewModel.Instance.mixTop.led[CurCol, CurRow].breath.r,
                            NavigationViewModel.Instance.mixTop.led[CurCol, CurRow].breath.g,
                            NavigationViewModel.Instance.mixTop.led[CurCol, CurRow].breath.b));
                    curLed.IsActived = true;
                    UpdateCurLedStatus();
                    CurPage = new Uri("Keyboard/SK68/MT_Normally.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                case MixTopPageCmd.GRADIENT:
                    // GRADIENT loads no colour and binds nothing. It sets CurLedMode and
                    // CurLedActiced so the values fan out over the region, then closes the sub
                    // page at once.
                    curLed.Mode = 3;
                    curLed.IsActived = true;
                    CurLedMode = curLed.Mode;
                    CurLedActiced = curLed.IsActived;
                    PageCmd_Execute("SUB_CLOSE_OVER");
                    break;
                case MixTopPageCmd.RESET:
                    // The setter clears the region's active state and raises the flag that
                    // PageThread_Proc reads.
                    CurLedReset = true;
                    PageCmd.Execute("SUB_CLOSE_OVER");
                    break;
                case MixTopPageCmd.SELECTOR_RETURN:
                    // This leaves the selector without a choice. The key is unchecked and
                    // forgotten, while CurRow and CurCol keep their values.
                    HideSelector();
                    if (curLed != null)
                    {
                        curLed.IsChecked = false;
                        curLed = null;
                    }
                    break;
                case MixTopPageCmd.SUB_CLOSE_OVER:
                    // Only the page is dropped. Any bindings stay on curLed until
                    // CurLed_ClearBinding runs.
                    CurPage = null;
                    break;
                default:
                    break;
            }
        }

        //显示按键颜色选择页面
        private void ShowSelector()
        {
            // The property is set only on a real change, so the setter does not raise a
            // notification that changes nothing.
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        //隐藏按键颜色选择页面
        private void HideSelector()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing happens while conn_index is -1. Otherwise the method fills the row at
            // writeAddr in the send buffer of fastConnList[conn_index].
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Only the selected key's cell of led is updated here, even when the region covers
                // a row or the whole grid.
                NavigationViewModel.Instance.mixTop.led[CurCol, CurRow].actived = Convert.ToByte(CurLedActiced);
                NavigationViewModel.Instance.mixTop.led[CurCol, CurRow].mode = CurLedMode;
                // Record layout: bytes 0 and 1 are both 8, byte 2 is the column, byte 3 the row,
                // byte 4 the region, byte 5 the state, byte 6 the mode, and bytes 7–9 the RGB
                // colour.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = CurCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] =CurRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = MixTopRegion;
                // This read clears CurLedReset. On a reset both colour slots return to 255,0,255
                // and byte 5 is 255; bytes 6–9 are not written for this record.
                if (CurLedReset)
                {
                    NavigationViewModel.Instance.mixTop.led[CurCol, CurRow].actived = 0;
                    NavigationViewModel.Instance.mixTop.led[CurCol, CurRow].mode = 1;
                    NavigationViewModel.Instance.mixTop.led[CurCol, CurRow].normally.r = 255;
                    NavigationViewModel.Instance.mixTop.led[CurCol, CurRow].normally.g = 0;
                    NavigationViewModel.Instance.mixTop.led[CurCol, CurRow].normally.b = 255;
                    NavigationViewModel.Instance.mixTop.led[CurCol, CurRow].breath.r = 255;
                    NavigationViewModel.Instance.mixTop.led[CurCol, CurRow].breath.g = 0;
                    NavigationViewModel.Instance.mixTop.led[CurCol, CurRow].breath.b = 255;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 255;
                }
                else
                {
                    // Byte 5 is 1 for an active key and 0 for an inactive one.
                    if (CurLedActiced)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 1;
                    }
                    else
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0;
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = CurLedMode;
                    // The brush is read on the UI thread, because an unfrozen SolidColorBrush
                    // belongs to the thread that created it. Invoke waits for the delegate, so
                    // bytes 7–9 are written before writeAddr advances.
                    Application.Current.Dispatcher.Invoke(new Action(delegate
                    {
                        // With no colour chosen, bytes 7–9 and the stored colour stay unchanged.
                        if (CurLedColor != null)
                        {
                            // The mode read here is the one set from CurLedMode at the start of
                            // this method.
                            switch ((MT_MODE_CMD)(NavigationViewModel.Instance.mixTop.led[CurCol, CurRow].mode))
                            {
                                case MT_MODE_CMD.NORMALLY:
                                    NavigationViewModel.Instance.mixTop.led[CurCol, CurRow].normally.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mixTop.led[CurCol, CurRow].normally.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mixTop.led[CurCol, CurRow].normally.b = CurLedColor.Color.B;
                                    break;
                                case MT_MODE_CMD.BREATH:
                                    NavigationViewModel.Instance.mixTop.led[CurCol, CurRow].breath.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mixTop.led[CurCol, CurRow].breath.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mixTop.led[CurCol, CurRow].breath.b = CurLedColor.Color.B;
                                    break;
                            }

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = CurLedColor.Color.R;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = CurLedColor.Color.G;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = CurLedColor.Color.B;
                        }
                    }));

                }
                // writeAddr advances and wraps, so 511 becomes 512 and then 0, and rows 0–511 are
                // reused in turn.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
