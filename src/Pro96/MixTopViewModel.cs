/*
 * Edits per-key lighting on a grid of 6 rows by 18 columns. LoadedCmd_Execute fills mtkb from
 * NavigationViewModel.Instance.mixTop.led and opens the page, and KeyCmd_Execute selects a key.
 * PageCmd_Execute then applies a mode and binds that key to the CurLed* properties, so edits on
 * the colour page show on the key. Each CurLed* setter spreads its value over the keys chosen by
 * MixTopRegion and increments newTaskID. PageThread_Proc writes the selected key's state as one
 * record into the connected device's send buffer, and UnloadedCmd_Execute copies every key's state
 * back into the led table. Note that mtkb is indexed [row, column] while led is indexed [column,
 * row].
 */
using Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.Pro96
{
    public class MixTopViewModel : ViewModelBase
    {
        private static MixTopViewModel _instance;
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
            set
            {
                _instance = value;
            }
        }

        public MixTopViewModel()
        {
            KeyCmd = new RelayCommand(new Action<object>(KeyCmd_Execute));
        }

        /// <summary>
        /// The two margins swap places depending on the last character of RomVer. If RomVer ends in
        /// "1", FnMargin is (481,182) and AltMargin is (528,182); for any other ending they are
        /// reversed.
        /// </summary>
        private Thickness _functionMargin = new Thickness(481, 182, 0, 0);
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "1")
                {
                    return _functionMargin;
                }

                return _AltMargin;
            }
        }

        private Thickness _AltMargin = new Thickness(528, 182, 0, 0);
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "1")
                {
                    return _AltMargin;
                }

                return _functionMargin;
            }
        }



        /// <summary>
        /// The key picked by KeyCmd_Execute, or null when no key is selected. X and Y hold its
        /// column and row, and those stay set after curLed is cleared.
        /// </summary>
        public MixTopKeyboardButton curLed;
        byte X;
        byte Y;
        private bool _currentLedEnabled = false;
        private byte _currentLedMode;
        private SolidColorBrush _currentLedColor;
        private Visibility _selector_visible = Visibility.Hidden;
        /// <summary>
        /// Indexed [row, column] with 6 rows and 18 columns. A slot stays null where the grid has
        /// no key, which is why every loop over it checks for null.
        /// </summary>
        public MixTopKeyboardButton[,] mtkb;
        /// <summary>
        /// The region code that the CurLed* setters use: 1 means the selected key, 2 means its row,
        /// 5 means the whole grid.
        /// </summary>
        private byte _ledRegion = 1;
        /// <summary>
        /// A one-shot reset flag: the CurLedReset getter returns true once and then clears it.
        /// </summary>
        private bool _ResetCurLed = false;
        /// <summary>
        /// Reads and writes the shared device configuration directly. A change increments
        /// NavigationViewModel's newTaskID, but the value is skipped when it is unchanged and no
        /// property-changed event is raised.
        /// </summary>
        public byte MT_BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.mtBreathSpeed;
            }
            set
            {
                if(NavigationViewModel.Instance.devCfg.mtBreathSpeed != value)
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
                if(NavigationViewModel.Instance.devCfg.mtGradientSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.mtGradientSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        public Visibility SelectorVisible
        {
            get
            {
                return _selector_visible;
            }
            set
            {
                _selector_visible = value;
                OnPropertyChanged("SelectorVisible");
            }
        }
        /// <summary>
        /// Region 2 applies the value across row Y except the key at row 3, column 12, which is
        /// treated as part of row 0. For example, with Y = 0 the 18 slots of row 0 and key (3,12)
        /// change; with Y = 3 every key of row 3 changes except column 12. Region 5 covers all 6×18
        /// slots. Any other region only stores the value.
        /// </summary>
        public bool CurLedActiced
        {
            get
            {
                return _currentLedEnabled;
            }
            set
            {
                _currentLedEnabled = value;
                switch (MixTopRegion)
                {
                    case 0x01:
                        mtkb[Y, X].IsActived = value;
                        break;
                    case 0x02:
                        for (uint k = 0; k < 18; k++)
                        {
                            if (Y == 3 && k == 12)
                                continue;
                            if (mtkb[Y, k] != null)
                            {
                                mtkb[Y, k].IsActived = value;
                            }
                        }
                        if (Y == 0)
                        {
                            mtkb[3, 12].IsActived = value;
                        }
                        break;
                    case 0x05:
                        for(uint j = 0; j < 18; j ++)
                        {
                            for (uint i = 0; i < 6; i ++)
                            {
                                if(mtkb[i,j] != null)
                                {
                                    mtkb[i, j].IsActived = value;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
                
                // Notifies the bound key and increments newTaskID, even when the value has not
                // changed.
                OnPropertyChanged("CurLedActiced");
                newTaskID++;
            }
        }
        /// <summary>
        /// Spreads the mode over the same keys as CurLedActiced, following the same rule for key
        /// (3,12). This setter raises no property-changed event, so a key bound to CurLedMode only
        /// sees the mode that was set through this path.
        /// </summary>
        public byte CurLedMode
        {
            get
            {
                return _currentLedMode;
            }
            set
            {
                _currentLedMode = value;
                switch (MixTopRegion)
                {
                    case 0x01:
                        mtkb[Y, X].Mode = value;
                        break;
                    case 0x02:
                        for (uint k = 0; k < 18; k++)
                        {
                            if (mtkb[Y, k] != null)
                            {
                                if (Y == 3 && k == 12)
                                    continue;
                                mtkb[Y, k].Mode = value;
                            }
                        }
                        if (Y == 0)
                        {
                            mtkb[3, 12].Mode = value;
                        }
                        break;
                    case 0x05:
                        for (uint j = 0; j < 18; j++)
                        {
                            for (uint i = 0; i < 6; i++)
                            {
                                if (mtkb[i, j] != null)
                                {
                                    mtkb[i, j].Mode = value;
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
        /// Spreading and notification happen only when a different brush instance arrives.
        /// Assigning the same brush again does not increment newTaskID.
        /// </summary>
        public SolidColorBrush CurLedColor
        {
            get
            {
                return _currentLedColor;
            }
            set
            {
                if (_currentLedColor != value)
                {
                    _currentLedColor = value;
                    switch (MixTopRegion)
                    {
                        case 0x01:
                            mtkb[Y, X].LedColor = value;
                            break;
                        case 0x02:
                            for (uint k = 0; k < 18; k++)
                            {
                                if (Y == 3 && k == 12)
                                    continue;
                                if (mtkb[Y, k] != null)
                                {
                                    mtkb[Y, k].LedColor = value;
                                }
                            }
                            if (Y == 0)
                            {
                                mtkb[3, 12].LedColor = value;
                            }
                            break;
                        case 0x05:
                            for (uint j = 0; j < 18; j++)
                            {
                                for (uint i = 0; i < 6; i++)
                                {
                                    if (mtkb[i, j] != null)
                                    {
                                        mtkb[i, j].LedColor = value;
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
        /// A value of zero is ignored, and so is the value already set, so setting the region twice
        /// raises only one notification.
        /// </summary>
        public byte MixTopRegion
        {
            get
            {
                return _ledRegion;
            }
            set
            {
                if (value != 0 && _ledRegion != value)
                {
                    _ledRegion = value;
                    OnPropertyChanged("MixTopRegion");
                }
            }
        }
        /// <summary>
        /// Setting this to true turns the current settings into the defaults: off, mode 1, and
        /// colour RGB(255,0,255). Only IsActived is pushed to the region's keys, using the same row
        /// and (3,12) rule as the other setters. The flag is then consumed by the next read in
        /// PageThread_Proc.
        /// </summary>
        public bool CurLedReset
        {
            get
            {
                if (_ResetCurLed)
                {
                    _ResetCurLed = false;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                _ResetCurLed = value;
                // The backing fields are written directly, so no CurLed* setter runs and no
                // property-changed event goes to bound keys here.
                _currentLedEnabled = false;
                _currentLedMode = 1;
                _currentLedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                switch (MixTopRegion)
                {
                    case 0x01:
                        mtkb[Y, X].IsActived = false;
                        break;
                    case 0x02:
                        for (uint k = 0; k < 18; k++)
                        {
                            if (Y == 3 && k == 12)
                                continue;
                            if (mtkb[Y, k] != null)
                            {
                                mtkb[Y, k].IsActived = false;
                            }
                        }
                        if (Y == 0)
                        {
                            mtkb[3, 12].IsActived = false;
                        }
                        break;
                    case 0x05:
                        for (uint j = 0; j < 18; j++)
                        {
                            for (uint i = 0; i < 6; i++)
                            {
                                if (mtkb[i, j] != null)
                                {
                                    mtkb[i, j].IsActived = false;
                                }
                            }
                        }
                        break;
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// Each property is first seeded from the key's own value and only then bound one-way to
        /// the key. This means the binding starts from the key's value instead of leftovers from a
        /// previously selected key. Seeding through the setters also spreads the value over the
        /// current region and increments newTaskID.
        /// </summary>
        void Main_Binding()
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
        /// Clearing a binding drops the bound value, so each property is written back locally right
        /// after its binding is removed. Without that write the key would lose the edited colour,
        /// mode or on/off state. The key is then unchecked and deselected. Nothing happens when no
        /// key is selected.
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

        //KeyCmd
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
        /// <summary>
        /// Closes any open sub-page and switches the selection to the key passed as parameter. The
        /// new key's column and row go into X and Y, which every later step uses, and then the mode
        /// selector is shown.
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
            X = curLed.ColNum;
            Y = curLed.RowNum;
            Selector_Visible();
        }

        /// <summary>
        /// Releases the selection, hides the selector and the sub-page, and pauses the page
        /// thread's work by resetting mre and setting oldTaskID to newTaskID. After that, every key
        /// is written into the led table.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            CurLed_ClearBinding();
            Selector_InVisible();
            CurPage = null;
            if (tPage != null)
            {
                mre.Reset();
                oldTaskID = newTaskID;
            }
            for (uint j = 0; j < 18; j++)
            {
                for (uint i = 0; i < 6; i++)
                {
                    if (mtkb[i, j] != null)
                    {
                        // Note the swapped indices: grid slot [row i, column j] goes to led[j, i].
                        // The colour is saved only into the slot that matches the key's mode, so
                        // keys in any other mode keep the colours already stored in the led table.
                        NavigationViewModel.Instance.mixTop.led[j, i].actived = Convert.ToByte(mtkb[i, j].IsActived);
                        NavigationViewModel.Instance.mixTop.led[j, i].mode = mtkb[i, j].Mode;
                        switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[j, i].mode)
                        {
                            case MT_MODE_CMD.NORMALLY:
                                NavigationViewModel.Instance.mixTop.led[j, i].normally.r = mtkb[i, j].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[j, i].normally.g = mtkb[i, j].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[j, i].normally.b = mtkb[i, j].LedColor.Color.B;
                                break;
                            case MT_MODE_CMD.BREATH:
                                NavigationViewModel.Instance.mixTop.led[j, i].breath.r = mtkb[i, j].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[j, i].breath.g = mtkb[i, j].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[j, i].breath.b = mtkb[i, j].LedColor.Color.B;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the key grid from the Grid passed as parameter, whose children must all be
        /// MixTopKeyboardButton because the foreach casts each one. If two children share a
        /// position, the first one found stays in mtkb, but every child is still loaded from the
        /// led table.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            mtkb = new MixTopKeyboardButton[6, 18];
            foreach (MixTopKeyboardButton kb in (parameter as Grid).Children)
            {
                if (mtkb[kb.RowNum, kb.ColNum] == null)
                {
                    mtkb[kb.RowNum, kb.ColNum] = kb;
                }
                // The key state is read from led[column, row]. The colour is read only for the
                // normally and breath modes; keys in other modes keep the brush they already have.
                kb.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mixTop.led[kb.ColNum, kb.RowNum].actived);
                kb.Mode = NavigationViewModel.Instance.mixTop.led[kb.ColNum, kb.RowNum].mode;
                switch ((MT_MODE_CMD)kb.Mode)
                {
                    case MT_MODE_CMD.NORMALLY:
                        kb.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixTop.led[kb.ColNum, kb.RowNum].normally.r,
                                                                                        NavigationViewModel.Instance.mixTop.led[kb.ColNum, kb.RowNum].normally.g,
                                                                                        NavigationViewModel.Instance.mixTop.led[kb.ColNum, kb.RowNum].normally.b));
                        break;
                    case MT_MODE_CMD.BREATH:
                        kb.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixTop.led[kb.ColNum, kb.RowNum].breath.r,
                                                                                        NavigationViewModel.Instance.mixTop.led[kb.ColNum, kb.RowNum].breath.g,
                                                                                        NavigationViewModel.Instance.mixTop.led[kb.ColNum, kb.RowNum].breath.b));
                        break;
                    default:
                        break;
                }
            }
            
            // Each load starts with single-key editing, then runs OPEN so the page thread is
            // created and released.
            MixTopRegion = 0x01;
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // A name that matches no MixTopPageCmd value makes Enum.Parse throw ArgumentException.
            // The match ignores case.
            MixTopPageCmd cmd = (MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MixTopPageCmd.OPEN:
                    // The page thread is created once with PageThreadInit(30) and reused on later
                    // opens; mre.Set lets it continue after an earlier unload reset it.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();

                    IsEnabled = true;
                    break;
                case MixTopPageCmd.NORMALLY:

                    // NORMALLY and BREATH both need a selected key. They set the key's mode, load
                    // the colour stored for that mode at led[X, Y], switch the key on, bind it to
                    // the CurLed* properties and open the same colour page.
                    curLed.Mode = (byte)MT_MODE_CMD.NORMALLY;
                    curLed.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixTop.led[X, Y].normally.r,
                                                                                        NavigationViewModel.Instance.mixTop.led[X, Y].normally.g,
                                                                                        NavigationViewModel.Instance.mixTop.led[X, Y].normally.b));
                    curLed.IsActived = true;
                    Main_Binding();
                    CurPage = new Uri(@"Keyboard/Pro96/MixTop/Views/MixTop_Normally.xaml", UriKind.Relative);
                    Selector_InVisible();
                    break;
                case MixTopPageCmd.BREATH:

                    curLed.Mode = (byte)MT_MODE_CMD.BREATH;
                    curLed.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixTop.led[X, Y].breath.r,
                                                                                        NavigationViewModel.Instance.mixTop.led[X, Y].breath.g,
                                                                                        NavigationViewModel.Instance.mixTop.led[X, Y].breath.b));
                    curLed.IsActived = true;
                    Main_Binding();
                    CurPage = new Uri(@"Keyboard/Pro96/MixTop/Views/MixTop_Normally.xaml", UriKind.Relative);
                    Selector_InVisible();
                    break;
                case MixTopPageCmd.GRADIENT:
                    // Gradient mode has no colour to pick, so no binding or colour page is used.
                    // The mode and on state are pushed straight through the CurLed* setters, which
                    // also spread them over the current region, and then the sub-page is closed.
                    curLed.Mode = (byte)MT_MODE_CMD.GRADIENT;
                    curLed.IsActived = true;
                    CurLedMode = curLed.Mode;
                    CurLedActiced = curLed.IsActived;
                    PageCmd_Execute("SUB_CLOSE_OVER");
                    break;
                case MixTopPageCmd.RESET:
                    //reset current led
                    CurLedReset = true;
                    PageCmd.Execute("SUB_CLOSE_OVER");
                    break;
                case MixTopPageCmd.SELECTOR_RETURN:
                    // Only hides the selector and drops the selection; this path does not touch
                    // any binding that exists.
                    Selector_InVisible();
                    if (curLed != null)
                    {
                        curLed.IsChecked = false;
                        curLed = null;
                    }
                    break;
                case MixTopPageCmd.SUB_CLOSE:
                    break;
                case MixTopPageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Both helpers change SelectorVisible only on a real transition, so repeated calls raise
        /// no extra notifications.
        /// </summary>
        void Selector_Visible()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        void Selector_InVisible()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Nothing is written while no device is connected, which is when conn_index is -1.
        /// Otherwise one record is written into row writeAddr of the connection's send buffer.
        /// Bytes 0 and 1 hold the fixed 0x08 values, byte 2 is column X, byte 3 is row Y, byte 4 is
        /// the region, byte 5 is 0xff for reset or 1/0 for on/off, byte 6 is the mode, and bytes 7
        /// to 9 hold R, G and B.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index == -1)
            {
                return;
            }
            // Only the selected key's led entry is updated here, even when the region is a row or
            // the whole grid; the region itself reaches the device through byte 4.
            NavigationViewModel.Instance.mixTop.led[X, Y].actived = Convert.ToByte(CurLedActiced);
            NavigationViewModel.Instance.mixTop.led[X, Y].mode = CurLedMode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = X;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Y;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = MixTopRegion;
            // Reading CurLedReset clears its flag, so a reset request produces exactly one reset
            // record. The stored defaults here match those set in the CurLedReset setter: off,
            // mode 1, and RGB(255,0,255) for both colour slots. A reset record stops at byte 5.
            if (CurLedReset)
            {
                NavigationViewModel.Instance.mixTop.led[X, Y].actived = 0;
                NavigationViewModel.Instance.mixTop.led[X, Y].mode = 1;
                NavigationViewModel.Instance.mixTop.led[X, Y].normally.r = 255;
                NavigationViewModel.Instance.mixTop.led[X, Y].normally.g = 0;
                NavigationViewModel.Instance.mixTop.led[X, Y].normally.b = 255;
                NavigationViewModel.Instance.mixTop.led[X, Y].breath.r = 255;
                NavigationViewModel.Instance.mixTop.led[X, Y].breath.g = 0;
                NavigationViewModel.Instance.mixTop.led[X, Y].breath.b = 255;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0xff;
            }
            else
            {
                if (CurLedActiced)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0x01;
                }
                else
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0x00;
                }

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = CurLedMode;
                // The brush is read through the UI dispatcher because a SolidColorBrush created on
                // the UI thread and not frozen can only be accessed on that thread. The colour is
                // stored into the normally or breath slot chosen by the mode just written. With no
                // brush set, bytes 7 to 9 are left as they were.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (CurLedColor != null)
                    {
                        switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[X, Y].mode)
                        {
                            case MT_MODE_CMD.NORMALLY:
                                NavigationViewModel.Instance.mixTop.led[X, Y].normally.r = CurLedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[X, Y].normally.g = CurLedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[X, Y].normally.b = CurLedColor.Color.B;
                                break;
                            case MT_MODE_CMD.BREATH:
                                NavigationViewModel.Instance.mixTop.led[X, Y].breath.r = CurLedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[X, Y].breath.g = CurLedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[X, Y].breath.b = CurLedColor.Color.B;
                                break;
                            default:
                                break;
                        }
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = CurLedColor.Color.R;

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = CurLedColor.Color.G;

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = CurLedColor.Color.B;
                    }
                });
            }

            // Moves to the next record, wrapping at 512 rows: when writeAddr is 511 it becomes 512
            // and then 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
