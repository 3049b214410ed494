/*
 * Keeps three things in step: the on-screen grid of mix-top key buttons, the stored per-key LED
 * settings in NavigationViewModel.Instance.mixTop.led, and the device send buffer.
 * LoadedCmd_Execute fills mtkb from the page grid and the store. KeyCmd_Execute picks a key and
 * shows the selector. PageCmd_Execute then applies a chosen mode to that key and binds the key to
 * the CurLed* properties. Each CurLed* setter spreads its value across the key, its row or the
 * whole grid according to MixTopRegion and bumps newTaskID, and PageThread_Proc writes one record
 * for the selected key into the ring buffer. UnloadedCmd_Execute pauses that work and copies every
 * button back into the store.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;

namespace RenraDex.Keyboard.Pro21
{
    public class MixTopViewModel : ViewModelBase
    {
        /// <summary>
        /// Public wrapper so code outside the class can raise change notifications for this view
        /// model's bindings.
        /// </summary>
        public void RaisePropertyChange(string name) => OnPropertyChanged(name);
        static MixTopViewModel mixTopVM = null;
        public static MixTopViewModel Instance
        {
            get {
                if (mixTopVM == null)
                {
                    mixTopVM = new MixTopViewModel();
                }
                return mixTopVM;
            }
            set { mixTopVM = value; }
        }

        /// <summary>
        /// The key the user last clicked. It is null when no key is selected, and while a mode page
        /// is open its colour, mode and active properties are bound to the CurLed* properties.
        /// </summary>
        public UserControl.MixTopKeyboardButton curLed;
        /// <summary>
        /// Column and row of the selected key. They start at 255 and keep their last values after
        /// the key is deselected; PageThread_Proc sends them in bytes 2 and 3 of each record.
        /// </summary>
        byte _curLedCol = 255;
        byte _curLedRow = 255;

        byte _curLedMode;
        SolidColorBrush _curLedColor;
        bool _curLedActived;
        bool _curLedReset = false;

        /// <summary>
        /// The two positions that FnMargin and AltMargin swap between.
        /// </summary>
        Thickness fnMargin = new Thickness(481, 182, 0, 0);
        Thickness altMargin = new Thickness(528, 182, 0, 0);

        public MixTopViewModel()
        {
            KeyCmd = new RelayCommand(new Action<object>(KeyCmd_Execute));
        }

        public Thickness FnMargin
        {
            get {
                // Looks only at the last character of RomVer. For "…a", Fn gets (481,182) and Alt
                // gets (528,182); any other ending swaps them.
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "a")
                {
                    return fnMargin;
                }
                else
                {
                    return altMargin;
                }
            }
        }

        public Thickness AltMargin
        {
            get {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "a")
                {
                    return altMargin;
                }
                else
                {
                    return fnMargin;
                }
            }
        }

        public byte MT_BreathSpeed
        {
            get
            { return NavigationViewModel.Instance.devCfg.mtBreathSpeed; }
            set
            {
                if (NavigationViewModel.Instance.devCfg.mtBreathSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.mtBreathSpeed = value;
                    // Bumps the navigation view model's task counter, not this class's own
                    // newTaskID, because the speed lives in the shared device config.
                    NavigationViewModel.Instance.newTaskID += 1;
                }
            }
        }
        public byte MT_GradientSpeed
        {
            get
            { return NavigationViewModel.Instance.devCfg.mtGradientSpeed; }
            set
            {
                if (NavigationViewModel.Instance.devCfg.mtGradientSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.mtGradientSpeed = value;
                    NavigationViewModel.Instance.newTaskID += 1;
                }
            }
        }


        Visibility _selectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get { return _selectorVisible; }
            set { _selectorVisible = value; RaisePropertyChange("SelectorVisible"); }
        }

        /// <summary>
        /// Sets the active flag on the key, its row or the whole grid according to MixTopRegion.
        /// Any region value other than 1, 2 or 5 changes only the field and the notification.
        /// </summary>
        public bool CurLedActiced
        {
            get
            {
                return _curLedActived;
            }
            set
            {
                _curLedActived = value;

                switch (MixTopRegion)
                {
                    case 1:
                        // Region 1 touches the selected key alone; mtkb is indexed [row, col].
                        mtkb[_curLedRow, _curLedCol].IsActived = value;
                        break;
                    case 2:
                        // Region 2 walks columns 0–3 of the selected row and skips empty cells,
                        // because not every grid position holds a button.
                        for (uint i = 0; i < 4; i++)
                        {
                            if (mtkb[_curLedRow, i] != null)
                            {
                                mtkb[_curLedRow, i].IsActived = value;
                            }
                        }
                        break;
                    case 5:
                        // Region 5 walks all 6×4 cells. For example, with 20 buttons placed, 20
                        // keys change and the 4 null cells are skipped.
                        for (uint i = 0; i < 4; i++)
                        {
                            for (uint j = 0; j < 6; j++)
                            {
                                if (mtkb[j, i] != null)
                                {
                                    mtkb[j, i].IsActived = value;
                                }
                            }
                        }
                        break;
                }

                RaisePropertyChange("CurLedActiced");
                // Bumping newTaskID marks the key as having unsent changes; UnloadedCmd_Execute
                // drops any pending change by setting oldTaskID equal to it.
                newTaskID += 1;
            }
        }
        /// <summary>
        /// Follows the same region spread as CurLedActiced but raises no change notification
        /// itself.
        /// </summary>
        public byte CurLedMode
        {
            get
            {
                return _curLedMode;
            }
            set
            {
                _curLedMode = value;

                switch (MixTopRegion)
                {
                    case 1:
                        mtkb[_curLedRow, _curLedCol].Mode = value;
                        break;
                    case 2:
                        for (uint i = 0; i < 4; i++)
                        {
                            if (mtkb[_curLedRow, i] != null)
                            {
                                mtkb[_curLedRow, i].Mode = value;
                            }
                        }
                        break;
                    case 5:
                        for (uint i = 0; i < 4; i++)
                        {
                            for (uint j = 0; j < 6; j++)
                            {
                                if (mtkb[j, i] != null)
                                {
                                    mtkb[j, i].Mode = value;
                                }
                            }
                        }
                        break;
                }

                newTaskID += 1;
            }
        }
        public SolidColorBrush CurLedColor
        {
            get
            {
                return _curLedColor;
            }
            set
            {
                // Brushes are compared by reference, so a new brush with the same colour still
                // counts as a change and is spread again.
                if (_curLedColor != value)
                {
                    _curLedColor = value;

                    switch (MixTopRegion)
                    {
                        case 1:
                            mtkb[_curLedRow, _curLedCol].LedColor = value;
                            break;
                        case 2:
                            for (uint i = 0; i < 4; i++)
                            {
                                if (mtkb[_curLedRow, i] != null)
                                {
                                    mtkb[_curLedRow, i].LedColor = value;
                                }
                            }
                            break;
                        case 5:
                            for (uint i = 0; i < 4; i++)
                            {
                                for (uint j = 0; j < 6; j++)
                                {
                                    if (mtkb[j, i] != null)
                                    {
                                        mtkb[j, i].LedColor = value;
                                    }
                                }
                            }
                            break;
                    }

                    RaisePropertyChange("CurLedColor");
                    newTaskID += 1;
                }
            }
        }

        byte _mixTopRegion = 1;
        public byte MixTopRegion
        {
            get { return _mixTopRegion; }
            set
            {
                // Zero is ignored, and so is a repeat of the current value, which then raises no
                // notification.
                if ((value != 0) && (_mixTopRegion != value))
                {
                    _mixTopRegion = value;
                    RaisePropertyChange("MixTopRegion");
                }
            }
        }

        /// <summary>
        /// Read-once: reading true clears the flag, so a second read returns false. Setting it
        /// clears IsActived across the region at once and puts it back to steady mode with the
        /// default colour.
        /// </summary>
        public bool CurLedReset
        {
            get
            {
                if (_curLedReset == true)
                {
                    _curLedReset = false;
                    return true;
                }
                return false;
            }
            set
            {
                // Any assignment, even false, performs the whole reset below; the value given only
                // decides what the getter reports next.
                _curLedReset = value;
                // The backing fields are written directly, bypassing the CurLedActiced and
                // CurLedMode setters, so those setters neither spread these values nor bump
                // newTaskID a second time.
                _curLedActived = false;
                _curLedMode = 1;
                _curLedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                RaisePropertyChange("CurLedColor");

                switch (MixTopRegion)
                {
                    case 1:
                        mtkb[_curLedRow, _curLedCol].IsActived = false;
                        mtkb[_curLedRow, _curLedCol].Mode = 1;
                        mtkb[_curLedRow, _curLedCol].LedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                        break;
                    case 2:
                        for (uint i = 0; i < 4; i++)
                        {
                            if (mtkb[_curLedRow, i] != null)
                            {
                                mtkb[_curLedRow, i].IsActived = false;
                                mtkb[_curLedRow, i].Mode = 1;
                                mtkb[_curLedRow, i].LedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                            }
                        }
                        break;
                    case 5:
                        for (uint i = 0; i < 4; i++)
                        {
                            for (uint j = 0; j < 6; j++)
                            {
                                if (mtkb[j, i] != null)
                                {
                                    mtkb[j, i].IsActived = false;
                                    mtkb[j, i].Mode = 1;
                                    mtkb[j, i].LedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                                }
                            }
                        }
                        break;
                }

                // A single bump covers the whole reset; PageThread_Proc later consumes the flag
                // and sends 0xff in byte 5.
                newTaskID += 1;
            }
        }

        /// <summary>
        /// Each property is copied from the button before its binding is attached. Doing so also
        /// spreads the key's current value over the region, and it means the binding's first push
        /// gives the button back its own value instead of a stale one. The bindings are one-way,
        /// from the view model to the button.
        /// </summary>
        private void CurLed_Binding()
        {
            CurLedColor = curLed.LedColor;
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
        /// <summary>
        /// ClearBinding returns a dependency property to its unbound value, so each value is
        /// written back as a local value right after its binding is removed; without this the
        /// edited colour, mode and active state would be lost. The null check makes repeat calls,
        /// from CLOSE and from unload, harmless.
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

        RelayCommand _keyCmd;
        public RelayCommand KeyCmd
        {
            get { return _keyCmd; }
            set { _keyCmd = value; }
        }
        /// <summary>
        /// Selecting a new key first closes any open mode page. The key's row and column are saved
        /// so later records and store updates address it.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage != null)
            {
                CurPage = null;
            }

            curLed = parameter as MixTopKeyboardButton;
            _curLedCol = curLed.ColNum;
            _curLedRow = curLed.RowNum;
            SelectorShow();
        }

        /// <summary>
        /// Indexed [row, col] with 6 rows and 4 columns, the reverse of mixTop.led, which is
        /// indexed [col, row].
        /// </summary>
        public UserControl.MixTopKeyboardButton[,] mtkb = null;

        public override void UnloadedCmd_Execute(object parameter)
        {
            CurLed_ClearBinding();

            SelectorHide();

            CurPage = null;

            // If the page thread exists, resetting mre pauses it. Setting oldTaskID to newTaskID
            // drops the pending change count.
            if (tPage != null)
            {
                mre.Reset();
                oldTaskID = newTaskID;
            }

            // i runs over columns and j over rows, so mtkb[j, i] and led[i, j] name the same key.
            for (uint i = 0; i < 4; i++)
            {
                for (uint j = 0; j < 6; j++)
                {
                    if (mtkb[j, i] != null)
                    {
                        NavigationViewModel.Instance.mixTop.led[i, j].actived = Convert.ToByte(mtkb[j, i].IsActived);
                        NavigationViewModel.Instance.mixTop.led[i, j].mode = mtkb[j, i].Mode;
                        // Only the colour slot for the button's mode is overwritten; for any other
                        // mode both stored colours stay as they were.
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
        public override void LoadedCmd_Execute(object parameter)
        {
            // Rebuilt on every load. Each child of the grid is cast to MixTopKeyboardButton, and
            // when two buttons share a position the first one keeps the mtkb cell, though both
            // still receive the stored state.
            mtkb = new UserControl.MixTopKeyboardButton[6, 4];
            foreach (UserControl.MixTopKeyboardButton i in (parameter as Grid).Children)
            {
                if (mtkb[i.RowNum, i.ColNum] == null)
                {
                    mtkb[i.RowNum, i.ColNum] = i;
                }

                i.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mixTop.led[i.ColNum, i.RowNum].actived);
                i.Mode = NavigationViewModel.Instance.mixTop.led[i.ColNum, i.RowNum].mode;
                // A mode that is neither NORMALLY nor BREATH sets no colour, so such a button
                // keeps whatever LedColor it already had.
                switch ((MT_MODE_CMD)i.Mode)
                {
                    case MT_MODE_CMD.NORMALLY:
                        i.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[i.ColNum, i.RowNum].normally.r,
                            NavigationViewModel.Instance.mixTop.led[i.ColNum, i.RowNum].normally.g,
                            NavigationViewModel.Instance.mixTop.led[i.ColNum, i.RowNum].normally.b));
                        break;
                    case MT_MODE_CMD.BREATH:
                        i.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[i.ColNum, i.RowNum].breath.r,
                            NavigationViewModel.Instance.mixTop.led[i.ColNum, i.RowNum].breath.g,
                            NavigationViewModel.Instance.mixTop.led[i.ColNum, i.RowNum].breath.b));
                        break;
                }
            }

            // Has no effect if the region is already 1, since the setter ignores a repeat value.
            MixTopRegion = 1;

            PageCmd.Execute("open");
        }
       
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse; the lower-case "open" from LoadedCmd_Execute becomes OPEN.
            MixTopPageCmd pageParam = (MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), (string)parameter, true);

            switch (pageParam)
            {
                case MixTopPageCmd.OPEN:

                    // The page thread is created once, with 30 passed to PageThreadInit; later
                    // opens only signal mre again to resume it.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();

                    IsEnabled = true;

                    break;
                case MixTopPageCmd.NORMALLY:
                    // The key takes mode 1 and its stored colour for that mode, and is made active
                    // before binding, so CurLed_Binding copies these values into the view model
                    // and across the region.
                    curLed.Mode = 1;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].normally.r,
                        NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].normally.g,
                        NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].normally.b));
                    curLed.IsActived = true;

                    CurLed_Binding();

                    CurPage = new Uri("/View/Keyboard/Pro21/MixTopPages/MT_Normally.xaml", UriKind.Relative);

                    SelectorHide();
                    break;
                case MixTopPageCmd.BREATH:
                    curLed.Mode = 2;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].breath.r,
                        NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].breath.g,
                        NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].breath.b));
                    curLed.IsActived = true;

                    CurLed_Binding();

                    // BREATH opens the same editing page as NORMALLY; only the mode and the stored
                    // colour slot differ.
                    CurPage = new Uri("/View/Keyboard/Pro21/MixTopPages/MT_Normally.xaml", UriKind.Relative);

                    SelectorHide();
                    break;
                case MixTopPageCmd.GRADIENT:
                    // GRADIENT has no colour page. Mode and active state are pushed through the
                    // CurLed* setters, so they reach the region and bump newTaskID, and then any
                    // open page is closed.
                    curLed.Mode = 3;
                    curLed.IsActived = true;

                    CurLedMode = curLed.Mode;
                    CurLedActiced = curLed.IsActived;

                    PageCmd_Execute("SUB_CLOSE_OVER");
                    break;
                case MixTopPageCmd.RESET:
                    // Raises the reset flag that PageThread_Proc will consume.
                    CurLedReset = true;

                    PageCmd.Execute("SUB_CLOSE_OVER");
                    break;
                // Backs out of the selector without binding anything, leaving the key's values
                // untouched.
                case MixTopPageCmd.SELECTOR_RETURN:
                    SelectorHide();
                    if (curLed != null)
                    {
                        curLed.IsChecked = false;
                        curLed = null;
                    }
                    break;
                case MixTopPageCmd.SUB_CLOSE_OVER:
                    CurPage = null;

                    break;
            }
        }

        void SelectorShow()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        void SelectorHide()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Builds one record for the selected key in the send buffer row at writeAddr: bytes 0–1
        /// hold 8, bytes 2–3 column and row, byte 4 the region, byte 5 0xff on reset or the active
        /// flag otherwise, byte 6 the mode, and bytes 7–9 the colour. Nothing happens while
        /// conn_index is -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Only the store entry for the selected key is updated here, even when the region
                // is 2 or 5; the region number goes to the device in byte 4.
                NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].actived = Convert.ToByte(CurLedActiced);
                NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].mode = CurLedMode;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = _curLedCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = _curLedRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = MixTopRegion;

                // Reading CurLedReset clears the flag, so the reset record is built only once per
                // reset.
                if (CurLedReset == true)
                {
                    // Both colour slots return to the same default, so either mode starts from it.
                    // Bytes 6–9 are not written for a reset record.
                    NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].actived = 0;
                    NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].mode = 1;
                    NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].normally.r = 0xff;
                    NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].normally.g = 0x00;
                    NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].normally.b = 0xff;
                    NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].breath.r = 0xff;
                    NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].breath.g = 0x00;
                    NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].breath.b = 0xff;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0xff;
                }
                else
                {
                    if (CurLedActiced == true)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0x01;
                    }
                    else
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0x00;
                    }

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = CurLedMode;
                    // Dispatcher.Invoke is synchronous, so UpdateLedByte5 runs on the UI thread,
                    // where the brush can be read, and bytes 7–9 are filled before writeAddr moves
                    // on below.
                    Application.Current.Dispatcher.Invoke(new Action(UpdateLedByte5));
                }

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The buffer is a ring of 512 rows. For example, writeAddr 511 becomes 512 and
                // then wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// The mode just stored by PageThread_Proc chooses which colour slot to update, while bytes
        /// 7–9 always carry the current colour. A null brush leaves both the store and bytes 7–9
        /// untouched.
        /// </summary>
        void UpdateLedByte5()
        {
            if (CurLedColor != null)
            {
                // Gradient and any other mode keep their stored colours, but the colour is still
                // written into bytes 7–9.
                switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].mode)
                {
                    case MT_MODE_CMD.NORMALLY:
                        NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].normally.r = CurLedColor.Color.R;
                        NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].normally.g = CurLedColor.Color.G;
                        NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].normally.b = CurLedColor.Color.B;
                        break;
                    case MT_MODE_CMD.BREATH:
                        NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].breath.r = CurLedColor.Color.R;
                        NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].breath.g = CurLedColor.Color.G;
                        NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].breath.b = CurLedColor.Color.B;
                        break;
                }

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = CurLedColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = CurLedColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = CurLedColor.Color.B;
            }
        }
    }
}
