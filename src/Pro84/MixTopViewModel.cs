/*
 * Drives the MixTop key-lighting screen. On load it maps each key button of the grid into mtkb and
 * paints it from NavigationViewModel's stored mixTop.led table; on unload it copies every button's
 * state back into that table. Clicking a key makes it the current key and shows a selector, whose
 * page commands set the key's mode, open a colour page with the key bound to CurLedColor,
 * CurLedMode and CurLedActiced, or reset it. The CurLed setters push each change to the key, its
 * row or all keys according to MixTopRegion, and bump newTaskID. PageThread_Proc writes the
 * current key's settings into the connected device's send buffer as one record.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Helpers;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.Pro84
{
    public class MixTopViewModel : ViewModelBase
    {
        private static MixTopViewModel _instance = null;

        /// <summary>
        /// Created on first read and kept until the setter replaces it; MT_NormallyViewModel's
        /// CLOSE acts on the key held by this instance.
        /// </summary>
        public static MixTopViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MixTopViewModel();
                }
                return MixTopViewModel._instance;
            }
            set { MixTopViewModel._instance = value; }
        }

        /// <summary>
        /// Column and row of the last clicked key, taken from its ColNum and RowNum in
        /// KeyCmd_Execute. They outlive curLed, so PageThread_Proc and the region setters still
        /// target that key after SELECTOR_RETURN drops it.
        /// </summary>
        private byte columnIndex;
        private byte rowIndex;

        /// <summary>
        /// Only the key command is created here. mtkb stays null until LoadedCmd_Execute, so the
        /// CurLed setters and UnloadedCmd_Execute need the view to have loaded first.
        /// </summary>
        public MixTopViewModel()
        {
            KeyCmd = new RelayCommand(new Action<object>(KeyCmd_Execute));
        }

        /// <summary>
        /// 画面選択時の座標
        /// </summary>
        public Thickness FnMargin
        {
            // Chooses by the last character of RomVer. When it is "0", this returns nearMargin
            // (481,182) and AltMargin returns farMargin (528,182); for any other last character
            // the two swap.
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "0")
                {
                    return nearMargin;
                }
                return farMargin;
            }
        }
        private Thickness nearMargin = new Thickness(481, 182, 0, 0);
        private Thickness farMargin = new Thickness(528, 182, 0, 0);

        /// <summary>
        /// ALT画面選択時の座標
        /// </summary>
        public Thickness AltMargin
        {
            // Mirror of FnMargin: the same test returns the other margin, so the two markers never
            // share a position.
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "0")
                {
                    return farMargin;
                }
                return nearMargin;
            }
        }

        /// <summary>
        /// Reads and writes NavigationViewModel's devCfg directly. Only a real change bumps
        /// NavigationViewModel's newTaskID, not the view model's own counter that the CurLed
        /// setters bump.
        /// </summary>
        public byte MT_BreathSpeed
        {
            get { return NavigationViewModel.Instance.devCfg.mtBreathSpeed; }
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
        /// Same pattern as MT_BreathSpeed, for the gradient speed field of devCfg.
        /// </summary>
        public byte MT_GradientSpeed
        {
            get { return NavigationViewModel.Instance.devCfg.mtGradientSpeed; }
            set
            {
                if (NavigationViewModel.Instance.devCfg.mtGradientSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.mtGradientSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }

        /// <summary>
        /// 选择器可见性
        /// </summary>
        private System.Windows.Visibility selectorVisible = System.Windows.Visibility.Hidden;
        /// <summary>
        /// Starts Hidden. The setter notifies on every assignment, even an unchanged one;
        /// ShowSelector and HideSelector only switch between Visible and Hidden.
        /// </summary>
        public System.Windows.Visibility SelectorVisible
        {
            get { return selectorVisible; }
            set
            {
                selectorVisible = value;
                OnPropertyChanged("SelectorVisible");
            }
        }

        /// <summary>
        /// The key being edited; set by KeyCmd_Execute and cleared by SELECTOR_RETURN or
        /// CurLed_ClearBinding. NORMALLY, BREATH and GRADIENT dereference it without a null check,
        /// so a key must have been clicked first.
        /// </summary>
        public RenraDex.UserControl.MixTopKeyboardButton curLed;
        /// <summary>
        /// Sized [6,15] in LoadedCmd_Execute and indexed [row, column], whereas mixTop.led is
        /// indexed [column, row], so every copy between them swaps the indices. Slots with no
        /// button stay null.
        /// </summary>
        public RenraDex.UserControl.MixTopKeyboardButton[,] mtkb;  // Row-Column

        /// <summary>
        /// 當前輸出LED是否啟用
        /// </summary>
        private bool curLedActived = false;
        /// <summary>
        /// Applies the value by MixTopRegion. Region 1 sets only the button at
        /// rowIndex/columnIndex. Region 2 sets every non-null button of the row except [3,12],
        /// which is set only when the row is 0. Region 5 sets all non-null buttons, and any other
        /// value only stores the flag. It then notifies and bumps newTaskID. Example: rowIndex 3 in
        /// region 2 sets columns 0–11 and 13–14 of row 3.
        /// </summary>
        public bool CurLedActiced
        {
            get { return curLedActived; }
            set
            {
                curLedActived = value;
                switch (MixTopRegion)
                {
                    case 1:
                        mtkb[rowIndex, columnIndex].IsActived = value;
                        break;
                    case 2:
                        for (uint i = 0; i < 15; i++)
                        {
                            if ((rowIndex == 3) && (i == 12))
                            {
                                // 左ShiftはMixTop判定としては本来のShiftと別扱いのキーとなる
                                continue;
                            }
                            if (mtkb[rowIndex, i] != null)
                            {
                                mtkb[rowIndex, i].IsActived = value;
                            }
                        }
                        if (rowIndex == 0)
                        {
                            // 本来のShiftを現在のキー列と同様になるように制御する
                            mtkb[3, 12].IsActived = value;
                        }
                        break;
                    case 5:
                        // Here r walks the 15 columns and c the 6 rows, so mtkb[c, r] stays within
                        // [6,15].
                        for (uint r = 0; r < 15; r++)
                        {
                            for (uint c = 0; c < 6; c++)
                            {
                                if (mtkb[c, r] != null)
                                {
                                    mtkb[c, r].IsActived = value;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
                OnPropertyChanged("CurLedActiced");
                newTaskID++;
            }
        }

        /// <summary>
        /// 當前LED模式
        /// </summary>
        private byte curLedMode = 0;
        /// <summary>
        /// Same region fan-out as CurLedActiced but without a change notification; the buttons
        /// receive the mode only through the writes in the switch.
        /// </summary>
        public byte CurLedMode
        {
            get { return curLedMode; }
            set
            {
                curLedMode = value;
                switch (MixTopRegion)
                {
                    case 1:
                        mtkb[rowIndex,columnIndex].Mode = value;
                        break;
                    case 2:
                        for (uint i = 0; i < 15; i++)
                        {
                            if (mtkb[rowIndex, i] != null)
                            {
                                if ((rowIndex == 3) && (i == 12))
                                {
                                    // 左ShiftはMixTop判定としては本来のShiftと別扱いのキーとなる
                                    continue;
                                }
                                mtkb[rowIndex, i].Mode = value;
                            }
                        }
                        if ((rowIndex == 0))
                        {
                            // 本来のShiftを現在のキー列と同様になるように制御する
                            mtkb[3, 12].Mode = value;
                        }
                        break;
                    case 5:
                        for (uint r = 0; r < 15; r++)
                        {
                            for (uint c = 0; c < 6; c++)
                            {
                                if (mtkb[c, r] != null)
                                {
                                    mtkb[c, r].Mode = value;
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
        /// 當前LED顏色
        /// </summary>
        private SolidColorBrush curLedColor = null;
        /// <summary>
        /// Acts only when a different brush reference is assigned, then applies it by region like
        /// CurLedActiced. Because the comparison is by reference, a new brush with the same colour
        /// still counts as a change and bumps newTaskID.
        /// </summary>
        public SolidColorBrush CurLedColor
        {
            get { return curLedColor; }
            set
            {
                if (curLedColor != value)
                {
                    curLedColor = value;
                    switch (MixTopRegion)
                    {
                        case 1:
                            mtkb[rowIndex, columnIndex].LedColor = value;
                            break;
                        case 2:
                            for (uint i = 0; i < 15; i++)
                            {
                                if ((rowIndex == 3) && (i == 12))
                                {
                                    // 左ShiftはMixTop判定としては本来のShiftと別扱いのキーとなる
                                    continue;
                                }
                                if (mtkb[rowIndex, i] != null)
                                {
                                    mtkb[rowIndex, i].LedColor = value;
                                }
                            }
                            if (rowIndex == 0)
                            {
                                // 本来のShiftを現在のキー列と同様になるように制御する
                                mtkb[3, 12].LedColor = value;
                            }
                            break;
                        case 5:
                            for (uint r = 0; r < 15; r++)
                            {
                                for (uint c = 0; c < 6; c++)
                                {
                                    if (mtkb[c, r] != null)
                                    {
                                        mtkb[c, r].LedColor = value;
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    OnPropertyChanged("CurLedColor");
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// 当前区域
        /// </summary>
        private byte mixTopRegion = 1;
        /// <summary>
        /// Zero and repeated values are ignored, so the region can't be cleared; LoadedCmd_Execute
        /// sets 1 on each load. The CurLed setters handle 1, 2 and 5 and do no fan-out for other
        /// values.
        /// </summary>
        public byte MixTopRegion
        {
            get { return mixTopRegion; }
            set
            {
                if ((value != 0) && (mixTopRegion != value))
                {
                    mixTopRegion = value;
                    OnPropertyChanged("MixTopRegion");
                }
            }
        }

        /// <summary>
        /// あたらしいカラーを使用するか
        /// </summary>
        bool curLedReset = false;
        /// <summary>
        /// A one-shot flag: a read that finds it true returns true and clears it, so only the first
        /// reader sees the reset. PageThread_Proc consumes it when building a record. Setting it,
        /// whatever the value, deactivates the buttons chosen by MixTopRegion and bumps newTaskID.
        /// It does not change CurLedActiced and raises no notification.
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

                return curLedReset;
            }
            set
            {
                curLedReset = value;
                switch (MixTopRegion)
                {
                    case 1:
                        mtkb[rowIndex, columnIndex].IsActived = false;
                        break;
                    case 2:
                        for (uint i = 0; i < 15; i++)
                        {
                            if ((rowIndex == 3) && (i == 12))
                            {
                                // 左ShiftはMixTop判定としては本来のShiftと別扱いのキーとなる
                                continue;
                            }
                            if (mtkb[rowIndex, i] != null)
                            {
                                mtkb[rowIndex, i].IsActived = false;
                            }
                        }
                        if (rowIndex == 0)
                        {
                            // 本来のShiftを現在のキー列と同様になるように制御する
                            mtkb[3, 12].IsActived = false;
                        }
                        break;
                    case 5:
                        for (uint r = 0; r < 15; r++)
                        {
                            for (uint c = 0; c < 6; c++)
                            {
                                if (mtkb[c, r] != null)
                                {
                                    mtkb[c, r].IsActived = false;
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
        /// Copies each of the key's current values into the view model before binding that
        /// property, so the first binding read returns what the key already shows; the setters also
        /// fan the value out by MixTopRegion. Binding first would replace the key's local value
        /// with the old view model value. The bindings are one-way, so later CurLed* changes flow
        /// to the key but not back.
        /// </summary>
        private void BindCurLed()
        {
            CurLedColor = curLed.LedColor;
            curLed.SetBinding(MixTopKeyboardButton.LedColorProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath("CurLedColor"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            CurLedMode = curLed.Mode;
            curLed.SetBinding(MixTopKeyboardButton.ModeProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath("CurLedMode"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            CurLedActiced = curLed.IsActived;
            curLed.SetBinding(MixTopKeyboardButton.IsActivedProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath("CurLedActiced"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }

        /// <summary>
        /// Removes the key's three bindings, then writes the view model values back as local
        /// values, because clearing a binding drops the value it supplied; without the write-back
        /// the key would lose what the colour page set. Finally unchecks the key and forgets it.
        /// Does nothing when no key is current.
        /// </summary>
        public void CurLed_ClearBinding()
        {
            if (curLed != null)
            {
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
        /// <summary>
        /// 矩阵键的命令定义
        /// </summary>
        private RelayCommand keyCmd;
        /// <summary>
        /// Created in the constructor around KeyCmd_Execute, which takes a MixTopKeyboardButton as
        /// its parameter.
        /// </summary>
        public RelayCommand KeyCmd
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
        /// <summary>
        /// Selecting a key closes any open sub-page, releases the previous key if it is still
        /// bound, records the new key with its column and row, and shows the selector. Testing only
        /// the Mode binding is enough because BindCurLed and CurLed_ClearBinding set and clear all
        /// three together.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage != null)
            {
                CurPage = null;
            }

            // A key still bound to an open colour page is released first, so it keeps its own
            // values instead of following the next key.
            if (curLed != null && BindingOperations.IsDataBound(curLed, MixTopKeyboardButton.ModeProperty))
            {
                CurLed_ClearBinding();
            }

            curLed = parameter as MixTopKeyboardButton;
            columnIndex = curLed.ColNum;
            rowIndex = curLed.RowNum;

            ShowSelector();
        }

        /// <summary>
        /// Teardown order: release the bound key, hide the selector and drop the page. If the page
        /// thread exists, it then resets mre and sets oldTaskID to newTaskID so the two counters
        /// match. Finally every button present in mtkb is written back into mixTop.led.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            CurLed_ClearBinding();
            HideSelector();
            CurPage = null;

            if (tPage != null)
            {
                mre.Reset();
                oldTaskID = newTaskID;
            }

            //  讀取界面配置
            for (uint i = 0; i < 15; i++)
            {
                // i is the column (0–14) and j the row (0–5), so mtkb[j, i] and led[i, j] name the
                // same key.
                for (uint j = 0; j < 6; j++)
                {
                    if (mtkb[j, i] != null)
                    {
                        NavigationViewModel.Instance.mixTop.led[i, j].actived = Convert.ToByte(mtkb[j, i].IsActived);
                        NavigationViewModel.Instance.mixTop.led[i, j].mode = mtkb[j, i].Mode;

                        // Only the colour slot of the key's current mode is overwritten; for
                        // GRADIENT or any other mode both stored colours are kept.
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
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the Grid holding the key buttons and treats every child as a MixTopKeyboardButton.
        /// A fresh [6,15] map is built on each load; when two children share a row and column, the
        /// first keeps the slot, though both are painted. Each child takes its active flag and mode
        /// from mixTop.led[column, row], and a colour from the matching slot only for NORMALLY or
        /// BREATH; other modes keep the button's existing colour.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            mtkb = new MixTopKeyboardButton[6, 15];
            foreach (MixTopKeyboardButton child in (parameter as Grid).Children)
            {
                if (mtkb[child.RowNum, child.ColNum] == null)
                {
                    mtkb[child.RowNum, child.ColNum] = child;
                }

                child.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mixTop.led[child.ColNum, child.RowNum].actived);
                child.Mode = NavigationViewModel.Instance.mixTop.led[child.ColNum, child.RowNum].mode;

                switch ((MT_MODE_CMD)child.Mode)
                {
                    case MT_MODE_CMD.NORMALLY:
                        child.LedColor = new SolidColorBrush(Color.FromRgb(
                                                                        NavigationViewModel.Instance.mixTop.led[child.ColNum, child.RowNum].normally.r,
                                                                        NavigationViewModel.Instance.mixTop.led[child.ColNum, child.RowNum].normally.g,
                                                                        NavigationViewModel.Instance.mixTop.led[child.ColNum, child.RowNum].normally.b
                                                                        ));
                        break;
                    case MT_MODE_CMD.BREATH:
                        child.LedColor = new SolidColorBrush(Color.FromRgb(
                                                                        NavigationViewModel.Instance.mixTop.led[child.ColNum, child.RowNum].breath.r,
                                                                        NavigationViewModel.Instance.mixTop.led[child.ColNum, child.RowNum].breath.g,
                                                                        NavigationViewModel.Instance.mixTop.led[child.ColNum, child.RowNum].breath.b
                                                                        ));
                        break;
                }
            }
        
            // The region returns to single-key on every load, before OPEN runs.
            MixTopRegion = 1;
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The parameter is a MixTopPageCmd name matched ignoring case; Enum.Parse throws for other
        /// strings.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((MixTopPageCmd)(Enum.Parse(typeof(MixTopPageCmd), (String)parameter, true)))
            {
                case MixTopPageCmd.OPEN:
                    // The page thread is created only on the first OPEN; later OPENs only call
                    // mre.Set and re-enable the page.
                    if(tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    IsEnabled = true;
                    break;

                case MixTopPageCmd.NORMALLY:
                    // NORMALLY and BREATH differ only in the mode and the stored colour slot they
                    // load, and both open the same MT_NormallyView page. The colour comes from
                    // mixTop.led[columnIndex, rowIndex], so the key shows its last stored colour
                    // for that mode, not its on-screen colour. The values are set on the key
                    // before BindCurLed copies them into the view model.
                    curLed.Mode = (byte)MT_MODE_CMD.NORMALLY;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(
                                                                        NavigationViewModel.Instance.mixTop.led[columnIndex, rowIndex].normally.r,
                                                                        NavigationViewModel.Instance.mixTop.led[columnIndex, rowIndex].normally.g,
                                                                        NavigationViewModel.Instance.mixTop.led[columnIndex, rowIndex].normally.b
                                                                        ));
                    curLed.IsActived = true;

                    BindCurLed();
                    CurPage = new Uri("UserControl/KeyboardLedCtrlItem/MT_NormallyView.xaml", UriKind.Relative);
                    HideSelector();
                    break;

                case MixTopPageCmd.BREATH:
                    curLed.Mode = (byte)MT_MODE_CMD.BREATH;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(
                                                                        NavigationViewModel.Instance.mixTop.led[columnIndex, rowIndex].breath.r,
                                                                        NavigationViewModel.Instance.mixTop.led[columnIndex, rowIndex].breath.g,
                                                                        NavigationViewModel.Instance.mixTop.led[columnIndex, rowIndex].breath.b
                                                                        ));
                    curLed.IsActived = true;

                    BindCurLed();
                    CurPage = new Uri("UserControl/KeyboardLedCtrlItem/MT_NormallyView.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                // GRADIENT needs no colour, so no page opens and nothing is bound. The mode and
                // active flag go through the CurLed setters so they reach every key of the region
                // and bump newTaskID; then the selector closes directly.
                case MixTopPageCmd.GRADIENT:
                    curLed.Mode = (byte)MT_MODE_CMD.GRADIENT;
                    curLed.IsActived = true;
                    CurLedMode = curLed.Mode;
                    CurLedActiced = curLed.IsActived;
                    PageCmd_Execute("SELECTOR_RETURN");
                    break;
                case MixTopPageCmd.RESET:
                    // The setter deactivates the region and bumps newTaskID; the flag stays set
                    // until PageThread_Proc reads it.
                    CurLedReset = true;
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixTopPageCmd.SELECTOR_RETURN:
                    // Leaves any bindings in place and only unchecks and forgets the key;
                    // columnIndex and rowIndex still point at it.
                    HideSelector();
                    if(curLed != null)
                    {
                        curLed.IsChecked = false;
                        curLed = null;
                    }
                    break;
                case MixTopPageCmd.SUB_CLOSE_OVER:
                    // SUB_CLOSE_OVER only drops the page; SUB_CLOSE and CLOSE are accepted and
                    // change nothing.
                    CurPage = null;
                    break;
                case MixTopPageCmd.SUB_CLOSE:
                case MixTopPageCmd.CLOSE:
                    break;
            }
        }

        /// <summary>
        /// 显示选择器
        /// </summary>
        private void ShowSelector()
        {
            // With these guards, SelectorVisible is set, and so notifies, only when visibility
            // actually changes.
            if (SelectorVisible!= System.Windows.Visibility.Visible)
            {
                SelectorVisible = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// 隐藏选择器
        /// </summary>
        private void HideSelector()
        {
            if (SelectorVisible == System.Windows.Visibility.Visible)
            {
                SelectorVisible = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Runs only when conn_index is not -1, and builds one record for the current key in row
        /// writeAddr of the connected device's send buffer. Bytes 0 and 1 are 8, followed by
        /// column, row and MixTopRegion. Byte 5 is 255 for a reset, otherwise 1 or 0 for active.
        /// Bytes 6 to 9 carry the mode and RGB only when not resetting. The stored led entry is
        /// updated alongside.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // 更新HID配置
                NavigationViewModel.Instance.mixTop.led[columnIndex, rowIndex].actived = Convert.ToByte(CurLedActiced);
                NavigationViewModel.Instance.mixTop.led[columnIndex, rowIndex].mode = CurLedMode;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = columnIndex;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = rowIndex;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = MixTopRegion;

                // Reading CurLedReset clears it, so this branch runs for only one record per reset
                // request. It restores the stored entry to inactive NORMALLY with the same RGB in
                // both colour slots, and writes only byte 5 beyond the header.
                if (CurLedReset)
                {
                    //初始化值
                    NavigationViewModel.Instance.mixTop.led[columnIndex, rowIndex].actived = 0;
                    NavigationViewModel.Instance.mixTop.led[columnIndex, rowIndex].mode = (byte)MT_MODE_CMD.NORMALLY;

                    NavigationViewModel.Instance.mixTop.led[columnIndex, rowIndex].normally.r = 255;
                    NavigationViewModel.Instance.mixTop.led[columnIndex, rowIndex].normally.g = 0;
                    NavigationViewModel.Instance.mixTop.led[columnIndex, rowIndex].normally.b = 255;

                    NavigationViewModel.Instance.mixTop.led[columnIndex, rowIndex].breath.r = 255;
                    NavigationViewModel.Instance.mixTop.led[columnIndex, rowIndex].breath.g = 0;
                    NavigationViewModel.Instance.mixTop.led[columnIndex, rowIndex].breath.b = 255;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 255;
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

                    // The brush belongs to the UI thread, so its colour is read through the
                    // dispatcher, and the call blocks until that work is done. When no brush is
                    // set yet, colour bytes 7–9 and the stored colours are left unchanged.
                    Application.Current.Dispatcher.Invoke(delegate {
                        if (CurLedColor != null)
                        {
                            // The slot follows the mode just stored from CurLedMode. GRADIENT
                            // stores no colour but still sends RGB in bytes 7–9.
                            switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[columnIndex, rowIndex].mode)
                            {
                                case MT_MODE_CMD.NORMALLY:
                                    NavigationViewModel.Instance.mixTop.led[columnIndex, rowIndex].normally.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mixTop.led[columnIndex, rowIndex].normally.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mixTop.led[columnIndex, rowIndex].normally.b = CurLedColor.Color.B;
                                    break;
                                case MT_MODE_CMD.BREATH:
                                    NavigationViewModel.Instance.mixTop.led[columnIndex, rowIndex].breath.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mixTop.led[columnIndex, rowIndex].breath.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mixTop.led[columnIndex, rowIndex].breath.b = CurLedColor.Color.B;
                                    break;
                            }

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = CurLedColor.Color.R;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = CurLedColor.Color.G;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = CurLedColor.Color.B;
                        }
                    });
                }

                // 更新內存地址
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                // Advance, then wrap, so the row index cycles from 0 to 511: after writing at 511
                // it becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
