/*
 * Lets the user pick one LED on an on-screen keyboard, edit its color, mode, brightness and active
 * state, and queue the edits as messages for the connected device. LoadedCmd_Execute fills a
 * 6-by-18 button array and a 3-entry indicator array from a Grid, and UpdateTime paints them from
 * the shared LED store in NavigationViewModel. KeyCmd_Execute records the clicked button.
 * PageCmd_Execute then sets its mode and binds it to the CurLed properties, whose setters apply
 * each edit to one LED, its row or all LEDs according to MT_SingleState and increment newTaskID.
 * PageThread_Proc writes the current LED into the store and appends a message to the device send
 * ring. UnloadedCmd_Execute copies every button's state back into the store.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using RenraDex.Helpers;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.U98
{
    public class MixTopViewModel : ViewModelBase
    {
        #region 标准：static instance
        /// <summary>
        /// Created on the first read of Instance; the setter can replace it with another object.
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
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        #endregion

        #region 标准： options_Visible属性、构造函数
        /// <summary>
        /// Visibility of the mode selector panel shown after a key is clicked; only show() and
        /// hide() change it in this class.
        /// </summary>
        private Visibility options_Visible = Visibility.Hidden;
        /// <summary>
        /// True while the selected button is an indicator, which sends color and brightness edits
        /// to the indicator arrays instead of the grid.
        /// </summary>
        private bool curLedIsIndicator = false;
        /// <summary>
        /// Grid position and indicator index of the selected button, copied in KeyCmd_Execute. The
        /// store is indexed [col, row] while mtkb is [row, col]: a button with RowNum 2 and ColNum
        /// 5 sits at mtkb[2,5] and at mixTop.led[5,2].
        /// </summary>
        private byte curLedRowNum = 0;
        private byte curLedColNum = 0;
        private byte curLedIndicatorNum = 0;
        /// <summary>
        /// Button being edited; null when nothing is selected, and cleared by CurLed_ClearBinding
        /// and SELECTOR_RETURN.
        /// </summary>
        public MixTopKeyboardButton curLed;

        /// <summary>
        /// Edit scope, cast to MT_CMD: SINGLE touches the selected LED, ROW its whole row, ALL_SET
        /// the whole grid. It is also sent as byte 2 of each grid message.
        /// </summary>
        private byte mt_SingleState = 1;
        private byte curLedMode = 1;
        private SolidColorBrush curLedColor = null;
        private bool curLedIsActived = false;
        /// <summary>
        /// One-shot flag set through CurLedReset and cleared by the first read of that property.
        /// </summary>
        private bool curLedReset = false;

        private RelayCommand keyCmd;

        /// <summary>
        /// Buttons by [RowNum, ColNum], 6 rows by 18 columns; cells with no button stay null, which
        /// is why the row and all loops check for null.
        /// </summary>
        public MixTopKeyboardButton[,] mtkb;
        /// <summary>
        /// Indicator buttons by IndicatorIndex, three slots.
        /// </summary>
        public MixTopKeyboardButton[] indicator;
        /// <summary>
        /// Only KeyCmd is wired here; mtkb and indicator are built by LoadedCmd_Execute, so the
        /// setters that touch them need the page loaded first.
        /// </summary>
        public MixTopViewModel()
        {
            KeyCmd = new RelayCommand(new Action<object>(KeyCmd_Execute));
        }
        /// <summary>
        /// FnText and CtrlText trade labels when FnCtrlSwap is true, so the two keys show each
        /// other's names.
        /// </summary>
        public string FnText
        {           
            get
            {
                if (NavigationViewModel.Instance.FnCtrlSwap == true)
                {
                    return "Control";
                }
                else
                {
                    return "Fn";
                }
            }
        }
        public string CtrlText
        {
            get
            {
                if (NavigationViewModel.Instance.FnCtrlSwap == true)
                {
                    return "Fn";
                }
                else
                {
                    return "Control";
                }
            }
        }
        /// <summary>
        /// Reads and writes the breath speed in the shared device config. A changed value
        /// increments NavigationViewModel's newTaskID, a counter separate from this view model's
        /// own newTaskID.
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
        /// <summary>
        /// Same pattern as MT_BreathSpeed, for the gradient speed.
        /// </summary>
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
        public Visibility SelectorVisible
        {
            get
            {
                return options_Visible;
            }
            set
            {
                options_Visible = value;
                NotifyPropertyChanged("OptionsVisible");
            }
        }
        public bool IsIndicator
        {
            get
            {
                return curLedIsIndicator;
            }
            set
            {
                curLedIsIndicator = value;
                NotifyPropertyChanged("IsIndicator");
            }
        }
        /// <summary>
        /// Active state of the selected LED. For grid LEDs the value is copied to the selected
        /// button, its row or every non-null button according to MT_SingleState; for indicators
        /// only the field changes. The notice drives the one-way binding made in curBind, and
        /// newTaskID is incremented even when the value did not change.
        /// </summary>
        public bool CurLedActiced
        {
            get
            {
                return curLedIsActived;
            }
            set
            {
                curLedIsActived = value;
                if (IsIndicator == false)
                {
                    switch (MT_SingleState)
                    {
                        case (byte)(MT_CMD.SINGLE):
                            // In SINGLE scope the selected cell must hold a button, since this
                            // index is not null-checked.
                            mtkb[curLedRowNum, curLedColNum].IsActived = value;
                            break;
                        case (byte)(MT_CMD.ROW):
                            // With curLedRowNum 2, for example, mtkb[2,0] through mtkb[2,17] are
                            // set, skipping empty cells.
                            for (uint i = 0; i < 18; i++)
                            {
                                if (mtkb[curLedRowNum, i] != null)
                                {
                                    mtkb[curLedRowNum, i].IsActived = value;
                                }
                            }
                            break;
                        case (byte)(MT_CMD.ALL_SET):
                            // j walks the 18 columns and k the 6 rows, so mtkb[k, j] keeps mtkb's
                            // [row, col] order.
                            for (uint j = 0; j < 18; j++)
                            {
                                for (uint k = 0; k < 6; k++)
                                {
                                    if (mtkb[k, j] != null)
                                    {
                                        mtkb[k, j].IsActived = value;
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                NotifyPropertyChanged("CurLedActiced");
                newTaskID++;
            }
        }
        /// <summary>
        /// Mode of the selected LED, spread by MT_SingleState like CurLedActiced. There is no
        /// indicator branch here; curBind and the GRADIENT command assign it only for grid LEDs.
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
                    case (byte)(MT_CMD.SINGLE):
                        mtkb[curLedRowNum, curLedColNum].Mode = value;
                        break;
                    case (byte)(MT_CMD.ROW):
                        for (uint i = 0; i < 18; i++)
                        {
                            if (mtkb[curLedRowNum, i] != null)
                            {
                                mtkb[curLedRowNum, i].Mode = value;
                            }
                        }
                        break;
                    case (byte)(MT_CMD.ALL_SET):
                        for (uint j = 0; j < 18; j++)
                        {
                            for (uint k = 0; k < 6; k++)
                            {
                                if (mtkb[k, j] != null)
                                {
                                    mtkb[k, j].Mode = value;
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
        /// Brush of the selected LED. A value that does not differ from the held brush does
        /// nothing. Otherwise grid LEDs receive the brush according to MT_SingleState, while an
        /// indicator receives it on indicator[curLedIndicatorNum]. PageThread_Proc later reads this
        /// brush to fill the store and the outgoing message.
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
                    if (IsIndicator == false)
                    {
                        switch (MT_SingleState)
                        {
                            case (byte)(MT_CMD.SINGLE):
                                // The same brush object ends up on every button it is assigned to;
                                // no copies are made here.
                                mtkb[curLedRowNum, curLedColNum].LedColor = value;
                                break;
                            case (byte)(MT_CMD.ROW):
                                for (uint i = 0; i < 18; i++)
                                {
                                    if (mtkb[curLedRowNum, i] != null)
                                    {
                                        mtkb[curLedRowNum, i].LedColor = value;
                                    }
                                }
                                break;
                            case (byte)(MT_CMD.ALL_SET):
                                for (uint j = 0; j < 18; j++)
                                {
                                    for (uint k = 0; k < 6; k++)
                                    {
                                        if (mtkb[k, j] != null)
                                        {
                                            mtkb[k, j].LedColor = value;
                                        }
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        indicator[curLedIndicatorNum].LedColor = value;
                    }
                    NotifyPropertyChanged("CurLedColor");
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Brightness of the selected LED, read straight from the store's normally.a or from the
        /// indicator store, not from a button, so no button is repainted or bound.
        /// </summary>
        public byte CurLedA
        {
            get
            {
                if (IsIndicator == false)
                {
                    return NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].normally.a;
                }
                else
                {
                    return NavigationViewModel.Instance.indicator.led[curLedIndicatorNum].a;
                }
            }
            set
            {
                if (IsIndicator == false)
                {
                    // The whole scoped write is skipped when the selected LED already holds this
                    // value, even if other LEDs in its row or grid differ.
                    if (NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].normally.a != value)
                    {
                        switch (MT_SingleState)
                        {
                            case (byte)(MT_CMD.SINGLE):
                                NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].normally.a = value;
                                break;
                            case (byte)(MT_CMD.ROW):
                                // Row scope writes led[i, curLedRowNum] for every column i from 0
                                // to 17, since the store is indexed [col, row].
                                for (uint i = 0; i < 18; i++)
                                {
                                    NavigationViewModel.Instance.mixTop.led[i, curLedRowNum].normally.a = value;
                                }
                                for (uint j = 0; j < 18; j++)
                                {
                                    NavigationViewModel.Instance.mixTop.led[j, curLedRowNum].normally.a = value;
                                }
                                // When row 0 is edited, the entry at column 12, row 3 receives the
                                // same brightness.
                                if (curLedRowNum == 0)
                                {
                                    NavigationViewModel.Instance.mixTop.led[12, 3].normally.a = value;
                                }
                                break;
                            case (byte)(MT_CMD.ALL_SET):
                                // All scope writes every one of the 18 by 6 store entries, whether
                                // or not a button exists there.
                                for (uint j = 0; j < 18; j++)
                                {
                                    for (uint k = 0; k < 6; k++)
                                    {
                                        NavigationViewModel.Instance.mixTop.led[j, k].normally.a = value;
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    // Indicators keep brightness per index, and MT_SingleState does not apply to
                    // them.
                    NavigationViewModel.Instance.indicator.led[curLedIndicatorNum].a = value;
                }
                // The notice and the newTaskID increment happen even when nothing was written.
                NotifyPropertyChanged("CurLedA");
                newTaskID++;
            }
        }
        /// <summary>
        /// Scope selector. A value of 0 is ignored, and so is the current value, so the notice
        /// fires only on a real change.
        /// </summary>
        public byte MT_SingleState
        {
            get
            {
                return mt_SingleState;
            }
            set
            {
                if ((value != 0) && (mt_SingleState != value))
                {
                    mt_SingleState = value;
                    NotifyPropertyChanged("MT_SingleState");
                }
            }
        }
        /// <summary>
        /// The getter returns true at most once per set: it clears the flag, so PageThread_Proc
        /// sees one reset per request and any other reader would consume it. The setter deactivates
        /// the buttons in scope, indicators excepted, whatever value is passed, and increments
        /// newTaskID.
        /// </summary>
        public bool CurLedReset
        {
            get
            {
                if (curLedReset == true)
                {
                    curLedReset = false;
                    return true;
                }
                return false;
            }
            set
            {
                curLedReset = value;
                if (IsIndicator == false)
                {
                    switch (MT_SingleState)
                    {
                        case (byte)(MT_CMD.SINGLE):
                            mtkb[curLedRowNum, curLedColNum].IsActived = false;
                            break;
                        case (byte)(MT_CMD.ROW):
                            for (uint i = 0; i < 18; i++)
                            {
                                if (mtkb[curLedRowNum, i] != null)
                                {
                                    mtkb[curLedRowNum, i].IsActived = false;
                                }
                            }
                            break;
                        case (byte)(MT_CMD.ALL_SET):
                            for (uint j = 0; j < 18; j++)
                            {
                                for (uint k = 0; k < 6; k++)
                                {
                                    if (mtkb[k, j] != null)
                                    {
                                        mtkb[k, j].IsActived = false;
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                newTaskID++;
            }
        }
        #endregion
        /// <summary>
        /// Ties the selected button to the CurLed properties. Each property is first set from the
        /// button, which also copies that value across the row or grid when MT_SingleState is ROW
        /// or ALL_SET. A one-way binding then makes later property changes repaint the button. Mode
        /// is bound only for grid LEDs.
        /// </summary>
        private void curBind()
        {
            // Assigning before SetBinding matters: the binding pushes CurLedColor into the button
            // at once, and without this line the button would take the brush of the previous
            // selection.
            CurLedColor = curLed.LedColor;
            curLed.SetBinding(MixTopKeyboardButton.LedColorProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath("CurLedColor"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            if (IsIndicator == false)
            {
                CurLedMode = curLed.Mode;
                curLed.SetBinding(MixTopKeyboardButton.ModeProperty, new Binding()
                {
                    Source = this,
                    Path = new PropertyPath("CurLedMode"),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
            }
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
        /// Releases the selected button. Its bindings are removed and the view model's current
        /// values are written back as local values, so the button keeps what it showed. The three
        /// bindings are cleared only when LedColor is bound; clearing a Mode binding that does not
        /// exist has no effect.
        /// </summary>
        public void CurLed_ClearBinding()
        {
            if (curLed != null)
            {
                if (BindingOperations.IsDataBound(curLed, MixTopKeyboardButton.LedColorProperty))
                {
                    BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.LedColorProperty);
                    curLed.LedColor = CurLedColor;
                    BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.ModeProperty);
                    curLed.Mode = CurLedMode;
                    BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.IsActivedProperty);
                    curLed.IsActived = CurLedActiced;
                }
                // Unchecked whether or not bindings existed, before the selection is dropped.
                curLed.IsChecked = false;
                curLed = null;
            }
        }
        #region 局部特有：命令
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
        #endregion
        #region 命令：执行

        /// <summary>
        /// Handles a click on any key or indicator. It closes an open edit page, records the button
        /// and its indices, and shows the mode selector. The parameter must be a
        /// MixTopKeyboardButton, because the result of the as cast is used without a null check.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage != null) CurPage = null;
            curLed = parameter as MixTopKeyboardButton;
            if (curLed.IsIndicator)
            {
                IsIndicator = true;
            }
            else
            {
                IsIndicator = false;
            }
            curLedColNum = curLed.ColNum;
            curLedRowNum = curLed.RowNum;
            // All three indices are copied for every button; IsIndicator decides which of them the
            // other members use.
            curLedIndicatorNum = curLed.IndicatorIndex;
            show();
        }
        /// <summary>
        /// Runs when the page unloads. It drops the selection, hides the selector, closes the edit
        /// page, pauses the page thread and writes every button back into the store.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            CurLed_ClearBinding();
            hide();
            CurPage = null;
            // mre.Reset holds the page thread until the next OPEN sets it again, and oldTaskID is
            // brought level with newTaskID.
            if (tPage != null)
            {
                mre.Reset();
                oldTaskID = newTaskID;
            }
            // i walks columns and j rows, so mtkb[j, i] and led[i, j] name the same LED.
            for (uint i = 0; i < 18; i++)
            {
                for (uint j = 0; j < 6; j++)
                {
                    if (mtkb[j, i] != null)
                    {
                        // Convert.ToByte turns true into 1 and false into 0; UpdateTime reverses
                        // this with Convert.ToBoolean, where any nonzero byte reads as true.
                        NavigationViewModel.Instance.mixTop.led[i, j].actived = Convert.ToByte(mtkb[j, i].IsActived);
                        NavigationViewModel.Instance.mixTop.led[i, j].mode = mtkb[j, i].Mode;
                        // Only the color set that matches the LED's mode is updated; other modes
                        // leave both stored color sets unchanged.
                        switch ((MT_MODE_CMD)(NavigationViewModel.Instance.mixTop.led[i, j].mode))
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
        /**
         * LoadedCmd：Page加载数据命令
         */
        public override void LoadedCmd_Execute(object parameter)
        {
            // The arrays are rebuilt on every load, so buttons from an earlier load are dropped.
            mtkb = new MixTopKeyboardButton[6, 18];
            indicator = new MixTopKeyboardButton[3];

            // Every child of the Grid must be a MixTopKeyboardButton, because the foreach casts
            // each child to that type. Rows must be 0 to 5, columns 0 to 17 and indicator indices
            // 0 to 2, or the indexing throws.
            foreach (MixTopKeyboardButton grid_child in (parameter as Grid).Children)
            {
                if (grid_child.IsIndicator == true)
                {
                    indicator[grid_child.IndicatorIndex] = grid_child;
                }
                else
                {
                    // When two grid buttons share a position, the first in child order is kept; a
                    // later indicator with the same index replaces the earlier one.
                    if (mtkb[grid_child.RowNum, grid_child.ColNum] == null)
                    {
                        mtkb[grid_child.RowNum, grid_child.ColNum] = grid_child;
                    }
                }
            }

            // The buttons are painted from the store before OPEN starts or resumes the page
            // thread.
            UpdateTime();

            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Copies the store into the buttons: the active flag, the mode, and the color set chosen
        /// by mode, normally or breath. In other modes a button keeps its current brush. Indicators
        /// always take their one stored color. It is also run after an import, and it ends by
        /// setting the scope back to 1, which the setter ignores if the scope is already 1.
        /// </summary>
        private void UpdateTime()
        {
            foreach (MixTopKeyboardButton s in mtkb)
            {
                if (s != null)
                {
                    s.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mixTop.led[s.ColNum, s.RowNum].actived);
                    s.Mode = NavigationViewModel.Instance.mixTop.led[s.ColNum, s.RowNum].mode;
                    switch ((MT_MODE_CMD)(s.Mode))
                    {
                        case MT_MODE_CMD.NORMALLY:
                            s.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixTop.led[s.ColNum, s.RowNum].normally.r,
                                                                                                 NavigationViewModel.Instance.mixTop.led[s.ColNum, s.RowNum].normally.g,
                                                                                                 NavigationViewModel.Instance.mixTop.led[s.ColNum, s.RowNum].normally.b));
                            break;
                        case MT_MODE_CMD.BREATH:
                            s.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixTop.led[s.ColNum, s.RowNum].breath.r,
                                                                                                 NavigationViewModel.Instance.mixTop.led[s.ColNum, s.RowNum].breath.g,
                                                                                                 NavigationViewModel.Instance.mixTop.led[s.ColNum, s.RowNum].breath.b));
                            break;
                        default:
                            break;
                    }
                }
            }
            foreach (MixTopKeyboardButton ind in indicator)
            {
                if (ind != null)
                {
                    ind.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.indicator.led[ind.IndicatorIndex].r,
                                                                                          NavigationViewModel.Instance.indicator.led[ind.IndicatorIndex].g,
                                                                                          NavigationViewModel.Instance.indicator.led[ind.IndicatorIndex].b));
                }
            }
            MT_SingleState = 1;
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Dispatches page commands by name. The string is parsed case-insensitively, so "Gradient"
        /// and "GRADIENT" both match, and an unknown name makes Enum.Parse throw.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            MixTopPageCmd mode = (MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), (string)parameter, true);
            switch (mode)
            {
                case MixTopPageCmd.OPEN:
                    {
                        // The page thread is created only on the first OPEN; later OPENs resume it
                        // through mre.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        IsEnabled = true;
                    }
                    break;
                // Puts the selected grid LED into normally mode with its stored normally color; an
                // indicator takes its stored color. The LED is then activated and bound, the edit
                // page opens and the selector hides.
                case MixTopPageCmd.NORMALLY:
                    if (IsIndicator == false)
                    {
                        curLed.Mode = (byte)MT_MODE_CMD.NORMALLY;
                        curLed.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].normally.r,
                                                                                                 NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].normally.g,
                                                                                                 NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].normally.b));
                    }
                    else
                    {
                        curLed.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.indicator.led[curLedIndicatorNum].r,
                                                                                                 NavigationViewModel.Instance.indicator.led[curLedIndicatorNum].g,
                                                                                                 NavigationViewModel.Instance.indicator.led[curLedIndicatorNum].b));
                    }
                    // Set before curBind, so CurLedActiced picks up true from the button.
                    curLed.IsActived = true;
                    curBind();
                    CurPage = new Uri("Keyboard/U98/MixTagPages/NormallyPage.xaml", UriKind.Relative);
                    hide();
                    break;
                // Works like NORMALLY with the breath color set, except that an indicator keeps
                // its current brush. Both modes open the same edit page.
                case MixTopPageCmd.BREATH:
                    if (IsIndicator == false)
                    {
                        curLed.Mode = (byte)MT_MODE_CMD.BREATH;
                        curLed.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].breath.r,
                                                                                                 NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].breath.g,
                                                                                                 NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].breath.b));
                    }
                    curLed.IsActived = true;
                    curBind();
                    CurPage = new Uri("Keyboard/U98/MixTagPages/NormallyPage.xaml", UriKind.Relative);
                    hide();
                    break;
                // For a grid LED, sets gradient mode, activates it, and copies both values into
                // CurLedMode and CurLedActiced directly rather than through curBind.
                case MixTopPageCmd.GRADIENT:
                    if (IsIndicator == false)
                    {
                        curLed.Mode = (byte)MT_MODE_CMD.GRADIENT;
                        curLed.IsActived = true;
                        CurLedMode = curLed.Mode;
                        CurLedActiced = curLed.IsActived;
                    }
                    PageCmd_Execute("Gradient");
                    break;
                case MixTopPageCmd.RESET:
                    // Deactivates the LEDs in scope and arms the one-shot reset that
                    // PageThread_Proc consumes.
                    CurLedReset = true;
                    PageCmd.Execute("Gradient");
                    break;
                // Closes the selector without opening an edit page and drops the selection without
                // touching bindings.
                case MixTopPageCmd.SELECTOR_RETURN:
                    this.hide();
                    if (curLed != null)
                    {
                        curLed.IsChecked = false; //必须写，否则按钮颜色上的效果会错误（不能高亮显示）
                        curLed = null;
                    }
                    break;
                case MixTopPageCmd.SUB_CLOSE_OVER:
                    {
                        CurPage = null;
                    }
                    break;
                // Saves the MT_M1 memory block to a chosen .bin file; cancelling the dialog does
                // nothing.
                case MixTopPageCmd.EXPORT:
                    {
                        Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
                        sfd.Filter = "Bin文件(*.bin)|*.bin";
                        bool? result = sfd.ShowDialog();
                        if (result == true)
                        {
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.MT_M1, true, sfd.FileName);
                        }
                    }
                    break;
                case MixTopPageCmd.IMPORT:
                    {
                        // Lowers EnabledLevel while the dialog is open. It is raised again on
                        // cancel, on a failed load or with no device, but only while it is below zero.
                        MainWindowViewModel.Instance.EnabledLevel--;
                        Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
                        ofd.Filter = "Bin文件(*.bin)|*.bin";
                        bool? result = ofd.ShowDialog();
                        if (result == true)
                        {
                            // A successful load repaints the buttons. With a device connected
                            // (conn_index not -1), a reset message is queued and the level is not
                            // raised in this method.
                            if (NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.MT_M1, ofd.FileName) == true)
                            {
                                UpdateTime();
                                if (NavigationViewModel.Instance.conn_index != -1)
                                {
                                    MT_ResetStateSend();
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
                        }
                        else
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel++;
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// show() and hide() both check before assigning, so the notice fires only when visibility
        /// actually changes.
        /// </summary>
        private void show()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        private void hide()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        #endregion
        #region 子线程：自动数据配置
        /// <summary>
        /// Writes one grid message into the current slot of the connected device's send ring and
        /// then advances writeAddr. Bytes 0 and 1 are 8, byte 2 is the scope, 3 the column and 4
        /// the row. Byte 5 is 255 for a reset; otherwise it holds the active flag, byte 6 the mode,
        /// and later bytes the brightness and color for that mode. conn_index must index a live
        /// entry of fastConnList.
        /// </summary>
        public void SendMTData(MT_Led led, byte row, byte col, bool is_reset, MT_CMD cmd)
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = row;
            if (is_reset == true)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 255;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = led.actived;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = led.mode;
                // The mode is read from the store entry at the current LED; both callers pass that
                // same entry as led, so the two agree.
                switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].mode)
                {
                    case MT_MODE_CMD.NORMALLY:
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = led.normally.a;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = led.normally.r;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = led.normally.g;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = led.normally.b;
                        break;
                    case MT_MODE_CMD.BREATH:
                        // In breath mode only bytes 8 to 10 are written, with the breath color.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = led.breath.r;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = led.breath.g;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = led.breath.b;
                        break;
                    default:
                        break;
                }
            }
            // The ring holds 512 slots: a writeAddr of 511 becomes 512 and then 0, wrapping to the
            // start.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        /// <summary>
        /// Run by the page thread. With a device connected, it takes the selected LED's state,
        /// writes it into the store and queues one message. With conn_index at -1, nothing is
        /// stored or sent.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                if (IsIndicator == false)
                {
                    // Reading CurLedReset clears it, so this branch runs once per RESET.
                    if (CurLedReset == true)
                    {
                        // Only the selected LED's store entry goes back to these values; the scope
                        // reaches the device through byte 2.
                        NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].actived = 0;
                        NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].mode = 1;
                        NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].normally.a = 255;
                        NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].normally.r = 255;
                        NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].normally.g = 0;
                        NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].normally.b = 255;
                        NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].breath.r = 255;
                        NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].breath.g = 0;
                        NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].breath.b = 255;
                        SendMTData(NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum], curLedRowNum, curLedColNum, true, (MT_CMD)MT_SingleState);
                    }
                    else
                    {
                        NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].actived = Convert.ToByte(CurLedActiced);
                        NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum].mode = CurLedMode;
                        // The brush is a WPF object owned by the UI thread, so its Color is read
                        // through Dispatcher.Invoke, which waits until the block has run. The
                        // store is therefore filled before SendMTData reads it.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            // CurLedColor is null until a brush is first assigned; until then the
                            // stored colors stay as they are.
                            if (CurLedColor != null)
                            {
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
                            }
                        }));

                        SendMTData(NavigationViewModel.Instance.mixTop.led[curLedColNum, curLedRowNum], curLedRowNum, curLedColNum, false, (MT_CMD)MT_SingleState);
                    }
                }
                else
                {
                    // Indicator messages put 17 in byte 1 and the indicator index in byte 2, with
                    // no row, column or scope.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 17;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = curLedIndicatorNum;
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // Here the reset flag is read and cleared on the UI thread.
                        if (CurLedReset == true)
                        {
                            NavigationViewModel.Instance.indicator.led[curLedIndicatorNum].a = 255;
                            NavigationViewModel.Instance.indicator.led[curLedIndicatorNum].r = 255;
                            NavigationViewModel.Instance.indicator.led[curLedIndicatorNum].g = 0;
                            NavigationViewModel.Instance.indicator.led[curLedIndicatorNum].b = 255;
                            // Assigning CurLedColor also repaints indicator[curLedIndicatorNum],
                            // since IsIndicator is true, and increments newTaskID.
                            CurLedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 255));
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 255;
                        }
                        else
                        {
                            NavigationViewModel.Instance.indicator.led[curLedIndicatorNum].r = CurLedColor.Color.R;
                            NavigationViewModel.Instance.indicator.led[curLedIndicatorNum].g = CurLedColor.Color.G;
                            NavigationViewModel.Instance.indicator.led[curLedIndicatorNum].b = CurLedColor.Color.B;
                            // Bytes 5 to 8 carry brightness then color; the brightness comes from
                            // the store, where CurLedA sets it.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.indicator.led[curLedIndicatorNum].a;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = CurLedColor.Color.R;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = CurLedColor.Color.G;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = CurLedColor.Color.B;
                        }
                    }));
                    // The slot is advanced only after Invoke returns, so the bytes written inside
                    // the block belong to this slot.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                }
            }
        }
        /**
         * @消息指令：Mt激活重置
         * @备注：选择重置灯效模式（清除用户自定义数据）
         */
        private void MT_ResetStateSend()
        {
            // Queues one message of 8, 8, 7 in the current ring slot; the IMPORT path calls it
            // only when conn_index is not -1.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 7;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        #endregion
    }
}
