/*
 * Edits the per-key lighting of the MOON65 keyboard and queues device reports for the changes.
 * LoadedCmd_Execute maps the grid's key buttons into mtkb and copies each key's stored state from
 * NavigationViewModel.Instance.mix_top onto them. Clicking a key makes it curLed and shows the
 * mode selector, and PageCmd_Execute applies the chosen mode. The CurLed* setters spread each edit
 * over one key, its row or all keys, as MT_SingleState says, and bump newTaskID. PageThread_Proc
 * writes the current key's settings back into mix_top and puts a report into the connected
 * device's send ring. UnloadedCmd_Execute copies every button's state back into mix_top.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;
using System.IO;
using RenraDex.Helpers;
using Microsoft.Win32;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.MOON65
{
    /// <summary>
    /// View model for the key lighting page; the keyboard is handled as a 5-row by 15-column grid.
    /// </summary>
    public class MixTopViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance, which creates it on first read; the setter and public
        /// constructor allow other instances, so Instance is not guaranteed to be the only one.
        /// </summary>
        private static MixTopViewModel inst;
        public static MixTopViewModel Instance
        {
            get
            {
                if (inst == null)
                {
                    inst = new MixTopViewModel();
                }
                return inst;
            }
            set => inst = value;
        }
        /// <summary>
        /// Key the selector or settings page is working on; it is null between selections, while
        /// rowNum and colNum keep the last key's position.
        /// </summary>
        public MixTopKeyboardButton curLed;

        /// <summary>
        /// Position of the selected key. mtkb is indexed [row, col], but mix_top.led is indexed
        /// [col, row], so every access to mix_top swaps the order.
        /// </summary>
        private byte rowNum;
        private byte colNum;
        private bool curLedActived;
        private byte curLedMode;
        private SolidColorBrush curLedColor;
        private bool curLedReset;

        public MixTopViewModel()
        {
            KeyCmd = new RelayCommand(KeyCmd_Execute);
        }

        /// <summary>
        /// Label for the key position that shows "Fn" while FnAltSwap is 0 and "Alt" for any other
        /// value; AltText gives the opposite label, so the two always differ.
        /// </summary>
        public string FnText
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap == 0)
                {
                    return "Fn";
                }
                else
                {
                    return "Alt";
                }
            }
        }
        public string AltText
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap == 0)
                {
                    return "Alt";
                }
                else
                {
                    return "Fn";
                }
            }
        }

        /// <summary>
        /// Writes straight into the shared light_cfg and bumps NavigationViewModel's own task
        /// counter, not this view model's; it does so only when the value changes, and it raises no
        /// property notification.
        /// </summary>
        public byte MT_BreathSpeed
        {
            get { return NavigationViewModel.Instance.light_cfg.mt_breath_speed; }
            set
            {
                if (NavigationViewModel.Instance.light_cfg.mt_breath_speed != value)
                {
                    NavigationViewModel.Instance.light_cfg.mt_breath_speed = value;
                    ++NavigationViewModel.Instance.newTaskID;
                }
            }
        }
        public byte MT_GradientSpeed
        {
            get { return NavigationViewModel.Instance.light_cfg.mt_gradient_speed; }
            set
            {
                if (NavigationViewModel.Instance.light_cfg.mt_gradient_speed != value)
                {
                    NavigationViewModel.Instance.light_cfg.mt_gradient_speed = value;
                    ++NavigationViewModel.Instance.newTaskID;
                }
            }
        }

        /// <summary>
        /// The setter raises a change notification on every assignment, so the helpers below check
        /// the current value before they set it.
        /// </summary>
        private Visibility selectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible { get => selectorVisible; set { selectorVisible = value; OnPropertyChanged("SelectorVisible"); } }
        /// <summary>
        /// Setting this writes the active flag to buttons in the current scope and bumps newTaskID
        /// so that the change is sent. Scope 1 is the selected key, 2 is its whole row and 5 is
        /// every key; any other MT_SingleState value changes only the stored field.
        /// </summary>
        public bool CurLedActiced
        {
            get
            {
                return curLedActived;
            }
            set
            {
                curLedActived = value;
                switch (MT_SingleState)
                {
                    case 1:
                        // Scope 1 has no null check and expects a button at the selected position,
                        // which KeyCmd_Execute ensures by taking the position from a real button.
                        mtkb[rowNum, colNum].IsActived = value;
                        break;
                    case 2:
                        // Row scope goes through all 15 columns and skips empty grid cells; for
                        // example, row 4 may have fewer keys than 15.
                        for (uint i = 0; i < 15; ++i)
                        {
                            if (mtkb[rowNum, i] != null)
                            {
                                mtkb[rowNum, i].IsActived = value;
                            }
                        }
                        break;
                    case 5:
                        for (uint j = 0; j < 15; ++j)
                        {
                            for (uint i = 0; i < 5; ++i)
                            {
                                if (mtkb[i, j] != null)
                                {
                                    mtkb[i, j].IsActived = value;
                                }
                            }
                        }
                        break;
                }
                OnPropertyChanged("CurLedActiced");
                ++newTaskID;
            }
        }
        /// <summary>
        /// Same scope rules as CurLedActiced, but no change notification is raised, so a bound
        /// button only follows this through the direct writes below.
        /// </summary>
        public byte CurLedMode
        {
            get
            {
                return curLedMode;
            }
            set
            {
                curLedMode = value;
                switch (MT_SingleState)
                {
                    case 1:
                        mtkb[rowNum, colNum].Mode = value;
                        break;
                    case 2:
                        for (uint i = 0; i < 15; ++i)
                        {
                            if (mtkb[rowNum, i] != null)
                            {
                                mtkb[rowNum, i].Mode = value;
                            }
                        }
                        break;
                    case 5:
                        for (uint j = 0; j < 15; ++j)
                        {
                            for (uint i = 0; i < 5; ++i)
                            {
                                if (mtkb[i, j] != null)
                                {
                                    mtkb[i, j].Mode = value;
                                }
                            }
                        }
                        break;
                }
                ++newTaskID;
            }
        }
        /// <summary>
        /// The reference check means assigning the same brush object again does nothing, while an
        /// equal colour in a new brush still spreads and bumps newTaskID.
        /// </summary>
        public SolidColorBrush CurLedColor
        {
            get
            {
                return curLedColor;
            }
            set
            {
                if (curLedColor != value)
                {
                    curLedColor = value;
                    switch (MT_SingleState)
                    {
                        case 1:
                            mtkb[rowNum, colNum].LedColor = value;
                            break;
                        case 2:
                            for (uint i = 0; i < 15; ++i)
                            {
                                if (mtkb[rowNum, i] != null)
                                {
                                    mtkb[rowNum, i].LedColor = value;
                                }
                            }
                            break;
                        case 5:
                            for (uint j = 0; j < 15; ++j)
                            {
                                for (uint i = 0; i < 5; ++i)
                                {
                                    if (mtkb[i, j] != null)
                                    {
                                        mtkb[i, j].LedColor = value;
                                    }
                                }
                            }
                            break;
                    }
                    OnPropertyChanged("CurLedColor");
                    ++newTaskID;
                }
            }
        }
        /// <summary>
        /// Alpha of the selected key's normally-on colour, read from and written to mix_top
        /// directly rather than to the buttons. Row scope writes all 15 column slots of the row,
        /// and all-key scope writes all 75 slots, with no check for empty cells. It raises the
        /// CurLedColor notification.
        /// </summary>
        public byte CurLedA
        {
            get
            {
                return NavigationViewModel.Instance.mix_top.led[colNum, rowNum].normally.a;
            }
            set
            {
                if (NavigationViewModel.Instance.mix_top.led[colNum, rowNum].normally.a != value)
                {
                    switch (MT_SingleState)
                    {
                        case 1:
                            NavigationViewModel.Instance.mix_top.led[colNum, rowNum].normally.a = value;
                            break;
                        case 2:
                            for (uint i = 0; i < 15; ++i)
                            {
                                NavigationViewModel.Instance.mix_top.led[i, rowNum].normally.a = value;
                            }
                            break;
                        case 5:
                            for (uint j = 0; j < 15; ++j)
                            {
                                for (uint i = 0; i < 5; ++i)
                                {
                                    NavigationViewModel.Instance.mix_top.led[j, i].normally.a = value;
                                }
                            }
                            break;
                    }
                    OnPropertyChanged("CurLedColor");
                    ++newTaskID;
                }
            }
        }
        private byte MT_SingleState_ = 1;
        /// <summary>
        /// Edit scope used by every CurLed* setter and sent as the command byte of each report; it
        /// starts at 1 (selected key only).
        /// </summary>
        public byte MT_SingleState
        {
            get { return MT_SingleState_; }
            set
            {
                // Zero and unchanged values are ignored, so the scope can never become 0.
                if (value != 0 && MT_SingleState_ != value)
                {
                    MT_SingleState_ = value;
                    OnPropertyChanged("CurLedColor");
                }
            }
        }

        /// <summary>
        /// One-shot flag: the first read after it is set returns true and clears it, so only one
        /// reader sees a reset. Any other read, such as a binding or a debugger watch, would
        /// consume it.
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
            // Setting the flag also turns off the buttons in the current scope and bumps
            // newTaskID, so that PageThread_Proc picks up the reset.
            set
            {
                curLedReset = value;
                switch (MT_SingleState)
                {
                    case 1:
                        mtkb[rowNum, colNum].IsActived = false;
                        break;
                    case 2:
                        for (uint i = 0; i < 15; ++i)
                        {
                            if (mtkb[rowNum, i] != null)
                            {
                                mtkb[rowNum, i].IsActived = false;
                            }
                        }
                        break;
                    case 5:
                        for (uint j = 0; j < 15; ++j)
                        {
                            for (uint i = 0; i < 5; ++i)
                            {
                                if (mtkb[i, j] != null)
                                {
                                    mtkb[i, j].IsActived = false;
                                }
                            }
                        }
                        break;
                }
                ++newTaskID;
            }
        }
        /// <summary>
        /// Copies curLed's values into the view model first and only then binds the button one-way
        /// to them. Binding first would push the view model's old values onto the newly chosen key.
        /// Each assignment also spreads the value over the current scope and bumps newTaskID.
        /// </summary>
        private void CurLed_BindingSetting()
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
        /// Safe to call with no selected key. Clearing a binding drops the button back to the
        /// property's default value, so each value is written back as a local value right after its
        /// binding is removed, which keeps what the user set.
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
                // Unchecks the key so that it no longer shows as selected, and drops the reference
                // so that later edits stop affecting it.
                curLed.IsChecked = false;
                curLed = null;
            }
        }

        /// <summary>
        /// Buttons of the page grid, indexed [row, col] with 5 rows and 15 columns; cells with no
        /// key stay null.
        /// </summary>
        public MixTopKeyboardButton[,] mtkb;

        private RelayCommand keyCmd;
        public RelayCommand KeyCmd
        {
            get { return keyCmd; }
            set
            {
                keyCmd = value;
            }
        }

        /// <summary>
        /// Handles a key click. If a settings page is open, the previous key is detached and the
        /// page closed before the new key becomes current. The parameter must be a
        /// MixTopKeyboardButton, or reading ColNum throws.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage != null)
            {
                CurLed_ClearBinding();
                CurPage = null;
            }
            curLed = parameter as MixTopKeyboardButton;
            colNum = curLed.ColNum;
            rowNum = curLed.RowNum;
            SelectorVisible_Visible();
        }

        /// <summary>
        /// Runs when the page unloads: it detaches the key, hides the selector and page, and then
        /// copies every button's state into mix_top.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            CurLed_ClearBinding();
            SelectorVisible_Close();
            CurPage = null;
            // Resetting mre holds the page thread, and matching oldTaskID to newTaskID drops edits
            // still counted as pending, so nothing is sent for them after the page closes.
            if (tPage != null)
            {
                mre.Reset();
                oldTaskID = newTaskID;
            }
            for (uint j = 0; j < 15; ++j)
            {
                for (uint i = 0; i < 5; ++i)
                {
                    if (mtkb[i, j] != null)
                    {
                        // Buttons are [row, col] and mix_top is [col, row], hence the swapped i
                        // and j.
                        NavigationViewModel.Instance.mix_top.led[j, i].actived = Convert.ToByte(mtkb[i, j].IsActived);
                        NavigationViewModel.Instance.mix_top.led[j, i].mode = mtkb[i, j].Mode;
                        // The colour goes only into the record of the key's current mode; for any
                        // other mode both stored colours stay as they were.
                        switch ((MT_MODE_CMD)NavigationViewModel.Instance.mix_top.led[j, i].mode)
                        {
                            case MT_MODE_CMD.NORMALLY:
                                NavigationViewModel.Instance.mix_top.led[j, i].normally.r = mtkb[i, j].LedColor.Color.R;
                                NavigationViewModel.Instance.mix_top.led[j, i].normally.g = mtkb[i, j].LedColor.Color.G;
                                NavigationViewModel.Instance.mix_top.led[j, i].normally.b = mtkb[i, j].LedColor.Color.B;
                                break;
                            case MT_MODE_CMD.BREATH:
                                NavigationViewModel.Instance.mix_top.led[j, i].breath.r = mtkb[i, j].LedColor.Color.R;
                                NavigationViewModel.Instance.mix_top.led[j, i].breath.g = mtkb[i, j].LedColor.Color.G;
                                NavigationViewModel.Instance.mix_top.led[j, i].breath.b = mtkb[i, j].LedColor.Color.B;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The parameter must be the Grid that holds the key buttons. Each child must be a
        /// MixTopKeyboardButton with RowNum below 5 and ColNum below 15, otherwise this throws.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            mtkb = new MixTopKeyboardButton[5, 15];
            foreach (var a in (parameter as Grid).Children)
            {
                var item = a as MixTopKeyboardButton;
                // When two buttons report the same position, the first one in child order is kept.
                if (mtkb[item.RowNum, item.ColNum] == null)
                {
                    mtkb[item.RowNum, item.ColNum] = item;
                }
            }
            // The buttons are filled from mix_top before OPEN starts the page thread.
            M3w_MemReadCmd();
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Sets the buttons' properties directly, not through the CurLed* setters, so loading
        /// neither spreads values over a scope nor bumps newTaskID.
        /// </summary>
        private void M3w_MemReadCmd()
        {
            var led = mtkb;
            // GetUpperBound gives the last index, which is why the loops use <=: 0 to 4 for rows
            // and 0 to 14 for columns.
            int count1 = led.GetUpperBound(0);
            int count2 = led.GetUpperBound(1);
            for (int i = led.GetLowerBound(0); i <= count1; ++i)
            {
                for (int j = led.GetLowerBound(1); j <= count2; ++j)
                {
                    var kb = led[i, j];
                    if (kb != null)
                    {
                        // Any nonzero stored byte turns into true.
                        kb.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mix_top.led[kb.ColNum, kb.RowNum].actived);
                        kb.Mode = NavigationViewModel.Instance.mix_top.led[kb.ColNum, kb.RowNum].mode;
                        // Keys whose mode is neither NORMALLY nor BREATH keep whatever brush the
                        // button already has.
                        switch ((MT_MODE_CMD)kb.Mode)
                        {
                            case MT_MODE_CMD.NORMALLY:
                                kb.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mix_top.led[kb.ColNum, kb.RowNum].normally.r,
                                    NavigationViewModel.Instance.mix_top.led[kb.ColNum, kb.RowNum].normally.g,
                                    NavigationViewModel.Instance.mix_top.led[kb.ColNum, kb.RowNum].normally.b));
                                break;
                            case MT_MODE_CMD.BREATH:
                                kb.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mix_top.led[kb.ColNum, kb.RowNum].breath.r,
                                    NavigationViewModel.Instance.mix_top.led[kb.ColNum, kb.RowNum].breath.g,
                                    NavigationViewModel.Instance.mix_top.led[kb.ColNum, kb.RowNum].breath.b));
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            // Returns to single-key scope after a load; this has no effect if the scope is already
            // 1.
            MT_SingleState = 1;
        }

        public override bool PageCmd_CanExecute(object parameter) => true;
        /// <summary>
        /// The parameter must be a string holding an mt_page_cmd name, matched without regard to
        /// case. A non-string throws InvalidCastException and an unknown name throws from
        /// Enum.Parse.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            mt_page_cmd arg_cmd = (mt_page_cmd)Enum.Parse(typeof(mt_page_cmd), (string)parameter, true);
            switch (arg_cmd)
            {
                case mt_page_cmd.OPEN:
                    // The page thread is created only once and is reused; each OPEN releases mre
                    // again so that it runs.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    IsEnabled = true;
                    break;
                // Loads the key's stored normally-on colour from mix_top, not the button's current
                // brush, so switching modes shows that mode's own saved colour. It then binds the
                // key and opens the colour settings page.
                case mt_page_cmd.NORMALLY:
                    curLed.Mode = (byte)MT_MODE_CMD.NORMALLY;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mix_top.led[colNum, rowNum].normally.r,
                                    NavigationViewModel.Instance.mix_top.led[colNum, rowNum].normally.g,
                                    NavigationViewModel.Instance.mix_top.led[colNum, rowNum].normally.b));
                    curLed.IsActived = true;
                    CurLed_BindingSetting();
                    CurPage = new Uri("/Pages/Keyboard/MOON65ClickSetting.xaml", UriKind.Relative);
                    SelectorVisible_Close();
                    break;
                case mt_page_cmd.BREATH:
                    curLed.Mode = (byte)MT_MODE_CMD.BREATH;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mix_top.led[colNum, rowNum].breath.r,
                                    NavigationViewModel.Instance.mix_top.led[colNum, rowNum].breath.g,
                                    NavigationViewModel.Instance.mix_top.led[colNum, rowNum].breath.b));
                    curLed.IsActived = true;
                    CurLed_BindingSetting();
                    CurPage = new Uri("/Pages/Keyboard/MOON65ClickSetting.xaml", UriKind.Relative);
                    SelectorVisible_Close();
                    break;
                // Gradient mode needs no colour, so it skips binding and the settings page. It
                // pushes mode and active state through the CurLed* setters so that they spread
                // over the scope and are queued, then closes the selector.
                case mt_page_cmd.GRADIENT:
                    curLed.Mode = (byte)MT_MODE_CMD.GRADIENT;
                    curLed.IsActived = true;
                    CurLedMode = curLed.Mode;
                    CurLedActiced = curLed.IsActived;
                    // Called directly here, while RESET below goes through the command object;
                    // both reach the SELECTOR_RETURN case.
                    PageCmd_Execute("SELECTOR_RETURN");
                    break;
                case mt_page_cmd.RESET:
                    // Setting the reset flag turns off the keys in scope and bumps newTaskID;
                    // PageThread_Proc then restores the stored defaults and sends the reset.
                    CurLedReset = true;
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                // Closes the selector and releases curLed without clearing any binding, because
                // neither GRADIENT nor RESET creates one.
                case mt_page_cmd.SELECTOR_RETURN:
                    SelectorVisible_Close();
                    if (curLed != null)
                    {
                        curLed.IsChecked = false;
                        curLed = null;
                    }
                    break;
                // Closes the settings page but keeps curLed and its bindings.
                case mt_page_cmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    break;
                case mt_page_cmd.EXPORT:
                    SaveFileDialog dialog1 = new SaveFileDialog();
                    dialog1.Filter = "BIN文件|*.BIN|所有文件|*.*";
                    var ret1 = dialog1.ShowDialog();
                    if (ret1.HasValue && ret1.Value == true)
                    {
                        // Writes the MT_M1 memory block of NavigationViewModel to the chosen file,
                        // and only when the dialog returns true.
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.MT_M1, true, dialog1.FileName);
                    }
                    break;
                case mt_page_cmd.IMPORT:
                    // The UI enable level is lowered during import. It is restored here only on
                    // cancel, failed load or no connected device, and only while it is below zero.
                    --MainWindowViewModel.Instance.EnabledLevel;
                    OpenFileDialog dialog2 = new OpenFileDialog();
                    dialog2.Filter = "BIN文件|*.BIN|所有文件|*.*";
                    var ret2 = dialog2.ShowDialog();
                    if (ret2.HasValue && ret2.Value == true)
                    {
                        // On a failed load the buttons are left as they were and nothing is sent.
                        if (!NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.MT_M1, dialog2.FileName))
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                ++MainWindowViewModel.Instance.EnabledLevel;
                            }
                            break;
                        }
                        // The new memory contents are shown on the buttons first, so the page
                        // reflects the file even with no device connected.
                        M3w_MemReadCmd();
                        if (NavigationViewModel.Instance.conn_index == -1)
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                ++MainWindowViewModel.Instance.EnabledLevel;
                            }
                            break;
                        }
                        // On success with a device connected, the enable level is not raised here.
                        M3w_FlashWriteAllCmd();
                    }
                    else
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            ++MainWindowViewModel.Instance.EnabledLevel;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Show and hide helpers that set SelectorVisible only when it would change, which avoids
        /// needless change notifications.
        /// </summary>
        private void SelectorVisible_Visible()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        private void SelectorVisible_Close()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Builds one report in the slot at writeAddr of the connected device's send ring, then
        /// moves to the next slot. conn_index must not be -1, which both callers check before
        /// calling.
        /// </summary>
        public void SendMTData(mt_led led, byte row, byte col, bool is_reset, MT_CMD cmd)
        {
            // Bytes 0 and 1 are 0x08, byte 2 is the command (the scope value cast to MT_CMD), byte
            // 3 is the column and byte 4 the row.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
            data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
            data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
            data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
            data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
            data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = row;
            // A reset report carries 0xff in byte 5 in place of the active flag, and no mode or
            // colour.
            if (is_reset)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
            data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0xff;
            }
            else
            {
                // Byte 6 comes from the led argument, but the colour layout below is chosen from
                // the mix_top record at the stored colNum and rowNum. The two are the same record
                // because both callers pass that record.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
            data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = led.actived;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
            data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = led.mode;
                switch ((MT_MODE_CMD)NavigationViewModel.Instance.mix_top.led[colNum, rowNum].mode)
                {
                    // Normally-on reports carry alpha in byte 7 and red, green and blue in bytes 8
                    // to 10.
                    case MT_MODE_CMD.NORMALLY:
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = led.normally.a;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = led.normally.r;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = led.normally.g;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = led.normally.b;
                        break;
                    // Breath reports fill only bytes 8 to 10; byte 7 is not written.
                    case MT_MODE_CMD.BREATH:
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = led.breath.r;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = led.breath.g;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = led.breath.b;
                        break;
                    default:
                        break;
                }
            }
            // writeAddr wraps at 512, so the buffer is used as a 512-slot ring; for example, slot
            // 511 is followed by slot 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        /// <summary>
        /// Runs while a device is connected and sends the state of the last selected key, at colNum
        /// and rowNum. Reading CurLedReset consumes the reset flag, so a pending reset is acted on
        /// only once.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                if (CurLedReset)
                {
                    // Reset puts back fixed defaults: inactive, mode byte 1, alpha 255, and 255,
                    // 0, 255 for both stored colours. Only the selected key's record is rewritten,
                    // although the command byte still carries the current scope.
                    NavigationViewModel.Instance.mix_top.led[colNum, rowNum].actived = 0;
                    NavigationViewModel.Instance.mix_top.led[colNum, rowNum].mode = 1;
                    NavigationViewModel.Instance.mix_top.led[colNum, rowNum].normally.a = 255;
                    NavigationViewModel.Instance.mix_top.led[colNum, rowNum].normally.r = 255;
                    NavigationViewModel.Instance.mix_top.led[colNum, rowNum].normally.g = 0;
                    NavigationViewModel.Instance.mix_top.led[colNum, rowNum].normally.b = 255;
                    NavigationViewModel.Instance.mix_top.led[colNum, rowNum].breath.r = 255;
                    NavigationViewModel.Instance.mix_top.led[colNum, rowNum].breath.g = 0;
                    NavigationViewModel.Instance.mix_top.led[colNum, rowNum].breath.b = 255;
                    SendMTData(NavigationViewModel.Instance.mix_top.led[colNum, rowNum], rowNum, colNum, true, (MT_CMD)MT_SingleState);
                }
                else
                {
                    // Any other case copies the view model's active flag and mode into the key's
                    // record before the colour is read.
                    NavigationViewModel.Instance.mix_top.led[colNum, rowNum].actived = Convert.ToByte(CurLedActiced);
                    NavigationViewModel.Instance.mix_top.led[colNum, rowNum].mode = CurLedMode;
                    // The brush is read inside Dispatcher.Invoke so that the access happens on the
                    // UI thread that owns it. The mode switch inside uses the mode that was just
                    // stored.
                    Application.Current.Dispatcher.Invoke(new Action(delegate
                    {
                        // With no brush chosen yet, the stored colours are kept and the report
                        // carries them.
                        if (CurLedColor != null)
                        {
                            switch ((MT_MODE_CMD)NavigationViewModel.Instance.mix_top.led[colNum, rowNum].mode)
                            {
                                case MT_MODE_CMD.NORMALLY:
                                    NavigationViewModel.Instance.mix_top.led[colNum, rowNum].normally.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mix_top.led[colNum, rowNum].normally.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mix_top.led[colNum, rowNum].normally.b = CurLedColor.Color.B;
                                    break;
                                case MT_MODE_CMD.BREATH:
                                    NavigationViewModel.Instance.mix_top.led[colNum, rowNum].breath.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mix_top.led[colNum, rowNum].breath.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mix_top.led[colNum, rowNum].breath.b = CurLedColor.Color.B;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }));
                    // Sends the report only after the Invoke call has returned, so the colour
                    // bytes match the record.
                    SendMTData(NavigationViewModel.Instance.mix_top.led[colNum, rowNum], rowNum, colNum, false, (MT_CMD)MT_SingleState);
                }
            }
        }

        
        /// <summary>
        /// Queues a three-byte report with 0x08, 0x08 and 0x07 in the send ring after an import and
        /// advances the ring like SendMTData. It needs conn_index to be valid, which the import
        /// path checks first.
        /// </summary>
        private void M3w_FlashWriteAllCmd()
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x07;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
