/*
 * Edits the lighting of a 5-row by 15-column grid of MixTopKeyboardButton keys and sends the edits
 * to a connected device. LoadedCmd_Execute gathers the buttons into mtkb and fills them from
 * NavigationViewModel.Instance.mixTop.led. KeyCmd selects a key, and a PageCmd action binds that
 * key's colour, mode and active flag one way to the CurLed* properties. Their setters apply each
 * change to the key, its row or the whole grid according to MT_SingleState and bump newTaskID.
 * PageThread_Proc then stores the current key's entry and queues a packet, and UnloadedCmd_Execute
 * copies every button back into mixTop.led.
 */
using RenraDex.UserControl;
using Helpers;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Convert = System.Convert;

namespace RenraDex.Keyboard.ID68
{
    public class MixTopViewModel : ViewModelBase
    {
        private static MixTopViewModel _instance = null;
        /// <summary>
        /// Created on first read when nothing has been assigned; the setter can replace the shared
        /// instance.
        /// </summary>
        public static MixTopViewModel Instance { get { if (_instance == null) _instance = new MixTopViewModel(); return _instance; } set { _instance = value; } }
        private Visibility _selectorVisible = Visibility.Hidden;

        /// <summary>
        /// The key picked by KeyCmd_Execute, or null after CurLed_ClearBinding or SELECTOR_RETURN.
        /// NORMALLY, BREATH and GRADIENT dereference it without a null check.
        /// </summary>
        public MixTopKeyboardButton curLed;
        /// <summary>
        /// Column and row of the selected key. They stay at 0 until a key is clicked, so every
        /// setter and PageThread_Proc addresses key (0,0) before any selection.
        /// </summary>
        private byte _curLedCol = 0;
        private byte _curLedRow = 0;
        private bool _curLedActiced = false;
        /// <summary>
        /// Backing value for CurLedMode; 1 is also the mode written back by a reset.
        /// </summary>
        private byte _curLedMode = 1;
        private SolidColorBrush _curLedColor;
        private bool _curLedReset = false;
        /// <summary>
        /// Scope of the CurLed* setters: 1 changes only the selected key, 2 its whole row, 5 every
        /// key. The value is also sent as the command byte of each packet.
        /// </summary>
        private byte mt_singleState = 1;

        /// <summary>
        /// Indexed [row, col], sized [5, 15] in LoadedCmd_Execute. Cells with no button stay null,
        /// which is why the row and grid loops check each cell.
        /// </summary>
        public MixTopKeyboardButton[,] mtkb;

        public MixTopViewModel()
        { KeyCmd = new RelayCommand(KeyCmd_Execute); }

        /// <summary>
        /// Returns one of two text keys, swapped when FnAltSwap is on. AltText returns the other
        /// one, so the two labels always trade places together.
        /// </summary>
        public string FnText
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                    return "MT_Text5";
                else
                    return "MT_Text4";
            }
        }

        public string AltText
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                    return "MT_Text4";
                else
                    return "MT_Text5";
            }
        }

        /// <summary>
        /// Stored in the shared device config and not in this class. A change bumps
        /// NavigationViewModel's newTaskID, which is a separate counter from this class's
        /// newTaskID, and raises no property change.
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
                    ++NavigationViewModel.Instance.newTaskID;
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
                if (NavigationViewModel.Instance.devCfg.mtGradientSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.mtGradientSpeed = value;
                    ++NavigationViewModel.Instance.newTaskID;
                }
            }
        }

        public Visibility SelectorVisible
        {
            get
            {
                return _selectorVisible;
            }
            set
            {
                _selectorVisible = value;
                OnPropertyChanged(nameof(SelectorVisible));
            }
        }

        /// <summary>
        /// Writing this value pushes it to the key, row or grid chosen by MT_SingleState. Example:
        /// with state 2 and _curLedRow 3, every non-null mtkb[3, 0..14] gets IsActived. Any state
        /// other than 1, 2 or 5 only updates the backing field.
        /// </summary>
        public bool CurLedActiced
        {
            get
            {
                return _curLedActiced;
            }
            set
            {
                _curLedActiced = value;
                switch (MT_SingleState)
                {
                    case 1:
                        // State 1 has no null check, so it assumes a button exists at the selected
                        // position.
                        mtkb[_curLedRow, _curLedCol].IsActived = value;
                        break;

                    case 2:
                        for (int i = 0; i < 15; i++)
                        {
                            if (mtkb[_curLedRow, i] != null)
                                mtkb[_curLedRow, i].IsActived = value;
                        } 
                        break;
                    case 5:
                        // y walks the 15 columns and x the 5 rows, matching the [row, col] order
                        // of mtkb.
                        for (int y = 0; y < 15; y++)
                        {
                            for (int x = 0; x < 5; x++)
                            {
                                if (mtkb[x, y] != null)
                                    mtkb[x, y].IsActived = value;
                            }
                        }
                        break;
                    default:
                        break;
                }
                OnPropertyChanged(nameof(CurLedActiced));
                // Bumped on every write, even when the value is unchanged.
                newTaskID++;
            }
        }

        /// <summary>
        /// Same fan-out as CurLedActiced. The setter raises no property change, so the OneWay
        /// binding made in CurLed_SetBinding is not notified; the direct writes to mtkb are what
        /// update the buttons.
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
                switch (MT_SingleState)
                {
                    case 1:
                        mtkb[_curLedRow, _curLedCol].Mode = value;
                        break;

                    case 2:
                        for (int i = 0; i < 15; i++)
                        {
                            if (mtkb[_curLedRow, i] != null)
                                mtkb[_curLedRow, i].Mode = value;
                        }
                        break;
                    case 5:
                        for (int y = 0; y < 15; y++)
                        {
                            for (int x = 0; x < 5; x++)
                            {
                                if (mtkb[x, y] != null)
                                    mtkb[x, y].Mode = value;
                            }
                        }
                        break;
                    default:
                        break;
                }
                newTaskID++;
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
                // The comparison is by brush reference, so a new brush with the same colour still
                // counts as a change and fans out.
                if (_curLedColor != value)
                {
                    _curLedColor = value;
                    switch (MT_SingleState)
                    {
                        case 1:
                            mtkb[_curLedRow, _curLedCol].LedColor = value;
                            break;

                        case 2:
                            for (int i = 0; i < 15; i++)
                            {
                                if (mtkb[_curLedRow, i] != null)
                                    mtkb[_curLedRow, i].LedColor = value;
                            }
                            break;

                        case 5:
                            for (int y = 0; y < 15; y++)
                            {
                                for (int x = 0; x < 5; x++)
                                {
                                    if (mtkb[x, y] != null)
                                        mtkb[x, y].LedColor = value;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    OnPropertyChanged(nameof(CurLedColor));
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Reads and writes the alpha of the stored normally colour directly in mixTop.led, which
        /// is indexed [col, row]. No button shows it; PageThread_Proc sends it as byte 7 for
        /// NORMALLY keys.
        /// </summary>
        public byte CurLedA
        {
            get
            {
                return NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].normally.a;
            }
            set
            {
                // Only the current key's alpha is compared. In row or grid scope, the update is
                // skipped when that one key already holds the value, even if others differ.
                if (NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].normally.a != value)
                {
                    switch (MT_SingleState)
                    {
                        case 1:
                            NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].normally.a = value;
                            break;

                        case 2:
                            for (int i = 0; i < 15; i++)
                            {
                                // i runs over the 15 columns of the current row. There is no null
                                // check because mixTop.led is data and not a button grid.
                                NavigationViewModel.Instance.mixTop.led[i, _curLedRow].normally.a = value;
                            }
                            break;

                        case 5:
                            for (int y = 0; y < 15; y++)
                            {
                                for (int x = 0; x < 5; x++)
                                {
                                    // led[y, x] puts the column first, so y up to 14 and x up to 4
                                    // cover every entry.
                                    NavigationViewModel.Instance.mixTop.led[y, x].normally.a = value;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    OnPropertyChanged(nameof(CurLedA));
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Writing 0 is ignored, so the scope can never be cleared to 0. MTMem_Refresh sets it back
        /// to 1 after each reload.
        /// </summary>
        public byte MT_SingleState
        {
            get
            {
                return mt_singleState;
            }
            set
            {
                if (value == 0)
                    return;
                if (mt_singleState != value)
                {
                    mt_singleState = value;
                    OnPropertyChanged(nameof(MT_SingleState));
                }
            }
        }

        /// <summary>
        /// Reading returns true at most once per set and clears the flag. PageThread_Proc uses this
        /// read to take a reset exactly once.
        /// </summary>
        public bool CurLedReset
        {
            get
            {
                if(_curLedReset)
                {
                    _curLedReset = false;
                    return true;
                }
                return false;
            }
            // Resets the backing fields to active false, mode 1 and a 0xFF/0x00/0xFF brush without
            // raising property changes. Only IsActived is pushed to the buttons in scope; their
            // colour and mode are left as they are.
            set
            {
                // Set even when the value is false, and the field reset below runs either way.
                _curLedReset = value;
                _curLedActiced = false;
                _curLedMode = 1;
                _curLedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                switch (MT_SingleState)
                {
                    case 1:
                        mtkb[_curLedRow, _curLedCol].IsActived = false;
                        break;

                    case 2:
                        for (int i = 0; i < 15; i++)
                        {
                            if (mtkb[_curLedRow, i] != null)
                                mtkb[_curLedRow, i].IsActived = false;
                        }
                        break;
                    case 5:
                        for (int y = 0; y < 15; y++)
                        {
                            for (int x = 0; x < 5; x++)
                            {
                                if (mtkb[x, y] != null)
                                    mtkb[x, y].IsActived = false;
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
        /// For each property, the selected key's own value is copied into this view model first and
        /// only then bound. The binding therefore starts from the key's value and not a stale one.
        /// Because the setters fan out, in row or grid scope this copy also spreads the key's
        /// colour, mode and active flag to the other keys.
        /// </summary>
        private void CurLed_SetBinding()
        {
            CurLedColor = curLed.LedColor;
            curLed.SetBinding(MixTopKeyboardButton.LedColorProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath(nameof(CurLedColor)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            CurLedMode = curLed.Mode;
            curLed.SetBinding(MixTopKeyboardButton.ModeProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath(nameof(CurLedMode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            CurLedActiced = curLed.IsActived;
            curLed.SetBinding(MixTopKeyboardButton.IsActivedProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath(nameof(CurLedActiced)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }

        /// <summary>
        /// Whether LedColor is bound is taken as the sign that all three bindings exist. Clearing a
        /// binding drops the value it supplied, so each property is given the last view-model value
        /// again to keep what the key showed.
        /// </summary>
        public void CurLed_ClearBinding()
        {
            if (curLed == null)
                return;
            if (BindingOperations.IsDataBound(curLed, MixTopKeyboardButton.LedColorProperty))
            {
                BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.LedColorProperty);
                curLed.LedColor = CurLedColor;
                BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.ModeProperty);
                curLed.Mode = CurLedMode;
                BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.IsActivedProperty);
                curLed.IsActived = CurLedActiced;
            }
            // Runs even when no binding was found, so the key is always unchecked and deselected.
            curLed.IsChecked = false;
            curLed = null;
        }

        private RelayCommand _keyCmd;

        public RelayCommand KeyCmd { get => _keyCmd; set => _keyCmd = value; }

        /// <summary>
        /// Any open sub-page is closed first. The parameter must be a MixTopKeyboardButton, because
        /// its coordinates are read straight away. A previously selected key is replaced without
        /// CurLed_ClearBinding.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage != null)
                CurPage = null;
            curLed = parameter as MixTopKeyboardButton;
            _curLedCol = curLed.ColNum;
            _curLedRow = curLed.RowNum;
            SelectorVisible_Show();
        }

        /// <summary>
        /// Tears down in order: drop the key binding, hide the selector, close the sub-page and, if
        /// the page thread exists, reset mre and set oldTaskID to newTaskID. The whole grid is then
        /// written back to mixTop.led.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            CurLed_ClearBinding();
            SelectorVisible_Hide();
            CurPage = null;
            if (tPage != null)
            {
                mre.Reset();
                oldTaskID = newTaskID;
            }
            for (byte y = 0; y < 15; y++)
            {
                for (byte x = 0; x < 5; x++)
                {
                    if (mtkb[x, y] == null)
                        continue;
                    // A true IsActived is stored as 1, false as 0. The colour goes to normally or
                    // breath according to the button's mode, and GRADIENT keys keep their stored
                    // colours.
                    NavigationViewModel.Instance.mixTop.led[y, x].actived = Convert.ToByte(mtkb[x, y].IsActived);
                    NavigationViewModel.Instance.mixTop.led[y, x].mode = mtkb[x, y].Mode;
                    switch((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[y, x].mode)
                    {
                        case MT_MODE_CMD.NORMALLY:
                            NavigationViewModel.Instance.mixTop.led[y, x].normally.r = mtkb[x, y].LedColor.Color.R;
                            NavigationViewModel.Instance.mixTop.led[y, x].normally.g = mtkb[x, y].LedColor.Color.G;
                            NavigationViewModel.Instance.mixTop.led[y, x].normally.b = mtkb[x, y].LedColor.Color.B;
                            break;
                        case MT_MODE_CMD.BREATH:
                            NavigationViewModel.Instance.mixTop.led[y, x].breath.r = mtkb[x, y].LedColor.Color.R;
                            NavigationViewModel.Instance.mixTop.led[y, x].breath.g = mtkb[x, y].LedColor.Color.G;
                            NavigationViewModel.Instance.mixTop.led[y, x].breath.b = mtkb[x, y].LedColor.Color.B;
                            break;
                        case MT_MODE_CMD.GRADIENT:
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Each Grid child is placed at [RowNum, ColNum]. When two children share a position, the
        /// first one kept wins and later ones are ignored. Buttons are loaded from mixTop.led
        /// before OPEN starts the page thread.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            mtkb = new MixTopKeyboardButton[5, 15];
            foreach (var i in (parameter as System.Windows.Controls.Grid).Children)
            {
                if (mtkb[(i as MixTopKeyboardButton).RowNum, (i as MixTopKeyboardButton).ColNum] == null)
                    mtkb[(i as MixTopKeyboardButton).RowNum, (i as MixTopKeyboardButton).ColNum] = i as MixTopKeyboardButton;
            }

            MTMem_Refresh();

            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Fills every button from its mixTop.led entry, read at [ColNum, RowNum]. Any non-zero
        /// actived byte becomes true. The brush is rebuilt from the normally or breath colour,
        /// while GRADIENT and unknown modes keep the button's current brush. Used on load and after
        /// an import.
        /// </summary>
        void MTMem_Refresh()
        {
            foreach (var k in mtkb)
            {
                if (k != null)
                {
                    k.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mixTop.led[k.ColNum, k.RowNum].actived);
                    k.Mode = NavigationViewModel.Instance.mixTop.led[k.ColNum, k.RowNum].mode;
                    switch ((MT_MODE_CMD)k.Mode)
                    {
                        case MT_MODE_CMD.NORMALLY:
                            k.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[
                                k.ColNum, k.RowNum].normally.r,
                                NavigationViewModel.Instance.mixTop.led[k.ColNum, k.RowNum].normally.g,
                                NavigationViewModel.Instance.mixTop.led[k.ColNum, k.RowNum].normally.b));
                            break;
                        case MT_MODE_CMD.BREATH:
                            k.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[
                                k.ColNum, k.RowNum].breath.r,
                                NavigationViewModel.Instance.mixTop.led[k.ColNum, k.RowNum].breath.g,
                                NavigationViewModel.Instance.mixTop.led[k.ColNum, k.RowNum].breath.b));
                            break;
                        case MT_MODE_CMD.GRADIENT:
                            break;
                        default:
                            break;
                    }
                }
            }
            // Puts the edit scope back to single-key after every refresh.
            MT_SingleState = 1;
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string is parsed case-insensitively to MixTopPageCmd, so "open" and "OPEN"
            // match. A name outside the enum makes Enum.Parse throw.
            switch ((MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), (string)parameter, true))
            {
                case MixTopPageCmd.OPEN:
                    // The page thread is created only once, with 30 as its argument; later opens
                    // just call mre.Set again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    IsEnabled = true;
                    break;

                case MixTopPageCmd.NORMALLY:
                    // The key is first given its stored normally colour and made active, then
                    // bound. CurLed_SetBinding then copies these values into the CurLed*
                    // properties and bumps newTaskID.
                    curLed.Mode = (byte)MT_MODE_CMD.NORMALLY;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(
                        NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].normally.r,
                        NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].normally.g,
                        NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].normally.b)); 
                    curLed.IsActived = true;
                    CurLed_SetBinding();
                    CurPage = new Uri("/Keyboard/ID68/MT_Page_Normally.xaml", UriKind.Relative);
                    SelectorVisible_Hide();
                    break;

                case MixTopPageCmd.BREATH:
                    curLed.Mode = (byte)MT_MODE_CMD.BREATH;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(
                        NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].breath.r,
                        NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].breath.g,
                        NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].breath.b));
                    curLed.IsActived = true;
                    CurLed_SetBinding();
                    // BREATH opens the same page as NORMALLY. Only the mode and the source of the
                    // colour (breath instead of normally) differ.
                    CurPage = new Uri("/Keyboard/ID68/MT_Page_Normally.xaml", UriKind.Relative);
                    SelectorVisible_Hide();
                    break;

                case MixTopPageCmd.GRADIENT:
                    // No page is opened and no binding is made. The mode and active flag are
                    // pushed through the CurLed* setters so they reach the scope and bump
                    // newTaskID, then the sub-page is closed directly.
                    curLed.Mode = (byte)MT_MODE_CMD.GRADIENT;
                    curLed.IsActived = true;
                    CurLedMode = curLed.Mode;
                    CurLedActiced = curLed.IsActived;
                    PageCmd_Execute("SUB_CLOSE_OVER");
                    break;

                case MixTopPageCmd.RESET:
                    
                    // The reset flag, the field defaults and newTaskID are set here.
                    // PageThread_Proc later consumes the flag and rewrites the stored entry.
                    CurLedReset = true;
                    PageCmd.Execute("SUB_CLOSE_OVER");
                    break;

                case MixTopPageCmd.SELECTOR_RETURN:
                    SelectorVisible_Hide();
                    if (curLed == null)
                        break;
                    // Unchecks and forgets the key without touching its bindings.
                    curLed.IsChecked = false;
                    curLed = null;
                    break;

                case MixTopPageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    break;
                case MixTopPageCmd.EXPORT:
                    // temp is declared in this section. Switch sections share one scope, so IMPORT
                    // reuses it.
                    Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
                    sfd.Filter = "chk|*.chk";
                    var temp = sfd.ShowDialog();
                    if (temp == true)
                    {
                        // Writes the MT_M1 memory to the chosen file; nothing happens when the
                        // dialog is cancelled.
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.MT_M1, true, sfd.FileName);
                    }
                    break;
                case MixTopPageCmd.IMPORT:
                    // The window stays at a lowered EnabledLevel while importing. On cancel or a
                    // failed load it is raised again, but only if it is below zero. A successful
                    // import with a device leaves it lowered here.
                    MainWindowViewModel.Instance.EnabledLevel--;
                    Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
                    ofd.Filter = "chk|*.chk";
                    temp = ofd.ShowDialog();
                    if (temp == true)
                    {
                        if(NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.MT_M1, ofd.FileName) == false)
                        {
                            if(MainWindowViewModel.Instance.EnabledLevel < 0)
                                MainWindowViewModel.Instance.EnabledLevel++;
                            break;
                        }
                        // The buttons are refreshed from the loaded data, then a set command is
                        // queued to the device; with no device the level is raised again instead.
                        MTMem_Refresh();
                        // conn_index of -1 means there is no device. That is also the value
                        // PageThread_Proc checks before sending.
                        if (NavigationViewModel.Instance.conn_index != -1)
                            SendSetCmd_to_CurDevice();
                        else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            MainWindowViewModel.Instance.EnabledLevel++;
                    }
                    else
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            MainWindowViewModel.Instance.EnabledLevel++;
                    }
                    break;
                default:
                    break; ;
            }
        }

        private void SelectorVisible_Show()
        {
            if (SelectorVisible != Visibility.Visible)
                SelectorVisible = Visibility.Visible;
        }

        private void SelectorVisible_Hide()
        {
            if (SelectorVisible == Visibility.Visible)
                SelectorVisible = Visibility.Hidden;
        }

        /// <summary>
        /// Queues one packet into the current device's 512-slot ring: bytes 0 and 1 are 8, byte 2
        /// the command, byte 3 the column, byte 4 the row. Byte 5 is 0xFF for a reset, otherwise
        /// the active flag followed by mode and colour. Callers must check conn_index first,
        /// because the list is indexed with it directly.
        /// </summary>
        public void SendMTData(MT_Led led, byte row, byte col, bool is_reset, MT_CMD cmd)
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 8;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = col; 
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = row;
            if (is_reset)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0xFF;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = led.actived;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = led.mode;
                // The colour layout follows the mode stored at the current key, not led.mode. Both
                // callers pass that same entry, so the two agree.
                switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].mode)
                {
                    case MT_MODE_CMD.NORMALLY:
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = led.normally.a;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = led.normally.r;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = led.normally.g;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = led.normally.b;
                        break;
                    // Breath packets fill bytes 8 to 10 only; byte 7 is not written for them in
                    // this call.
                    case MT_MODE_CMD.BREATH:
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = led.breath.r;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = led.breath.g;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = led.breath.b;
                        break;
                    case MT_MODE_CMD.GRADIENT:
                        break;
                    default:
                        break;
                }
            }
            // Advances and wraps the write position. Example: writeAddr 511 becomes 512, then 0,
            // so the next packet overwrites slot 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Does nothing with no device. Otherwise it either resets the current key's stored entry
        /// and sends a reset packet, or stores the current CurLed* values and sends them. Only the
        /// current key's entry is written, even in row or grid scope; the wider scope reaches the
        /// device only through the command byte.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index == -1)
                return;
            // Reading CurLedReset clears the flag, so this branch runs once per reset request.
            if (CurLedReset == true)
            {
                NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].actived = 0;
                NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].mode = 1;
                // The stored defaults match the reset brush set in CurLedReset: alpha 0xFF, and
                // 0xFF, 0x00, 0xFF for both colour sets.
                NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].normally.a = 0xFF;
                NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].normally.r = 0xFF;
                NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].normally.g = 0x00;
                NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].normally.b = 0xFF;
                NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].breath.r = 0xFF;
                NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].breath.g = 0x00;
                NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].breath.b = 0xFF;
                SendMTData(NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow],
                    _curLedRow, _curLedCol, true, (MT_CMD)MT_SingleState);
                return;
            }
            else
            {
                NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].actived = Convert.ToByte(CurLedActiced);
                NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow].mode = CurLedMode;
                // The brush is a WPF object owned by the UI thread, so its colour is read inside
                // Dispatcher.Invoke. Invoke blocks until this is done, so the colour is stored
                // before SendMTData reads the entry.
                App.Current.Dispatcher.Invoke(() => {
                    // The brush is null until a colour has been set, and then no colour is stored,
                    // while actived and mode above are still saved.
                    if (CurLedColor == null)
                        return;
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
                        case MT_MODE_CMD.GRADIENT:
                            break;
                        default:
                            break;
                    }
                });
                SendMTData(NavigationViewModel.Instance.mixTop.led[_curLedCol, _curLedRow],
                    _curLedRow, _curLedCol, false, (MT_CMD)MT_SingleState);
            }
        }

        /// <summary>
        /// Queues a three-byte packet (8, 8, 7) with the same header and ring wrap as SendMTData.
        /// IMPORT uses it after loading new data.
        /// </summary>
        void SendSetCmd_to_CurDevice()
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 7;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
