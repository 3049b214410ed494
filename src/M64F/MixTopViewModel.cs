/*
 * Backs a WPF page that edits per-key lighting on a grid of 14 columns by 5 rows, keeping the key
 * buttons, the shared lighting table at NavigationViewModel.Instance.mixTop and the connected
 * device's send ring in step. On load the buttons are indexed by row and column and filled from
 * the table. Clicking a key selects it and shows a mode selector; a colour mode then binds the key
 * one way to the Cur* properties so edits show on it. The Cur* setters apply a change to one key,
 * its row or the whole grid, depending on MT_SingleState, and bump newTaskID. PageThread_Proc
 * copies the selected key's values into the table and queues a report; on unload every button's
 * state is written back into the table.
 */
using System;
using System.Windows.Media;
using System.Windows;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.M64F
{
    public class MixTopViewModel : Helpers.ViewModelBase
    {
        private static MixTopViewModel _instance;
        /// <summary>
        /// Created on first read and then shared; the setter can replace it, and the public
        /// constructor still allows separate instances that do not share this one's selection
        /// state.
        /// </summary>
        public static MixTopViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MixTopViewModel();
                }
                return _instance;
            }
            set { _instance = value; }
        }

        /// <summary>
        /// Button selected for editing, or null when none; set by KeyCmd_Execute and dropped by
        /// CurLed_ClearBinding and SELECTOR_RETURN.
        /// </summary>
        public MixTopKeyboardButton curLed;
        /// <summary>
        /// Column (0 to 13) and row (0 to 4) of the selected key. mixTop.led is indexed [col, row]
        /// but mtkb is indexed [row, col], so keep the order straight when editing any loop here.
        /// </summary>
        byte curBtnCol = 0;
        byte curBtnRow = 0;
        Visibility _selectorVisible = Visibility.Hidden;
        /// <summary>
        /// Cached values behind CurLedActiced, CurLedMode and CurLedColor; they hold the last edit,
        /// which is not necessarily the key now selected.
        /// </summary>
        bool curLedActiced = false;
        byte curLedMode = 0;
        /// <summary>
        /// Edit scope: 1 edits the selected key, 2 its whole row and 5 all 70 grid cells; the same
        /// number is sent as the command byte in SendMTData.
        /// </summary>
        byte mt_single_state = 1;
        SolidColorBrush curLedColor;
        /// <summary>
        /// One-shot reset request; reading CurLedReset returns it and clears it.
        /// </summary>
        bool curLedReset = false;

        public MixTopViewModel()
        {
            // Each key button invokes this command and passes itself as the parameter.
            KeyCmd = new Helpers.RelayCommand(new Action<object>(KeyCmd_Execute));
        }

        /// <summary>
        /// Label for the FN position, swapped with Alt while FnAltSwap is set; AltText is its
        /// mirror. No change notification is raised, so bound labels only refresh when they are
        /// read again.
        /// </summary>
        public string FnText
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                    return "Alt";
                else return "FN";
            }
        }

        public string AltText
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                    return "FN";
                else return "Alt";
            }
        }

        /// <summary>
        /// Breath speed lives in the shared device config. A real change bumps
        /// NavigationViewModel.Instance.newTaskID, which is the navigation counter and not this
        /// view model's; writing the same value does nothing.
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
        /// Same pattern as MT_BreathSpeed, for the gradient speed.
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
        /// The setter notifies on every write, even an unchanged one; Selector_Popup and
        /// Selector_ClearBinding check the value first to avoid that.
        /// </summary>
        public Visibility SelectorVisible
        {
            get
            {
                return _selectorVisible;
            }

            set
            {
                _selectorVisible = value;
                NotifyPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(21262)/*"SelectorVisible"*/);
            }
        }

        /// <summary>
        /// Brightness byte of the selected key's normally colour, read straight from the table
        /// rather than from a cached field.
        /// </summary>
        public byte CurLedA
        {
            get
            {
                return NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].normally.a;
            }
            set
            {
                if (NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].normally.a != value)
                {
                    // Scope decides how far the value spreads. With scope 2 and row 3 selected,
                    // led[0..13, 3] all get it; with scope 5 every cell with col 0..13 and row
                    // 0..4 does. Any other scope matches no case, but the notification and the
                    // counter still fire.
                    switch (MT_SingleState)
                    {
                        case 1:
                            NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].normally.a = value;
                            break;
                        case 2:
                            // Only the table changes here, so no button null checks are needed.
                            for (uint i = 0; i < 14; i++)
                            {
                                NavigationViewModel.Instance.mixTop.led[i, curBtnRow].normally.a = value;
                            }
                            break;
                        case 5:
                            for (uint col = 0; col < 14; col++)
                            {
                                for (uint row = 0; row < 5; row++)
                                {
                                    NavigationViewModel.Instance.mixTop.led[col, row].normally.a = value;
                                }
                            }
                            break;
                    }
                    NotifyPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(27392)/*"CurLedA"*/);
                    newTaskID++;
                }
            }
        }




        /// <summary>
        /// Zero is ignored, and so is an unchanged value. Values other than 1, 2 and 5 are
        /// accepted, but they make the scoped setters below touch no key.
        /// </summary>
        public byte MT_SingleState
        {
            get
            {
                return this.mt_single_state;
            }
            set
            {
                if (value != 0 && this.mt_single_state != value)
                {
                    this.mt_single_state = value;
                    NotifyPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(27410)/*"MT_SingleState"*/);
                }
            }
        }

        /// <summary>
        /// The getter consumes the flag: the first read after a true set returns true and clears
        /// it, and later reads return false until it is set again. PageThread_Proc relies on this
        /// to handle a reset exactly once.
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
                return false;
            }
            // Setting either true or false deactivates the keys in scope on screen at once and
            // bumps newTaskID. Only a true value makes PageThread_Proc write defaults into the
            // selected table entry.
            set
            {
                curLedReset = value;
                switch (MT_SingleState)
                {
                    case 1:
                        mtkb[curBtnRow, curBtnCol].IsActived = false;
                        break;
                    case 2:
                        // The row and grid scopes skip empty cells, since not every [row, col]
                        // slot holds a button.
                        for (uint i = 0; i < 14; i++)
                        {
                            if (mtkb[curBtnRow, i] != null)
                                mtkb[curBtnRow, i].IsActived = false;
                        }
                        break;
                    case 5:
                        for (uint col = 0; col < 14; col++)
                        {
                            for (uint row = 0; row < 5; row++)
                            {
                                if (mtkb[row, col] != null)
                                    mtkb[row, col].IsActived = false;
                            }
                        }
                        break;
                }
                newTaskID++;
            }
        }

        /// <summary>
        /// The setter mirrors the flag onto every button in scope and notifies, which also updates
        /// the selected key through its SetBind binding, then bumps newTaskID.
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
                switch (MT_SingleState)
                {
                    case 1:
                        mtkb[curBtnRow, curBtnCol].IsActived = value;
                        break;
                    case 2:
                        for (uint i = 0; i < 14; i++)
                        {
                            if (mtkb[curBtnRow, i] != null)
                                mtkb[curBtnRow, i].IsActived = value;
                        }
                        break;
                    case 5:
                        for (uint col = 0; col < 14; col++)
                        {
                            for (uint row = 0; row < 5; row++)
                            {
                                if (mtkb[row, col] != null)
                                    mtkb[row, col].IsActived = value;
                            }
                        }
                        break;
                }
                NotifyPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(21296)/*"CurLedActiced"*/);
                newTaskID++;
            }
        }

        /// <summary>
        /// Follows the same scope rule as CurLedActiced but raises no notification, so the key's
        /// one-way binding is not refreshed from here; the switch sets Mode on the buttons directly
        /// instead.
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
                        mtkb[curBtnRow, curBtnCol].Mode = value;
                        break;
                    case 2:
                        for (uint i = 0; i < 14; i++)
                        {
                            if (mtkb[curBtnRow, i] != null)
                                mtkb[curBtnRow, i].Mode = value;
                        }
                        break;
                    case 5:
                        for (uint col = 0; col < 14; col++)
                        {
                            for (uint row = 0; row < 5; row++)
                            {
                                if (mtkb[row, col] != null)
                                    mtkb[row, col].Mode = value;
                            }
                        }
                        break;
                }
                newTaskID++;
            }
        }

        /// <summary>
        /// Only a different brush reference counts as a change, so reassigning the same brush does
        /// nothing.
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
                            mtkb[curBtnRow, curBtnCol].LedColor = value;
                            break;
                        case 2:
                            for (uint i = 0; i < 14; i++)
                            {
                                if (mtkb[curBtnRow, i] != null)
                                    mtkb[curBtnRow, i].LedColor = value;
                            }
                            break;
                        case 5:
                            for (uint col = 0; col < 14; col++)
                            {
                                for (uint row = 0; row < 5; row++)
                                {
                                    if (mtkb[row, col] != null)
                                        mtkb[row, col].LedColor = value;
                                }
                            }
                            break;
                    }
                    NotifyPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(20808)/*"CurLedColor"*/);
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Copies the selected button's values into the Cur* properties first and then binds the
        /// button one way to them, so the binding starts from the key's own values. Because those
        /// setters honour the scope, selecting a key with scope 2 or 5 also spreads its colour,
        /// mode and active flag across its row or the whole grid.
        /// </summary>
        void SetBind()
        {
            CurLedColor = curLed.LedColor;
            curLed.SetBinding(MixTopKeyboardButton.LedColorProperty, new System.Windows.Data.Binding()
            {
                Source = this,
                Path = new System.Windows.PropertyPath("CurLedColor"),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
            CurLedMode = curLed.Mode;
            curLed.SetBinding(MixTopKeyboardButton.ModeProperty, new System.Windows.Data.Binding()
            {
                Source = this,
                Path = new System.Windows.PropertyPath("CurLedMode"),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
            CurLedActiced = curLed.IsActived;
            curLed.SetBinding(MixTopKeyboardButton.IsActivedProperty, new System.Windows.Data.Binding()
            {
                Source = this,
                Path = new System.Windows.PropertyPath("CurLedActiced"),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
        }
        /// <summary>
        /// Detaching a binding leaves the property at its local value. Writing the bound value back
        /// afterwards keeps the key showing its last edit once it is deselected. A key that was
        /// never bound keeps its own values.
        /// </summary>
        public void CurLed_ClearBinding()
        {
            if (curLed != null)
            {
                if (System.Windows.Data.BindingOperations.IsDataBound(this.curLed, MixTopKeyboardButton.LedColorProperty))
                {
                    System.Windows.Data.BindingOperations.ClearBinding(this.curLed, MixTopKeyboardButton.LedColorProperty);
                    curLed.LedColor = CurLedColor;
                }
                if (System.Windows.Data.BindingOperations.IsDataBound(this.curLed, MixTopKeyboardButton.ModeProperty))
                {
                    System.Windows.Data.BindingOperations.ClearBinding(this.curLed, MixTopKeyboardButton.ModeProperty);
                    curLed.Mode = CurLedMode;
                }
                if (System.Windows.Data.BindingOperations.IsDataBound(this.curLed, MixTopKeyboardButton.IsActivedProperty))
                {
                    System.Windows.Data.BindingOperations.ClearBinding(this.curLed, MixTopKeyboardButton.IsActivedProperty);
                    curLed.IsActived = CurLedActiced;
                }
                // After the values are written back, the key is unchecked and dropped; a call with
                // nothing selected does nothing.
                curLed.IsChecked = false;
                curLed = null;
            }
        }

        Helpers.RelayCommand _keyCmd;
        public Helpers.RelayCommand KeyCmd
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

        /// <summary>
        /// Selects a key: it closes any open sub page and detaches the previous key so that key
        /// keeps its edited values. It then records the new key's grid position and shows the mode
        /// selector. The parameter must be a MixTopKeyboardButton.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (this.CurPage != null)
            {
                CurPage = null;
            }
            CurLed_ClearBinding();
            curLed = parameter as MixTopKeyboardButton;
            curBtnCol = curLed.ColNum;
            curBtnRow = curLed.RowNum;
            Selector_Popup();
        }

        /// <summary>
        /// Unbinds, hides the selector and closes the sub page. If a page thread exists, it resets
        /// mre and sets oldTaskID to newTaskID so the two counters match. Each button's active flag
        /// and mode then go back into the table. Its colour is stored in the normally or breath
        /// slot that matches its mode; other modes, such as gradient, leave the stored colours
        /// untouched.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            CurLed_ClearBinding();
            Selector_ClearBinding();
            CurPage = null;
            if (tPage != null)
            {
                mre.Reset();
                oldTaskID = newTaskID;
            }
            for ( uint col = 0; col < 14 ; col++)
            {
                for (uint row = 0; row < 5; row++)
                {
                    if (mtkb[row, col] != null)
                    {
                        // Convert.ToByte maps true to 1 and false to 0.
                        NavigationViewModel.Instance.mixTop.led[col, row].actived=Convert.ToByte(mtkb[row, col].IsActived);
                        NavigationViewModel.Instance.mixTop.led[col, row].mode = mtkb[row, col].Mode;
                        switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[col, row].mode)
                        {
                            case MT_MODE_CMD.NORMALLY:
                                NavigationViewModel.Instance.mixTop.led[col, row].normally.r = mtkb[row, col].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[col, row].normally.g = mtkb[row, col].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[col, row].normally.b = mtkb[row, col].LedColor.Color.B;
                                break;
                            case MT_MODE_CMD.BREATH:
                                NavigationViewModel.Instance.mixTop.led[col, row].breath.r = mtkb[row, col].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[col, row].breath.g = mtkb[row, col].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[col, row].breath.b = mtkb[row, col].LedColor.Color.B;
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Buttons indexed [row, col], 5 by 14; cells with no button stay null.
        /// </summary>
        public MixTopKeyboardButton[,] mtkb;
        /// <summary>
        /// The parameter is the Grid of key buttons. The foreach casts every child to
        /// MixTopKeyboardButton, so any other child type throws InvalidCastException. When two
        /// buttons claim the same cell, the first one keeps it.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            mtkb = new MixTopKeyboardButton[5, 14];
            foreach (MixTopKeyboardButton item in (parameter as System.Windows.Controls.Grid).Children)
            {
                if (mtkb[item.RowNum, item.ColNum] == null)
                    mtkb[item.RowNum, item.ColNum] = item;
            }
            LoadData();
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800)/*"LOAD_PAGE"*/);
        }

        /// <summary>
        /// Copies the table into the buttons: the active flag (any nonzero byte is true), the mode,
        /// and a new brush built from the colour slot that matches the mode. A key in any other
        /// mode keeps the brush it already had. Values go straight to the buttons and bypass the
        /// scoped Cur* setters, so scope plays no part here.
        /// </summary>
        void LoadData()
        {
            foreach (var item in mtkb)
            {
                if (item != null)
                {
                    item.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].actived);
                    item.Mode = NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].mode;

                    switch ((MT_MODE_CMD)item.Mode)
                    {
                        case MT_MODE_CMD.NORMALLY:
                            item.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].normally.r,
                                NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].normally.g,
                                NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].normally.b));
                            break;
                        case MT_MODE_CMD.BREATH:
                            item.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].breath.r,
                                NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].breath.g,
                                NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].breath.b));
                            break;
                    }
                }
            }
            // Scope returns to single-key after every load, including the load that follows an
            // import.
            MT_SingleState = 1;
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Command names are parsed case-insensitively into MixTopPageCmd. A name that is not a
        /// member makes Enum.Parse throw ArgumentException, and a null parameter throws
        /// ArgumentNullException.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), parameter as string, true))
            {
                // PageThreadInit runs only while tPage is null; mre is set and the page enabled on
                // every OPEN.
                case MixTopPageCmd.OPEN:
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    IsEnabled = true;
                    break;
                // NORMALLY and BREATH need a selected key. They set its mode, rebuild its brush
                // from that mode's stored colour, mark it active, bind it, open the colour sub
                // page and hide the selector. SetBind must follow these button writes because it
                // reads the button's values.
                case MixTopPageCmd.NORMALLY:
                    curLed.Mode = (byte)MT_MODE_CMD.NORMALLY;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].normally.r,
                        NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].normally.g,
                        NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].normally.b));
                    curLed.IsActived = true;
                    SetBind();
                    CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(21350)/*"/UserControl/Keyboard/M64F/Mix_Normally.xaml"*/, UriKind.Relative);
                    Selector_ClearBinding();
                    break;
                case MixTopPageCmd.BREATH:
                    curLed.Mode = (byte)MT_MODE_CMD.BREATH;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].breath.r,
                        NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].breath.g,
                        NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].breath.b));
                    curLed.IsActived = true;
                    SetBind();
                    CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(21350)/*"/UserControl/Keyboard/M64F/Mix_Normally.xaml"*/, UriKind.Relative);
                    Selector_ClearBinding();
                    break;
                // GRADIENT has no colour, so the key is not bound. Its mode and active flag go
                // through CurLedMode and CurLedActiced so the scope applies, and then the page
                // returns to the grid.
                case MixTopPageCmd.GRADIENT:
                    curLed.Mode = (byte)MT_MODE_CMD.GRADIENT;
                    curLed.IsActived = true;
                    CurLedMode = curLed.Mode;
                    CurLedActiced = curLed.IsActived;
                    PageCmd_Execute(ObfuscatorRuntime.HiddenStrings.Get(21394)/*"SELECTOR_RETURN"*/);
                    break;
                // Setting CurLedReset raises the one-shot flag and deactivates the keys in scope;
                // PageThread_Proc later writes defaults and sends a reset report.
                case MixTopPageCmd.RESET:
                    CurLedReset = true;
                    PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(21394)/*"SELECTOR_RETURN"*/);
                    break;
                // Unlike CurLed_ClearBinding, this clears no bindings and writes nothing back to
                // the key before dropping it.
                case MixTopPageCmd.SELECTOR_RETURN:
                    Selector_ClearBinding();
                    if (curLed != null)
                    {
                        curLed.IsChecked = false;
                        curLed = null;
                    }
                    break;
                case MixTopPageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    break;
                // Writes the MT_M1 memory to the chosen file; cancelling the dialog does nothing.
                case MixTopPageCmd.EXPORT:
                    Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog()
                    {
                        Filter = ObfuscatorRuntime.HiddenStrings.Get(160694)/*
                            "炫光灯文件(*.lgt,*.zm4) | *.lgt; *.zm4 | 所有文件(*.*) | *.*"*/
                    };
                    bool? fileSved = saveFileDialog.ShowDialog();
                    if (fileSved == true)
                    {
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.MT_M1, true, saveFileDialog.FileName);
                    }
                    break;
                case MixTopPageCmd.IMPORT:
                    {
                        // EnabledLevel drops by one during the import. It is raised again, only if
                        // it is below zero, on cancel, on a failed read, or when no device is
                        // connected. After a good import with a device connected it stays lowered
                        // and a flag report is queued instead. Example: 0 becomes -1, and
                        // cancelling returns it to 0.
                        MainWindowViewModel.Instance.EnabledLevel--;
                        Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog()
                        {
                            Filter = ObfuscatorRuntime.HiddenStrings.Get(160694)/*
                            "炫光灯文件(*.lgt,*.zm4) | *.lgt; *.zm4 | 所有文件(*.*) | *.*"*/
                        };
                        bool? fileOpened = openFileDialog.ShowDialog();
                        if (fileOpened == true)
                        {
                            // A failed read returns before LoadData, so the buttons keep their old
                            // values.
                            if(NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.MT_M1, openFileDialog.FileName) == false)
                            {
                                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                    MainWindowViewModel.Instance.EnabledLevel++;

                                return;
                            }
                            LoadData();
                            if (NavigationViewModel.Instance.conn_index != -1)
                                mix_top_send_flag();
                            else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                MainWindowViewModel.Instance.EnabledLevel++;
                        }
                        else
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                MainWindowViewModel.Instance.EnabledLevel++;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Both selector helpers check the current value first, so SelectorVisible notifies only on
        /// a real change.
        /// </summary>
        void Selector_Popup()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        void Selector_ClearBinding()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Queues one report in the ring slot at writeAddr: bytes 0 and 1 are 8, byte 2 is the
        /// command (the scope value), byte 3 the column and byte 4 the row. A reset puts 0xff in
        /// byte 5 and writes nothing after it. Otherwise byte 5 holds the active flag, byte 6 the
        /// mode and bytes 7 to 10 the colour. Requires conn_index to be a valid index, not -1.
        /// </summary>
        public void SendMTData(MT_Led led,byte row, byte col, bool is_reset, MT_CMD cmd)
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = row;
            if (is_reset)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0xff;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = led.actived;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = led.mode;
                // The colour slot is chosen from the mode of the selected key's table entry;
                // PageThread_Proc passes that same entry as led, so the two agree. Breath writes
                // no byte 7, so that byte keeps whatever the ring slot held before. Other modes
                // write no colour bytes at all.
                switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].mode)
                {
                    case MT_MODE_CMD.NORMALLY:
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = led.normally.a;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = led.normally.r;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = led.normally.g;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = led.normally.b;
                        break;
                    case MT_MODE_CMD.BREATH:
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = led.breath.r;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = led.breath.g;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = led.breath.b;
                        break;
                }
            }
            // writeAddr wraps within 512 slots: 511 becomes 512 and then 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Does nothing without a connected device. Reading CurLedReset here consumes the reset
        /// flag.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index == -1)
                return;
            if (CurLedReset)
            {
                // Reset values for the selected entry: inactive, normally mode, brightness 0xff,
                // and r 0xff, g 0, b 0xff in both colour slots.
                NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].actived = 0;
                NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].mode = (byte)MT_MODE_CMD.NORMALLY;
                NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].normally.a = 0xff;
                NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].normally.r = 0xff;
                NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].normally.g = 0x00;
                NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].normally.b = 0xff;
                NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].breath.r = 0xff;
                NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].breath.g = 0x00;
                NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].breath.b = 0xff;
                SendMTData(NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow], curBtnRow, curBtnCol, true, (MT_CMD)MT_SingleState);
            }
            else
            {
                // Only the selected key's entry is updated here, whatever the scope; the scope
                // reaches the device as the command byte.
                NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].actived = Convert.ToByte(CurLedActiced);
                NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].mode = CurLedMode;
                // The brush is read on the UI thread through the dispatcher, because a WPF
                // SolidColorBrush created there cannot be read from another thread unless it is
                // frozen. The copy is skipped while CurLedColor is still null.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (CurLedColor != null)
                        switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].mode)
                        {
                            case MT_MODE_CMD.NORMALLY:
                                NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].normally.r = CurLedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].normally.g = CurLedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].normally.b = CurLedColor.Color.B;
                                break;
                            case MT_MODE_CMD.BREATH:
                                NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].breath.r = CurLedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].breath.g = CurLedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow].breath.b = CurLedColor.Color.B;
                                break;
                        }
                });
                SendMTData(NavigationViewModel.Instance.mixTop.led[curBtnCol, curBtnRow], curBtnRow, curBtnCol, false, (MT_CMD)MT_SingleState);
            }
        }

        /// <summary>
        /// Queues a report with bytes 8, 8 and 7 and advances the ring the same way SendMTData
        /// does; the import path calls it once the table has been reloaded and a device is
        /// connected.
        /// </summary>
        void mix_top_send_flag()
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 7;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
