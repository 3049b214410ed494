/*
 * Backs a 5-row by 14-column grid of keyboard LED buttons: on load it collects the buttons from a
 * Grid and fills them from the shared LED model in NavigationViewModel.Instance.mixTop, and on
 * unload it copies their state back. Clicking a key opens a selector, and choosing a mode binds
 * that key one-way to the CurLed* properties. Their setters fan each change out to one key, its
 * row or every key, depending on MT_SingleState, and bump newTaskID. PageThread_Proc copies the
 * current key's settings into the model and queues a HID record in the connected device's 512-slot
 * circular send buffer. The two grids use opposite index orders: buttons are [row, col] and the
 * model is [col, row].
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.IO;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.Mix64
{
    /// <summary>
    /// Overrides the page-command, load/unload and page-thread hooks of ViewModelBase, and uses its
    /// CurPage, PageCmd, tPage, mre, IsEnabled and task-ID members.
    /// </summary>
    public class MixTopViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing store for Instance; it stays null until the first read.
        /// </summary>
        private static MixTopViewModel single = null;
        /// <summary>
        /// Created lazily on the first get. The setter lets callers replace the shared instance; if
        /// it is set to null, the next get builds a fresh one.
        /// </summary>
        public static MixTopViewModel Instance      //单例模式 实例化对象
        {
            get
            {
                if (single == null)    //第一次实例化的时候才会判断这里
                {
                    single = new MixTopViewModel();
                }
                return single;
            }
            set
            {
                single = value;
            }
        }
        /// <summary>
        /// Button lookup filled by LoadedCmd_Execute, indexed [row, col] with 5 rows and 14
        /// columns. Positions with no button stay null, which is why the fan-out loops check for
        /// null.
        /// </summary>
        public MixTopKeyboardButton[,] mtkb;
        /// <summary>
        /// Button whose selector is open; KeyCmd_Execute sets it, and SELECTOR_RETURN or
        /// CurLed_ClearBinding clears it.
        /// </summary>
        public MixTopKeyboardButton curLed;
        /// <summary>
        /// The row and column of curLed are cached separately so the page thread and the fan-out
        /// setters can still address the key after curLed has been set back to null.
        /// </summary>
        byte curLed_colNum;
        byte curLed_rowNum;
        /// <summary>
        /// Backing values for the panel-facing CurLed* properties; each setter writes its field and
        /// pushes the value into the buttons in scope.
        /// </summary>
        bool _curLedActiced;
        byte _curLedMode;
        System.Windows.Media.SolidColorBrush _curLedColor;
        bool _curLedReset;

        /// <summary>
        /// Only wires KeyCmd. The button table does not exist until LoadedCmd_Execute runs, so the
        /// CurLed* setters must not be used before that.
        /// </summary>
        public MixTopViewModel()
        {
            KeyCmd = new Helpers.RelayCommand(new Action<object>(KeyCmd_Execute));
        }

        /// <summary>
        /// Caption for the Fn key; it reads "Alt" when FnAltSwap is on, mirroring AltText so the
        /// two keys trade captions.
        /// </summary>
        public string FnText
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                    return "Alt";
                else
                    return "Fn";
            }
        }
        public string AltText
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                    return "Fn";
                else
                    return "Alt";
            }
        }
        /// <summary>
        /// Writes straight through to the device config and bumps NavigationViewModel's own task
        /// counter, not this view model's newTaskID. Equal values are ignored, so a no-op queues
        /// nothing. No change notification is raised.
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
        /// Same write-through as MT_BreathSpeed, applied to the gradient speed.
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

        private Visibility _selectorVisible = Visibility.Hidden;
        /// <summary>
        /// Shows or hides the selector. The setter raises PropertyChanged even for an unchanged
        /// value, which SelectorPageShow and SelectorPageHide avoid by checking first.
        /// </summary>
        public Visibility SelectorVisible
        {
            get { return _selectorVisible; }
            set
            {
                _selectorVisible = value;
                OnPropertyChanged("SelectorVisible");
            }
        }
        /// <summary>
        /// The setter fans the value out by MT_SingleState: 1 changes only the current key, 2 every
        /// button in the current key's row (columns 0 to 13), and 5 every button in the grid. Any
        /// other state changes only the stored field. Each set then notifies and bumps newTaskID,
        /// even if the value is unchanged.
        /// </summary>
        public bool CurLedActiced
        {
            get { return _curLedActiced; }
            set
            {
                _curLedActiced = value;
                switch (MT_SingleState)
                {
                    case 1:
                        // State 1 has no null check; it relies on the cached row and column naming
                        // a real button, which holds when they were taken from a clicked button.
                        mtkb[curLed_rowNum, curLed_colNum].IsActived = value;
                        break;
                    case 2:
                        for (uint i = 0; i < 14; i++)
                        {
                            if (mtkb[curLed_rowNum, i] != null)
                            {
                                mtkb[curLed_rowNum, i].IsActived = value;
                            }
                        }
                        break;
                    case 5:
                        for (uint i = 0; i < 14; i++)
                        {
                            for (uint j = 0; j < 5; j++)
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
                // Every change bumps newTaskID; UnloadedCmd_Execute later copies it into
                // oldTaskID.
                newTaskID++;
            }
        }
        /// <summary>
        /// Same scope fan-out as CurLedActiced, for the LED mode byte. It bumps newTaskID on every
        /// set and raises no change notification of its own.
        /// </summary>
        public byte CurLedMode
        {
            get { return _curLedMode; }
            set
            {
                _curLedMode = value;
                switch (MT_SingleState)
                {
                    case 1:
                        mtkb[curLed_rowNum, curLed_colNum].Mode = value;
                        break;
                    case 2:
                        for (uint i = 0; i < 14; i++)
                        {
                            if (mtkb[curLed_rowNum, i] != null)
                            {
                                mtkb[curLed_rowNum, i].Mode = value;
                            }
                        }
                        break;
                    case 5:
                        for (uint i = 0; i < 14; i++)
                        {
                            for (uint j = 0; j < 5; j++)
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
        /// Assigning the same brush instance is ignored: no fan-out, no notification and no
        /// newTaskID bump. The comparison is by reference, so a new brush with an identical color
        /// still counts as a change.
        /// </summary>
        public System.Windows.Media.SolidColorBrush CurLedColor
        {
            get { return _curLedColor; }
            set
            {
                if (_curLedColor != value)
                {
                    _curLedColor = value;
                    switch (MT_SingleState)
                    {
                        case 1:
                            mtkb[curLed_rowNum, curLed_colNum].LedColor = value;
                            break;
                        case 2:
                            for (uint i = 0; i < 14; i++)
                            {
                                if (mtkb[curLed_rowNum, i] != null)
                                {
                                    mtkb[curLed_rowNum, i].LedColor = value;
                                }
                            }
                            break;
                        case 5:
                            for (uint i = 0; i < 14; i++)
                            {
                                for (uint j = 0; j < 5; j++)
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
                    OnPropertyChanged("CurLedColor");
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Alpha of the current key's steady-mode color, read and written directly in the shared
        /// model, indexed [col, row], rather than through the buttons. The row and whole-grid loops
        /// write every index pair without null checks; for example, state 2 on row 3 writes
        /// led[0..13, 3].
        /// </summary>
        public byte CurLedA
        {
            get { return (NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].normally.a); }
            set
            {
                // The comparison looks only at the current key, so in state 2 or 5 a value equal
                // to that key's alpha skips the write for every other key as well.
                if (NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].normally.a != value)
                {
                    switch (MT_SingleState)
                    {
                        case 1:
                            NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].normally.a = value;
                            break;
                        case 2:
                            for (uint i = 0; i < 14; i++)
                            {
                                NavigationViewModel.Instance.mixTop.led[i, curLed_rowNum].normally.a = value;
                            }
                            break;
                        case 5:
                            for (uint i = 0; i < 14; i++)
                            {
                                for (uint j = 0; j < 5; j++)
                                {
                                    NavigationViewModel.Instance.mixTop.led[i, j].normally.a = value;
                                }
                            }
                            break;
                        default:

                            break;
                    }
                    OnPropertyChanged("CurLedA");
                    newTaskID++;
                }
            }
        }

        private byte _mt_SingleState = 1;
        /// <summary>
        /// Scope selector for the fan-out setters. A value of 0 is rejected and the old value kept,
        /// and a repeated value raises no notification. PageThread_Proc also casts this byte to
        /// MT_CMD as the command byte of each record it sends.
        /// </summary>
        public byte MT_SingleState
        {
            get { return _mt_SingleState; }
            set
            {
                if (value != 0)
                {
                    if (_mt_SingleState != value)
                    {
                        _mt_SingleState = value;
                        OnPropertyChanged("MT_SingleState");
                    }
                }
            }
        }

        /// <summary>
        /// The getter is read-once: a true reading clears the flag. A reset request is therefore
        /// consumed by the first read, which in PageThread_Proc sends one reset record; later
        /// passes fall back to normal updates.
        /// </summary>
        public bool CurLedReset
        {
            get
            {
                if (_curLedReset)
                {
                    _curLedReset = false;
                    return true;
                }
                return false;
            }
            set
            {
                // Assigning either true or false deactivates the in-scope buttons on screen; only
                // the stored flag differs.
                _curLedReset = value;
                switch (MT_SingleState)
                {
                    case 1:
                        mtkb[curLed_rowNum, curLed_colNum].IsActived = false;
                        break;
                    case 2:
                        for (uint i = 0; i < 14; i++)
                        {
                            if (mtkb[curLed_rowNum, i] != null)
                            {
                                mtkb[curLed_rowNum, i].IsActived = false;
                            }
                        }
                        break;
                    case 5:
                        for (uint i = 0; i < 14; i++)
                        {
                            for (uint j = 0; j < 5; j++)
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

        /// <summary>
        /// Seeds each CurLed* property from curLed before binding, so the first fan-out writes the
        /// button's own values rather than stale panel values. Binding first would immediately
        /// overwrite the button with the old CurLed* values. With MT_SingleState 2 or 5, the
        /// seeding also copies curLed's color, mode and active flag to its row or to the whole
        /// grid.
        /// </summary>
        private void FocusLed_SetBinding()
        {
            CurLedColor = curLed.LedColor;
            curLed.SetBinding(MixTopKeyboardButton.LedColorProperty, new Binding()
            {
                Source = this,
                Path = new System.Windows.PropertyPath("CurLedColor"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });

            CurLedMode = curLed.Mode;
            curLed.SetBinding(MixTopKeyboardButton.ModeProperty, new Binding()
            {
                Source = this,
                Path = new System.Windows.PropertyPath("CurLedMode"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            CurLedActiced = curLed.IsActived;
            curLed.SetBinding(MixTopKeyboardButton.IsActivedProperty, new Binding()
            {
                Source = this,
                Path = new System.Windows.PropertyPath("CurLedActiced"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }

        /// <summary>
        /// Detaches curLed from the panel. ClearBinding removes the binding that held the local
        /// value, so the property would fall back to its default. Writing the CurLed* value back
        /// afterwards keeps what the key showed.
        /// </summary>
        public void CurLed_ClearBinding()
        {
            if (curLed != null)
            {
                BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.LedColorProperty);
                curLed.LedColor = (CurLedColor);

                BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.ModeProperty);
                curLed.Mode = (CurLedMode);

                BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.IsActivedProperty);
                curLed.IsActived = (CurLedActiced);

                // Unchecks the button and drops the reference; the cached row and column stay set.
                curLed.IsChecked = false;
                curLed = null;
            }
        }
        private Helpers.RelayCommand _keyCmd;
        /// <summary>
        /// Command whose parameter is expected to be a MixTopKeyboardButton; KeyCmd_Execute handles
        /// it.
        /// </summary>
        public Helpers.RelayCommand KeyCmd
        {
            get { return _keyCmd; }
            set
            {
                _keyCmd = value;
            }
        }
        public void KeyCmd_Execute(object parameter)
        {
            // Closes any open sub-page before switching to the new key.
            if (this.CurPage != null)
            {
                this.CurPage = null;
            }
            // The parameter must be a MixTopKeyboardButton; otherwise the as-cast yields null and
            // reading ColNum on the next line throws.
            curLed = parameter as MixTopKeyboardButton;

            curLed_colNum = curLed.ColNum;
            curLed_rowNum = curLed.RowNum;

            SelectorPageShow();
        }

        /// <summary>
        /// Teardown order: unbind the open key first so its values stay as local values, hide the
        /// selector and sub-page, handle the page thread, then copy every button back into the
        /// model.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            CurLed_ClearBinding();
            SelectorPageHide();
            CurPage = null;
            // Runs only when a page thread exists. mre is reset here and set again by the OPEN
            // command, and oldTaskID is aligned with newTaskID.
            if (tPage != null)
            {
                mre.Reset();
                oldTaskID = newTaskID;
            }

            // Copies the buttons back into the model. The indexes are swapped: mtkb[j, i] is row
            // j, column i, while model led[i, j] is column i, row j. The color goes to the
            // normally or breath slot matching the button's mode; any other mode stores only
            // actived and mode, and alpha is never touched here.
            for (uint i = 0; i < 14; i++)
            {
                for (uint j = 0; j < 5; j++)
                {
                    if (mtkb[j, i] != null)
                    {
                        // Convert.ToByte maps true to 1 and false to 0.
                        NavigationViewModel.Instance.mixTop.led[i, j].actived = (Convert.ToByte(mtkb[j, i].IsActived));
                        NavigationViewModel.Instance.mixTop.led[i, j].mode = (mtkb[j, i].Mode);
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

        /// <summary>
        /// Builds the [row, col] button table from the Grid's children. Every child is cast to
        /// MixTopKeyboardButton, so any other child type throws InvalidCastException, and a RowNum
        /// above 4 or ColNum above 13 throws IndexOutOfRangeException. When two buttons claim one
        /// position, the first one in Children wins.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            mtkb = new MixTopKeyboardButton[5, 14];
            foreach (MixTopKeyboardButton kb in (parameter as Grid).Children)
            {
                if (mtkb[kb.RowNum, kb.ColNum] == null)
                {
                    mtkb[kb.RowNum, kb.ColNum] = kb;
                }
            }
            // Loads model values into the buttons before OPEN enables the page.
            MtkbLedInfo_Init();
            //全部页面回归普通页面
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Reverse of the copy in UnloadedCmd_Execute: each button reads actived, mode and the
        /// color slot for its mode from model led[col, row]. For any mode other than steady or
        /// breathing, the button keeps whatever LedColor it already had.
        /// </summary>
        void MtkbLedInfo_Init()
        {
            MixTopKeyboardButton[,] array = mtkb;
            // The bounds are 4 and 13 for the 5 by 14 table; the loop visits row by row and skips
            // empty positions.
            int upper0 = array.GetUpperBound(0);
            int upper1 = array.GetUpperBound(1);
            for (int i = array.GetLowerBound(0); i <= upper0; i++)
            {
                for (int j = array.GetLowerBound(1); j <= upper1; j++)
                {
                    MixTopKeyboardButton btn = array[i, j];
                    if (btn != null)
                    {
                        // Any nonzero actived byte maps to true.
                        btn.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mixTop.led[btn.ColNum, btn.RowNum].actived);
                        btn.Mode = NavigationViewModel.Instance.mixTop.led[btn.ColNum, btn.RowNum].mode;
                        switch ((MT_MODE_CMD)btn.Mode)
                        {
                            case MT_MODE_CMD.NORMALLY:
                                btn.LedColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixTop.led[btn.ColNum, btn.RowNum].normally.r,
                            NavigationViewModel.Instance.mixTop.led[btn.ColNum, btn.RowNum].normally.g,
                            NavigationViewModel.Instance.mixTop.led[btn.ColNum, btn.RowNum].normally.b
                            ));
                                break;
                            case MT_MODE_CMD.BREATH:
                                btn.LedColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixTop.led[btn.ColNum, btn.RowNum].breath.r,
                            NavigationViewModel.Instance.mixTop.led[btn.ColNum, btn.RowNum].breath.g,
                            NavigationViewModel.Instance.mixTop.led[btn.ColNum, btn.RowNum].breath.b
                            ));
                                break;
                            default:

                                break;
                        }
                    }
                }
            }
            // Scope returns to a single key after every reload, including after an import.
            MT_SingleState = 1;
        }
        /// <summary>
        /// 全局页面切换绑定指令
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// The parameter is a command name parsed case-insensitively into MixTopPageCmd, so "open"
        /// and "OPEN" both work. A null or unknown string throws from Enum.Parse, and an enum value
        /// with no case here does nothing.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            MixTopPageCmd PageSelectCmd = (MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), (string)parameter, true);

            switch (PageSelectCmd)
            {
                case MixTopPageCmd.OPEN:
                    // The page thread is created only once, with 30 passed to PageThreadInit;
                    // later OPENs only set mre again and re-enable the view.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    IsEnabled = true;
                    break;
                case MixTopPageCmd.NORMALLY:
                    //UI上先将普通模式  颜色  激活设定好
                    curLed.Mode = (byte)MT_MODE_CMD.NORMALLY;
                    // The panel color is seeded from the model's steady slot, not from the button,
                    // so a key that was in breathing mode shows its stored steady color.
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].normally.r,
                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].normally.g,
                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].normally.b));
                    curLed.IsActived = true;
                    FocusLed_SetBinding();      //再设定焦点按键绑定
                    // NORMALLY and BREATH open the same color panel; they differ only in the mode
                    // byte and in the model slot the color comes from.
                    this.CurPage = new Uri("PageDesign_Mix64_Top/MixTop_ColorPanel.xaml", UriKind.Relative);
                    SelectorPageHide();
                    break;
                case MixTopPageCmd.BREATH:
                    curLed.Mode = (byte)MT_MODE_CMD.BREATH;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].breath.r,
                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].breath.g,
                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].breath.b));
                    curLed.IsActived = true;
                    FocusLed_SetBinding();
                    this.CurPage = new Uri("PageDesign_Mix64_Top/MixTop_ColorPanel.xaml", UriKind.Relative);
                    SelectorPageHide();
                    break;
                // Gradient needs no color panel. The key is switched and activated, the two CurLed
                // properties fan the change out to the current scope, and the selector closes
                // right away. No binding is created, so the button keeps its local values.
                case MixTopPageCmd.GRADIENT:
                    curLed.Mode = (byte)MT_MODE_CMD.GRADIENT;
                    curLed.IsActived = true;
                    CurLedMode = curLed.Mode;
                    CurLedActiced = curLed.IsActived;
                    this.PageCmd_Execute("SELECTOR_RETURN");
                    break;
                case MixTopPageCmd.RESET:
                    // Sets the read-once reset flag for PageThread_Proc and deactivates the
                    // in-scope keys on screen, then closes the selector. After curLed is cleared,
                    // the cached row and column still name the key to reset.
                    CurLedReset = true;
                    this.PageCmd.Execute("SELECTOR_RETURN");
                    break;
                // Closes the selector and releases curLed if one is open.
                case MixTopPageCmd.SELECTOR_RETURN:
                    SelectorPageHide();
                    if (curLed != null)
                    {
                        curLed.IsChecked = false;
                        curLed = null;
                    }
                    break;
                // Clears the sub-page Uri, which closes the color panel.
                case MixTopPageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    break;
                // Writes the MT_M1 memory block to the chosen .kbt file; a cancelled dialog writes
                // nothing.
                case MixTopPageCmd.EXPORT:
                    //保存文件 读取  数据
                    SaveFileDialog sfd;
                    sfd= new SaveFileDialog();
                    sfd.Filter = "KBT文件(*.kbt)|*.kbt";
                    if (sfd.ShowDialog() == true)
                    {
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.MT_M1, true, sfd.FileName);
                    }
                    break;
                case MixTopPageCmd.IMPORT:
                    //保存文件 读取  数据
                    MainWindowViewModel.Instance.EnabledLevel--;
                    OpenFileDialog ofb;
                    ofb = new OpenFileDialog();
                    ofb.Filter = "KBT文件(*.kbt)|*.kbt";
                    if (ofb.ShowDialog() == true)
                    {
                        // A failed load leaves the buttons untouched and leaves the switch.
                        if (!NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.MT_M1, ofb.FileName))
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel++;
                            }
                            break;
                        }
                        // Refreshes the buttons from the newly loaded model. If a device is
                        // connected (conn_index is not -1), the refresh record is queued.
                        MtkbLedInfo_Init();
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            SendMT_RefreshData();
                        }
                        else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel.Instance.EnabledLevel++;
                        }
                    }
                    else
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel.Instance.EnabledLevel++;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// The check avoids the unconditional PropertyChanged in the SelectorVisible setter when
        /// nothing would change.
        /// </summary>
        void SelectorPageShow()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        void SelectorPageHide()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 通过fastConnList 的索引号  取出该设备的未写地址  数据  然后放到该设备的发送缓存区
        /// </summary>
        public void SendMTData(MT_Led led, byte row, byte col,
            bool is_reset, MT_CMD cmd)
        {
            // Fills one record in the current device's send buffer at writeAddr. Bytes 0 and 1 are
            // 8, byte 2 is the command, byte 3 the column and byte 4 the row. Then either byte 5
            // holds 0xff for a reset, or bytes 5 to 10 hold the active flag, the mode and the
            // color. conn_index must not be -1; both callers check that first.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance
                .conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                conn_index].hidDev.sendBuf.writeAddr, 1] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                conn_index].hidDev.sendBuf.writeAddr, 3] = col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                conn_index].hidDev.sendBuf.writeAddr, 4] = row;
            if (is_reset == true)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                conn_index].hidDev.sendBuf.writeAddr, 5] = 0xff;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                conn_index].hidDev.sendBuf.writeAddr, 5] = (led.actived);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                conn_index].hidDev.sendBuf.writeAddr, 6] = (led.mode);
                // The layout follows the mode stored at the cached current key, which is the entry
                // PageThread_Proc passes as led. Steady mode sends alpha in byte 7 and r, g, b in
                // bytes 8 to 10. Breathing sends only r, g, b in bytes 8 to 10 and leaves byte 7
                // of that slot as it was.
                switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].mode)
                {
                    case MT_MODE_CMD.NORMALLY:
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                    conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                    conn_index].hidDev.sendBuf.writeAddr, 7] = (led.normally.a);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                    conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                    conn_index].hidDev.sendBuf.writeAddr, 8] = (led.normally.r);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                    conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                    conn_index].hidDev.sendBuf.writeAddr, 9] = (led.normally.g);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                    conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                    conn_index].hidDev.sendBuf.writeAddr, 10] = (led.normally.b);
                        break;
                    case MT_MODE_CMD.BREATH:
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                    conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                    conn_index].hidDev.sendBuf.writeAddr, 8] = (led.breath.r);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                    conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                    conn_index].hidDev.sendBuf.writeAddr, 9] = (led.breath.g);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                    conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                    conn_index].hidDev.sendBuf.writeAddr, 10] = (led.breath.b);
                        break;
                    default:

                        break;
                }
            }
            // Advances to the next record with wrap-around at 512: writeAddr 511 becomes 512 and
            // then 0, making the buffer circular.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        /// <summary>
        /// Does nothing while no device is connected (conn_index is -1). Each call updates only the
        /// cached current key in the model and sends one record whose command byte is
        /// MT_SingleState. The row and whole-grid loops elsewhere touch only the buttons and the
        /// alpha.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Reading CurLedReset clears it, so only this one call takes the reset branch.
                if (CurLedReset == true)
                {
                    // Resets the model entry to fixed defaults: inactive, steady mode, alpha, red
                    // and blue at 0xff and green at 0, in both color slots. The record itself
                    // carries only the 0xff reset marker, not these values.
                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].actived = 0;
                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].mode = (byte)MT_MODE_CMD.NORMALLY;
                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].normally.a = 0xff;
                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].normally.r = 0xff;
                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].normally.g = 0x00;
                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].normally.b = 0xff;
                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].breath.r = 0xff;
                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].breath.g = 0x00;
                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].breath.b = 0xff;
                    SendMTData(NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum],
                    curLed_rowNum, curLed_colNum, true, (MT_CMD)MT_SingleState);
                }
                else
                {
                    // Mode and active flag are plain fields read directly. The brush is read
                    // inside Dispatcher.Invoke because a SolidColorBrush that is not frozen may
                    // only be read on the thread that created it.
                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].actived = Convert.ToByte(CurLedActiced);
                    NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum].mode = CurLedMode;
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // CurLedColor stays null until a color has been assigned, for example
                        // before the first NORMALLY or BREATH; in that case the model color is
                        // left as it is.
                        if (CurLedColor != null)
                        {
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
                        }
                    }));
                    // Sent after Invoke returns, so the record includes the color just copied.
                    SendMTData(NavigationViewModel.Instance.mixTop.led[curLed_colNum, curLed_rowNum],
                    curLed_rowNum, curLed_colNum, false, (MT_CMD)MT_SingleState);
                }
            }
        }

        /// <summary>
        /// Queues a three-byte record at writeAddr, with bytes 0 and 1 set to 8 and byte 2 set to
        /// 7, then advances writeAddr with the same 512-slot wrap as SendMTData. Bytes 3 onward of
        /// that slot are not written here.
        /// </summary>
        private void SendMT_RefreshData()
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                conn_index].hidDev.sendBuf.writeAddr, 1] = 0x8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                conn_index].hidDev.sendBuf.writeAddr, 2] = 7;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
