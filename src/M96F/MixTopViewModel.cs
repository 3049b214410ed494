/*
 * Backs an LED editing page for a keyboard top laid out as a grid of up to 6 rows by 18 columns of
 * key buttons. On load it collects the grid's buttons, fills them from the shared per-LED model in
 * NavigationViewModel and starts the page worker. Clicking a key makes it the selection and shows
 * a mode selector. Edits to activation, mode, colour and alpha then fan out to one key, its whole
 * row or every key, depending on MT_SingleState, and bump newTaskID. PageThread_Proc copies the
 * selected LED's state into the model and queues one report in the connected device's 512-slot
 * send ring. LoadedCmd_Execute must fill mtkb and KeyCmd_Execute must set curLed before any member
 * that reads them.
 */
using System;
using System.Windows;
using RenraDex.UserControl;
using Helpers;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.Win32;
using System.Windows.Controls;
using System.Windows.Threading;
using System.IO;

namespace RenraDex.Keyboard.M96F
{
    public class MixTopViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazily created shared instance; the setter lets other code replace it, and the next get
        /// only builds a new one if it was set to null.
        /// </summary>
        private static MixTopViewModel instance = null;
        public static MixTopViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MixTopViewModel();
                }
                return MixTopViewModel.instance;
            }
            set
            {
                instance = value;
            }
        }




        /// <summary>
        /// Starts hidden, so the mode selector only appears after a key has been clicked.
        /// </summary>
        Visibility selectorVisible = Visibility.Hidden;
        /// <summary>
        /// Backing store for MT_SingleState; 1 is the single-key scope, which the switches below
        /// handle with case 1.
        /// </summary>
        byte toolTipLight = 1;
        /// <summary>
        /// The key button currently selected by a click; null when nothing is selected, after the
        /// bindings are cleared, or after SELECTOR_RETURN.
        /// </summary>
        public MixTopKeyboardButton curLed;

        public MixTopViewModel()
        {
            KeyCmd = new RelayCommand(KeyCmd_Execute);
        }
        /// <summary>
        /// The two labels swap with NavigationViewModel's FnCtrlSwap flag, so FnText and CtrlText
        /// always show opposite words.
        /// </summary>
        public string FnText
        { get { if (NavigationViewModel.Instance.FnCtrlSwap) return "fn"; else return "ctrl"; } }
        public string CtrlText
        { get { if (NavigationViewModel.Instance.FnCtrlSwap) return "ctrl"; else return "fn"; } }
        /// <summary>
        /// Speed values live in the shared device configuration rather than here; a real change
        /// bumps NavigationViewModel's task counter, not this page's newTaskID.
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

        /// <summary>
        /// Setter raises the notification even when the value is unchanged; ShowSelector and
        /// HideSelector guard against redundant calls.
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
                RaisePropertyChanged("SelectorVisible");
            }
        }
        /// <summary>
        /// Coordinates of the selection, taken from the clicked button. mtkb is indexed [row, col]
        /// but the shared model is indexed [col, row], so every access below swaps their order.
        /// </summary>
        byte led_col_num;
        byte led_row_num;
        bool curLedActiced = false;
        public bool CurLedActiced
        {
            get
            {
                return curLedActiced;
            }
            set
            {
                curLedActiced = value;

                // Scope 5 touches every non-null button. Scope 2 touches row led_row_num, except
                // that the button at row 3 column 12 is treated as part of row 0. For row 0 the
                // loop covers columns 0 to 17 plus [3,12]; for row 3 it skips column 12. Scope 1
                // touches only the selection. Any other value only updates the field.
                switch (MT_SingleState)
                {
                    case 5:
                        for (uint i = 0; i < 18; i++)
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
                    case 2:
                        for (uint i = 0; i < 18; i++)
                        {
                            if (led_row_num == 3 && i == 12) continue;
                            if (mtkb[led_row_num, i] != null)
                            {
                                mtkb[led_row_num, i].IsActived = value;
                            }
                        }
                        if (led_row_num == 0)
                            mtkb[3, 12].IsActived = value;
                        break;
                    case 1:
                        // No null check is needed here, because the selected cell holds the button
                        // that was clicked.
                        mtkb[led_row_num, led_col_num].IsActived = value;
                        break;
                    default:
                        break;
                }
                RaisePropertyChanged("CurLedActiced");
                // Marks a pending change for the page worker; UnloadedCmd_Execute sets oldTaskID
                // equal to this counter.
                newTaskID++;
            }
        }
        byte curLedMode;
        public byte CurLedMode
        {
            get
            {
                return curLedMode;
            }
            set
            {
                curLedMode = value;
                // This setter raises no change notification, so the OneWay binding made in
                // CurLed_LoadBinding is not refreshed by it. Buttons in scope get Mode set
                // directly by the switch instead.
                switch (MT_SingleState)
                {
                    case 5:
                        for (uint i = 0; i < 18; i++)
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
                    case 2:
                        for (uint i = 0; i < 18; i++)
                        {
                            if (mtkb[led_row_num, i] != null)
                            {
                                if (led_row_num == 3 && i == 12) continue;
                                mtkb[led_row_num, i].Mode = value;
                            }
                        }
                        if (led_row_num == 0)
                            mtkb[3, 12].Mode = value;
                        break;
                    case 1:
                        mtkb[led_row_num, led_col_num].Mode = value;
                        break;
                    default:
                        break;
                }
                newTaskID++;
            }
        }
        SolidColorBrush curLedColor;
        public SolidColorBrush CurLedColor
        {
            get
            {
                return curLedColor;
            }
            set
            {
                // SolidColorBrush is compared by reference, so a new brush with the same colour
                // still counts as a change and triggers the fan-out and a send.
                if (curLedColor != value)
                {
                    curLedColor = value;
                    switch (MT_SingleState)
                    {
                        case 5:
                            for (uint i = 0; i < 18; i++)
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
                        case 2:
                            for (uint i = 0; i < 18; i++)
                            {
                                if (led_row_num == 3 && i == 12) continue;
                                if (mtkb[led_row_num, i] != null)
                                {
                                    mtkb[led_row_num, i].LedColor = value;
                                }
                            }
                            if (led_row_num == 0)
                                mtkb[3, 12].LedColor = value;
                            break;
                        case 1:
                            mtkb[led_row_num, led_col_num].LedColor = value;
                            break;
                        default:
                            break;
                    }
                    RaisePropertyChanged("CurLedColor");
                    newTaskID++;
                }

            }
        }
        /// <summary>
        /// Has no backing field. It reads and writes the alpha of the normal colour straight in the
        /// shared model at [col, row] of the selection.
        /// </summary>
        public byte CurLedA
        {
            get
            {
                return NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].normally.a;
            }
            set
            {
                if (NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].normally.a != value)
                {
                    switch (MT_SingleState)
                    {
                        case 5:
                            for (uint i = 0; i < 18; i++)
                            {
                                for (uint j = 0; j < 6; j++)
                                {
                                    // Here i runs over the 18 columns and j over the 6 rows,
                                    // matching the model's [col, row] order.
                                    NavigationViewModel.Instance.mixTop.led[i, j].normally.a = value;
                                }
                            }
                            break;
                        case 2:
                            for (uint i = 0; i < 18; i++)
                            {
                                if (led_row_num == 3 && i == 12) continue;
                                NavigationViewModel.Instance.mixTop.led[i, led_row_num].normally.a = value;
                            }
                            for (uint i = 0; i < 18; i++)
                            {
                                if (led_row_num == 3 && i == 12) continue;
                                NavigationViewModel.Instance.mixTop.led[i, led_row_num].normally.a = value;
                            }
                            // Mirrors the row-scope rule of the button grid: model cell [12, 3]
                            // belongs to row 0.
                            if (led_row_num == 0)
                                NavigationViewModel.Instance.mixTop.led[12, 3].normally.a = value;
                            break;
                        case 1:
                            NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].normally.a = value;
                            break;
                        default:
                            break;
                    }
                    RaisePropertyChanged("CurLedA");
                    newTaskID++;
                }

            }
        }
        /// <summary>
        /// Zero is ignored and setting the current value does nothing. For example, setting 2 while
        /// already 2 raises no notification. The value is also sent to the device as the command
        /// byte.
        /// </summary>
        public byte MT_SingleState
        {
            get
            {
                return toolTipLight;
            }
            set
            {
                if (value != 0 && toolTipLight != value)
                {
                    toolTipLight = value;
                    RaisePropertyChanged("MT_SingleState");
                }
            }
        }
        bool curLedResetFlag = false;
        /// <summary>
        /// The getter is read-and-clear. After CurLedReset = true, the first read (in
        /// PageThread_Proc) returns true and clears the flag, and later reads return false until it
        /// is set again.
        /// </summary>
        public bool CurLedReset
        {
            get
            {
                if (curLedResetFlag)
                {
                    curLedResetFlag = false;
                    return true;
                }
                return false;
            }
            set
            {
                // Setting the flag also switches the chosen scope off on screen, puts it back to
                // steady mode with the default colour and queues a send.
                curLedResetFlag = value;
                // Writes the backing fields directly, bypassing the setters' own fan-out and
                // counter bumps. The switch below does one combined fan-out and the counter is
                // bumped once at the end. Any assigned value, false included, resets the buttons
                // in scope.
                curLedActiced = false;
                curLedMode = 1;
                curLedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                RaisePropertyChanged("CurLedColor");
                switch (MT_SingleState)
                {
                    case 5:
                        for (uint i = 0; i < 18; i++)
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
                    case 2:
                        for (uint i = 0; i < 18; i++)
                        {
                            if (led_row_num == 3 && i == 12) continue;
                            if (mtkb[led_row_num, i] != null)
                            {
                                mtkb[led_row_num, i].IsActived = false;
                                mtkb[led_row_num, i].Mode = 1;
                                mtkb[led_row_num, i].LedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                            }
                        }
                        if (led_row_num == 0)
                        {
                            mtkb[3, 12].IsActived = false;
                            mtkb[3, 12].Mode = 1;
                            mtkb[3, 12].LedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                        }
                        break;
                    case 1:
                        mtkb[led_row_num, led_col_num].IsActived = false;
                        mtkb[led_row_num, led_col_num].Mode = 1;
                        mtkb[led_row_num, led_col_num].LedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                        break;
                    default:
                        break;
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// Copies the selected button's current colour, mode and activation into this view model,
        /// then binds those button properties OneWay to the view model. Later edits on the sub-page
        /// then show on the button. Each assignment goes through a setter, so it also fans out to
        /// the current scope and bumps newTaskID.
        /// </summary>
        void CurLed_LoadBinding()
        {
            // The value is copied before the binding is set so the binding starts from the
            // button's own value rather than a stale one.
            this.CurLedColor = curLed.LedColor;
            curLed.SetBinding(MixTopKeyboardButton.LedColorProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath(nameof(this.CurLedColor)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            this.CurLedMode = curLed.Mode;
            curLed.SetBinding(MixTopKeyboardButton.ModeProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath(nameof(this.CurLedMode)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            this.CurLedActiced = curLed.IsActived;
            curLed.SetBinding(MixTopKeyboardButton.IsActivedProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath(nameof(this.CurLedActiced)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }
        /// <summary>
        /// Clearing a binding in WPF drops the property back to its default, so each value is
        /// written back as a local value right after its binding is cleared to keep what the key
        /// shows.
        /// </summary>
        public void CurLed_ClearBinding()
        {
            if (curLed != null)
            {
                BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.LedColorProperty);
                curLed.LedColor = this.CurLedColor;
                BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.ModeProperty);
                curLed.Mode = this.CurLedMode;
                BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.IsActivedProperty);
                curLed.IsActived = this.CurLedActiced;
                // Unchecks the key and drops the selection; a later click has to go through
                // KeyCmd_Execute again.
                curLed.IsChecked = false;
                curLed = null;
            }
        }
        #region 按键初始化
        RelayCommand keyCmd;

        public RelayCommand KeyCmd
        {
            get { return keyCmd; }
            set { keyCmd = value; }
        }
        /// <summary>
        /// Handles a key click: closes any open sub-page, makes the clicked button the selection
        /// and shows the mode selector.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage != null)
            {
                CurPage = null;
            }
            curLed = parameter as MixTopKeyboardButton;
            led_col_num = curLed.ColNum;
            led_row_num = curLed.RowNum;
            // In row scope, clicking the key at column 12 row 3 selects row 0 column 0, because
            // that key belongs to row 0's group.
            if (MT_SingleState == 2)
            {
                if (led_col_num == 12 && led_row_num == 3)
                {
                    led_row_num = 0;
                    led_col_num = 0;
                }
            }

            ShowSelector();
        }
        #endregion
        /// <summary>
        /// Ends the page: drops the selection and sub-page, pauses the worker through mre, and
        /// writes every button's state back into the shared model.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            CurLed_ClearBinding();
            HideSelector();
            CurPage = null;
            // tPage exists only after the first OPEN. Setting oldTaskID to newTaskID makes the
            // counters match as the worker is paused.
            if (tPage != null)
            {
                mre.Reset();
                oldTaskID = newTaskID;
            }

            // j is the column and i the row. The button grid is read as [row, col] and the model
            // written as [col, row].
            for (uint j = 0; j < 18; j++)
            {
                for (uint i = 0; i < 6; i++)
                {

                    if (mtkb[i, j] != null)
                    {
                        NavigationViewModel.Instance.mixTop.led[j, i].actived = Convert.ToByte(mtkb[i, j].IsActived);
                        NavigationViewModel.Instance.mixTop.led[j, i].mode = mtkb[i, j].Mode;
                        // Only normal and breath modes carry a colour. For any other mode the
                        // stored colours in the model are left as they were.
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
                            default:
                                break;
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Key buttons indexed [row, col], 6 by 18; cells with no button stay null, which is why
        /// the loops above check for null.
        /// </summary>
        public MixTopKeyboardButton[,] mtkb;
        public override void LoadedCmd_Execute(object parameter)
        {

            mtkb = new MixTopKeyboardButton[6, 18];
            // The foreach casts every child of the Grid to MixTopKeyboardButton, so any other kind
            // of child throws InvalidCastException.
            foreach (MixTopKeyboardButton c in (parameter as Grid).Children)
            {
                // When two buttons share a cell, the first one in child order is kept and the
                // later ones are never updated.
                if (mtkb[c.RowNum, c.ColNum] == null)
                {
                    mtkb[c.RowNum, c.ColNum] = c;
                }
            }
            // Buttons are filled from the model before OPEN starts or resumes the worker.
            this.Update();
            // Every load ends by running the OPEN page command.
            PageCmd.Execute(nameof(MixTopPageCmd.OPEN));
        }
        /// <summary>
        /// Copies activation, mode and colour from the shared model into every button, using the
        /// normal or breath colour by mode. For other modes the button's LedColor is left
        /// untouched.
        /// </summary>
        private void Update()
        {
            foreach (var i in mtkb)
            {
                if (i != null)
                {
                    i.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mixTop.led[i.ColNum, i.RowNum].actived);
                    i.Mode = NavigationViewModel.Instance.mixTop.led[i.ColNum, i.RowNum].mode;
                    switch ((MT_MODE_CMD)i.Mode)
                    {
                        case MT_MODE_CMD.NORMALLY:
                            i.LedColor = new SolidColorBrush(Color.FromRgb(
                                NavigationViewModel.Instance.mixTop.led[i.ColNum, i.RowNum].normally.r,
                                NavigationViewModel.Instance.mixTop.led[i.ColNum, i.RowNum].normally.g,
                            NavigationViewModel.Instance.mixTop.led[i.ColNum, i.RowNum].normally.b)
                                );
                            break;
                        case MT_MODE_CMD.BREATH:
                            i.LedColor = new SolidColorBrush(Color.FromRgb(
                                NavigationViewModel.Instance.mixTop.led[i.ColNum, i.RowNum].breath.r,
                                NavigationViewModel.Instance.mixTop.led[i.ColNum, i.RowNum].breath.g,
                            NavigationViewModel.Instance.mixTop.led[i.ColNum, i.RowNum].breath.b)
                                );
                            break;
                        default:
                            break;
                    }

                }
            }
            // Each refresh returns to single-key scope; the setter raises a notification only if
            // the scope was something else.
            MT_SingleState = 1;
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// The parameter is parsed case-insensitively as a MixTopPageCmd name; a null or unknown
        /// string makes Enum.Parse throw.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), (parameter as string), true))
            {
                case MixTopPageCmd.OPEN:
                    // The page thread is created once at the first OPEN; later OPENs only resume
                    // it through mre.Set.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    IsEnabled = true;
                    break;
                // NORMALLY, BREATH and GRADIENT all use curLed, so they rely on a key having been
                // clicked first.
                case MixTopPageCmd.NORMALLY:
                    curLed.Mode = 1;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(
                         NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].normally.r,
                         NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].normally.g,
                   NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].normally.b));
                    curLed.IsActived = true;
                    // Loaded after the button already shows mode 1 and the stored normal colour,
                    // so the view model and the scoped buttons take over those values.
                    CurLed_LoadBinding();
                    CurPage = new Uri(@"Keyboard/M96F/MixTopNormalPage.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                case MixTopPageCmd.BREATH:
                    curLed.Mode = 2;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(
                    NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].breath.r,
                    NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].breath.g,
                NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].breath.b));
                    curLed.IsActived = true;
                    CurLed_LoadBinding();
                    // Both normal and breath editing open the same sub-page; the mode written to
                    // the button is what tells them apart.
                    CurPage = new Uri(@"Keyboard/M96F/MixTopNormalPage.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                // Gradient needs no colour, so it opens no sub-page and binds nothing. It pushes
                // mode 3 and activation through the scoped setters and closes any open sub-page.
                case MixTopPageCmd.GRADIENT:
                    curLed.Mode = 3;
                    curLed.IsActived = true;
                    CurLedMode = curLed.Mode;
                    CurLedActiced = curLed.IsActived;
                    PageCmd_Execute(nameof(MixTopPageCmd.SUB_CLOSE_OVER));
                    break;
                // The reset flag is picked up by the next PageThread_Proc run, and the sub-page is
                // closed through the command object.
                case MixTopPageCmd.RESET:
                    CurLedReset = true;
                    PageCmd.Execute(nameof(MixTopPageCmd.SUB_CLOSE_OVER));
                    break;
                // Leaves without clearing bindings; CurLed_ClearBinding is what writes bound
                // values back onto the button.
                case MixTopPageCmd.SELECTOR_RETURN:
                    HideSelector();
                    if (curLed != null)
                    {
                        curLed.IsChecked = false;
                        curLed = null;
                    }
                    break;
                case MixTopPageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    break;
                // Export writes the MT_M1 memory block out only if the user confirms a file name.
                case MixTopPageCmd.EXPORT:
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter= "GT宏定义文件(*.MT1Macro)|*.MT1Macro";
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.MT_M1, true,saveFileDialog.FileName );
                    }
                    break;
                case MixTopPageCmd.IMPORT:
                    // Lowering EnabledLevel blocks the window while the dialog is open. It is
                    // raised again on cancel, failed load or no connection, but not above 0. After
                    // a successful import to a connected device, this method leaves it lowered.
                    MainWindowViewModel.Instance.EnabledLevel--;
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Filter = "GT宏定义文件(*.MT1Macro)|*.MT1Macro";
                    if (openFileDialog.ShowDialog() == true)
                    {
                        // If the file cannot be loaded, the method returns right away after
                        // raising EnabledLevel.
                        if (!NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.MT_M1,openFileDialog.FileName))
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel++;
                            }
                            return;
                        }
                        // Refreshes the buttons from the newly loaded model before telling the
                        // device about it.
                        Update();
                        if (NavigationViewModel.Instance.conn_index != -1)
                            SendLightIndCmd();
                        else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            MainWindowViewModel.Instance.EnabledLevel++;
                    }
                    else
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel.Instance.EnabledLevel++;
                        }
                    }
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Changes the visibility only when needed, which avoids raising redundant change
        /// notifications.
        /// </summary>
        private void ShowSelector()
        {
            if (SelectorVisible != Visibility.Visible)
                SelectorVisible = Visibility.Visible;
        }

        /// <summary>
        /// Uses Hidden, not Collapsed, so the selector keeps its layout space while unseen.
        /// </summary>
        private void HideSelector()
        {
            if (SelectorVisible == Visibility.Visible)
                SelectorVisible = Visibility.Hidden;
        }


        /// <summary>
        /// Fills the send-ring slot at writeAddr with one report and then advances writeAddr. It
        /// needs conn_index to name a live connection; both callers check it is not -1 first.
        /// </summary>
        public void SendMTData(MT_Led led, byte row, byte col, bool is_reset, MT_CMD cmd)
        {
            // Bytes 0 and 1 are always 8, byte 2 is the command, and bytes 3 and 4 carry column
            // and row in that order.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = row;
            // A reset report carries only 255 in byte 5. Slots are reused, so bytes after 5 keep
            // whatever an earlier report left there.
            if (is_reset)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
              NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 255;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
              NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = led.actived;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
              NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = led.mode;
                // The colour layout is chosen from the model's mode at the current selection, not
                // from led.mode, though the callers pass that same model entry.
                switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].mode)
                {
                    case MT_MODE_CMD.NORMALLY:
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                      NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = led.normally.a;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                      NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = led.normally.r;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                      NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = led.normally.g;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                      NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = led.normally.b;
                        break;
                    // The breath layout writes only bytes 8 to 10, so byte 7 is not written for
                    // breath mode.
                    case MT_MODE_CMD.BREATH:
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = led.breath.r;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = led.breath.g;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = led.breath.b;
                        break;
                    default:
                        break;
                }

            }

            // writeAddr wraps at 512. For example, after writing slot 511 it becomes 512 and then
            // 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;


        }


        /// <summary>
        /// Worker step: with a device connected, it copies the selection's state into the shared
        /// model and queues one report whose command byte is the current scope. Only the selected
        /// LED's model entry is changed here. Other keys in a row or all scope reach the model when
        /// the page unloads.
        /// </summary>
        public override void PageThread_Proc()
        {



            // With no connection nothing is written or sent, and the reset flag stays set until a
            // later step runs with a device present.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // This read clears the flag, so one reset request produces one reset report.
                if (CurLedReset)
                {
                    NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].actived = Convert.ToByte(false);
                    NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].mode = 1;
                    NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].normally.a = 255;
                    NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].normally.r = 255;
                    NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].normally.g = 0;
                    NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].normally.b = 255;
                    NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].breath.r = 255;
                    NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].breath.g = 0;
                    NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].breath.b = 255;
                    // Sent with is_reset true, so the device gets the reset marker rather than the
                    // default colours just stored.
                    SendMTData(
                  NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num],
                  led_row_num, led_col_num, true, (MT_CMD)MT_SingleState);
                }
                else
                {
                    // Activation and mode are plain fields and are read directly; only the brush
                    // needs the UI thread below.
                    NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].actived = Convert.ToByte(this.CurLedActiced);
                    NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].mode = this.CurLedMode;
                    // RGB要特殊通过Dispatcher刷新赋值，否则取不到值
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (this.CurLedColor != null)
                        {
                            // The colour goes into the normal or breath slot, matching the mode
                            // just stored. In gradient mode neither slot changes.
                            switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].mode)
                            {
                                case MT_MODE_CMD.NORMALLY:
                                    NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].normally.r = this.CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].normally.g = this.CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].normally.b = this.CurLedColor.Color.B;
                                    break;
                                case MT_MODE_CMD.BREATH:
                                    NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].breath.r = this.CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].breath.g = this.CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num].breath.b = this.CurLedColor.Color.B;
                                    break;
                                default:
                                    break;
                            }
                        }

                    });


                    // Sent after Dispatcher.Invoke returns, so the colour copied on the UI thread
                    // is already in the model.
                    SendMTData(
                  NavigationViewModel.Instance.mixTop.led[led_col_num, led_row_num],
                  led_row_num, led_col_num, false, (MT_CMD)MT_SingleState);
                }
            }

        }
        /// <summary>
        /// Queues a three-byte report (8, 8, 7) with no LED data and advances writeAddr the same
        /// way SendMTData does. It is only called after a successful import to a connected device.
        /// </summary>
        private void SendLightIndCmd()
        {


            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 7;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
