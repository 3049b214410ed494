/*
 * Drives a lighting editor for a keyboard whose keys sit in a 6-row by 17-column grid of
 * MixTopKeyboardButton controls, plus three indicator buttons. It keeps three things in step: the
 * buttons, the shared lighting memory on NavigationViewModel.Instance, and a ring of outgoing
 * device records. Loading collects the buttons from a Grid and paints them from memory. Clicking a
 * key records its column, row or indicator slot and shows the selector, and choosing a mode binds
 * that button to the CurLed properties, whose setters push each change to one key, a row or every
 * key by MT_SingleState, while PageThread_Proc stores the selected key and queues a record. Memory
 * is indexed [column, row] but mtkb is [row, column], so every crossing swaps indices.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.Win32;
using RenraDex.Helpers;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// Holds the editing state for one selected key or indicator at a time; the selection lives in
    /// curLed, x, y and indicatorIndex, and every other member reads those fields.
    /// </summary>
    public class MixTopViewModel : ViewModelBase
    {
        /// <summary>
        /// Exposes the base class's change notification under a public name, so the setters here
        /// and outside callers can raise PropertyChanged for any property name.
        /// </summary>
        public void OnPropertyChange(string name) => OnPropertyChanged(name);
        //种类:0等于模式关，1单灯，2行模式，3部分列，4整列，5全模式, 6快捷页, 7灯光页

        private static MixTopViewModel _instance;
        /// <summary>
        /// Creates the shared instance lazily on the first read; the setter lets another instance
        /// replace it, after which every later read returns that one.
        /// </summary>
        public static MixTopViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MixTopViewModel();
                return _instance;
            }
            set { _instance = value; }
        }
        /// <summary>
        /// Starts hidden, so the selector menu appears only after a key is clicked.
        /// </summary>
        private Visibility _selector_visible = Visibility.Hidden;

        public Visibility SelectorVisible
        {
            get { return _selector_visible; }
            set
            {
                _selector_visible = value;
                OnPropertyChange(nameof(SelectorVisible));
            }
        }

        /// <summary>
        /// Backing value for MT_SingleState; it starts at 1 (single key), and the setter never lets
        /// it become 0.
        /// </summary>
        private byte sState = 1;

        /// <summary>
        /// Wires KeyCmd to KeyCmd_Execute; no other state is prepared here because the button
        /// arrays come from LoadedCmd_Execute.
        /// </summary>
        public MixTopViewModel()
        {
            KeyCmd = new RelayCommand(new Action<object>(KeyCmd_Execute));
        }

        #region 控件绑定
        /// <summary>
        /// The button currently selected; KeyCmd_Execute sets it, while CurLed_ClearBinding and
        /// SELECTOR_RETURN set it back to null.
        /// </summary>
        public MixTopKeyboardButton curLed;
        /// <summary>
        /// Buttons by [row, column], 6 by 17; a slot stays null where the Grid has no button for
        /// that position, which is why the row and whole-board loops test for null.
        /// </summary>
        public MixTopKeyboardButton[,] mtkb;
        /// <summary>
        /// Indicator buttons by IndicatorIndex, three slots.
        /// </summary>
        public MixTopKeyboardButton[] indicator;
        /// <summary>
        /// True when the selection is an indicator; the setters below use it to choose between the
        /// indicator array and the key grid.
        /// </summary>
        private bool _isIndicator;    //指示灯
        private bool _curLedActiced;
        private byte _curLedMode;
        private SolidColorBrush _curLedColor;
        private bool _curLedReset;
        /// <summary>
        /// Column of the selected key, copied from ColNum; y below is its row from RowNum.
        /// </summary>
        byte x;
        byte y;
        byte indicatorIndex;
        /// <summary>
        /// Notifies on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsIndicator
        {
            get { return _isIndicator; }
            set
            {
                _isIndicator = value;
                OnPropertyChange(nameof(IsIndicator));
            }
        }
        /// <summary>
        /// FnText and CtrlText always return opposite labels, swapped together whenever FnCtrlSwap
        /// is set.
        /// </summary>
        public string FnText
        {
            get
            {
                if (NavigationViewModel.Instance.FnCtrlSwap)
                    return "Ctrl";
                else
                    return "Fn";
            }
        }
        public string CtrlText
        {
            get
            {
                if (NavigationViewModel.Instance.FnCtrlSwap)
                    return "Fn";
                else
                    return "Ctrl";
            }
        }
        /// <summary>
        /// 混合灯光设置(呼吸灯速度)
        /// </summary>
        public byte MT_BreathSpeed
        {
            // Reads and writes the device configuration directly, so there is no local copy to
            // keep in sync.
            get { return NavigationViewModel.Instance.devCfg.mtBreathSpeed; }
            set
            {
                // Only a real change bumps the counter, so assigning the current speed again
                // queues nothing.
                if (NavigationViewModel.Instance.devCfg.mtBreathSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.mtBreathSpeed = value;
                    // This is the counter on NavigationViewModel, not the newTaskID this page
                    // bumps in its own setters.
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        /// <summary>
        /// 混合灯光设置(渐变灯速度)
        /// </summary>
        public byte MT_GradientSpeed
        {
            // Same pattern as MT_BreathSpeed, for the gradient speed field.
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
        /// Applies the active flag to buttons in the current scope, then always notifies and bumps
        /// newTaskID, even when the value is unchanged.
        /// </summary>
        public bool CurLedActiced
        {
            get { return _curLedActiced; }
            set
            {
                _curLedActiced = value;
                // For an indicator only the field changes; indicator buttons are reached through
                // the binding that CurLed_SetBinding sets up.
                if (!IsIndicator)
                {
                    // Scope 1 touches the one button at [y, x], and scope 2 sweeps all 17 columns
                    // of row y. Scope 5 sweeps all 6 rows by 17 columns, while any other value,
                    // such as 3 or 4, changes only the field.
                    switch (MT_SingleState)
                    {
                        case 1:     //单灯
                            mtkb[y, x].IsActived = value;
                            break;
                        case 2:     //行模式
                            // The null test skips gaps in the row; for example, a row with 15
                            // buttons gets 15 updates.
                            for (uint j = 0; j < 17; j++)
                                if (mtkb[y, j] != null)
                                    mtkb[y, j].IsActived = value;
                            break;
                        case 5:     //全模式
                            for (uint j = 0; j < 17; j++)
                                for (uint k = 0; k < 6; k++)
                                    if (mtkb[k, j] != null)
                                        mtkb[k, j].IsActived = value;
                            break;
                    }
                }
                // Notifying makes the OneWay binding on curLed pick up the new value.
                OnPropertyChange(nameof(CurLedActiced));
                newTaskID++;
            }
        }
        /// <summary>
        /// 灯光亮、灭的闪动方式
        /// </summary>
        public byte CurLedMode
        {
            // Propagates the mode to buttons in the same scopes as CurLedActiced. Unlike
            // CurLedActiced and CurLedColor, this setter does not test IsIndicator and raises no
            // change notification, but it always bumps newTaskID.
            get { return _curLedMode; }
            set
            {
                _curLedMode = value;
                switch (MT_SingleState)
                {
                    case 1:     //单灯
                        mtkb[y, x].Mode = value;
                        break;
                    case 2:     //行模式
                        for (uint j = 0; j < 17; j++)
                            if (mtkb[y, j] != null)
                                mtkb[y, j].Mode = value;
                        break;
                    case 5:     //全模式
                        for (uint j = 0; j < 17; j++)
                            for (uint k = 0; k < 6; k++)
                                if (mtkb[k, j] != null)
                                    mtkb[k, j].Mode = value;
                        break;
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// 灯光颜色
        /// </summary>
        public SolidColorBrush CurLedColor
        {
            // Compares brush references, so a new brush with the same colour still counts as a
            // change, while assigning the same brush object again does nothing at all.
            get { return _curLedColor; }
            set
            {
                if (_curLedColor != value)
                {
                    _curLedColor = value;
                    // For keys the colour goes to every button in the scope. For an indicator only
                    // the button at indicatorIndex is repainted.
                    if (!IsIndicator)
                    {
                        switch (MT_SingleState)
                        {
                            case 1:     //单灯
                                mtkb[y, x].LedColor = value;
                                break;
                            case 2:     //行模式
                                for (uint j = 0; j < 17; j++)
                                    if (mtkb[y, j] != null)
                                        mtkb[y, j].LedColor = value;
                                break;
                            case 5:     //全模式
                                for (uint j = 0; j < 17; j++)
                                    for (uint k = 0; k < 6; k++)
                                        if (mtkb[k, j] != null)
                                            mtkb[k, j].LedColor = value;
                                break;
                        }
                    }
                    else
                    {
                        indicator[indicatorIndex].LedColor = value;
                    }
                    // Notification and the counter bump happen only inside the change check,
                    // unlike CurLedActiced.
                    OnPropertyChange(nameof(CurLedColor));
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// 透明度
        /// </summary>
        public byte CurLedA
        {
            // Alpha lives only in memory, not on the buttons, so both accessors go straight to
            // NavigationViewModel.Instance. Key entries are read as [x, y], that is [column, row].
            get
            {
                if (IsIndicator)
                    return NavigationViewModel.Instance.indicator.led[indicatorIndex].a;
                else
                    return NavigationViewModel.Instance.mixTop.led[x, y].normally.a;
            }
            set
            {
                // An indicator write happens unconditionally; for keys, the selected key's current
                // alpha decides whether anything is written.
                if (IsIndicator)
                {
                    NavigationViewModel.Instance.indicator.led[indicatorIndex].a = value;
                }
                else if (NavigationViewModel.Instance.mixTop.led[x, y].normally.a != value)
                {
                    switch (MT_SingleState)
                    {
                        case 1:     //单灯
                            NavigationViewModel.Instance.mixTop.led[x, y].normally.a = value;
                            break;
                        // Row scope writes the alpha of all 17 columns of row y. When y is 0 it
                        // also writes the entry at column 12, row 3.
                        case 2:     //行模式
                            for (uint j = 0; j < 17; j++)
                                NavigationViewModel.Instance.mixTop.led[j, y].normally.a = value;
                            for (uint j = 0; j < 17; j++)
                                NavigationViewModel.Instance.mixTop.led[j, y].normally.a = value;
                            if (y == 0)
                                NavigationViewModel.Instance.mixTop.led[12, 3].normally.a = value;
                            break;
                        // Whole-board scope writes all 17 by 6 memory entries, including positions
                        // with no button.
                        case 5:     //全模式
                            for (uint j = 0; j < 17; j++)
                                for (uint k = 0; k < 6; k++)
                                    NavigationViewModel.Instance.mixTop.led[j, k].normally.a = value;
                            break;
                    }
                }
                // Notifies and bumps newTaskID even when the key branch skipped the write because
                // the alpha was unchanged.
                OnPropertyChange(nameof(CurLedA));
                newTaskID++;
            }
        }
        /// <summary>
        /// 单灯光/整行/整列/整体
        /// </summary>
        public byte MT_SingleState
        {
            // Selects how far the setters reach: 1 means one key, 2 a row and 5 the whole board.
            // The values are also cast to MT_CMD in PageThread_Proc.
            get { return sState; }
            set
            {
                // Assigning 0 or the current value is ignored without notification; for example,
                // setting 0 while in state 2 leaves 2.
                if (value == 0 || sState == value)
                    return;
                sState = value;
                OnPropertyChange(nameof(MT_SingleState));
            }
        }
        /// <summary>
        /// 是否恢复默认
        /// </summary>
        public bool CurLedReset
        {
            // Read-once flag: the first read after it is set to true returns true and clears it,
            // so later reads return false. Any read, including the one in PageThread_Proc,
            // consumes it.
            get
            {
                if (_curLedReset)
                {
                    _curLedReset = false;
                    return true;
                }
                return false;
            }
            // The reset runs whatever value is assigned; only the stored flag follows the value.
            set
            {
                _curLedReset = value;
                if (!IsIndicator)
                {
                    // Writes the backing fields directly, bypassing the setters. The default mode
                    // and colour therefore reach no button and raise no notification; only
                    // IsActived is cleared on the buttons below.
                    _curLedActiced = false;
                    _curLedMode = (byte)MT_MODE_CMD.NORMALLY;
                    // Default colour: full red and full blue with no green, matching the defaults
                    // PageThread_Proc writes into memory.
                    _curLedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                    switch (MT_SingleState)
                    {
                        case 1:     //单灯
                            mtkb[y, x].IsActived = false;
                            break;
                        case 2:     //行模式
                            for (uint j = 0; j < 17; j++)
                                if (mtkb[y, j] != null)
                                    mtkb[y, j].IsActived = false;
                            break;
                        case 5:     //全模式
                            for (uint j = 0; j < 17; j++)
                                for (uint k = 0; k < 6; k++)
                                    if (mtkb[k, j] != null)
                                        mtkb[k, j].IsActived = false;
                            break;
                    }
                }
                // Always bumps the counter so the reset is picked up, for indicators as well as
                // keys.
                newTaskID++;
            }
        }
        /// <summary>
        /// 将控件与成员变量绑定
        /// </summary>
        private void CurLed_SetBinding()
        {
            // Each CurLed property is seeded from the button before its binding is set, so the
            // OneWay binding starts from the button's own value instead of a stale one. Seeding
            // goes through the setters, so the value also spreads to the current scope and bumps
            // newTaskID.
            CurLedColor = curLed.LedColor;
            curLed.SetBinding(MixTopKeyboardButton.LedColorProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath(nameof(CurLedColor)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            // Indicator buttons never get a Mode binding, so their Mode stays as a local value.
            if (!IsIndicator)
            {
                CurLedMode = curLed.Mode;
                curLed.SetBinding(MixTopKeyboardButton.ModeProperty, new Binding
                {
                    Source = this,
                    Path = new PropertyPath(nameof(CurLedMode)),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
            }
            CurLedActiced = curLed.IsActived;
            curLed.SetBinding(MixTopKeyboardButton.IsActivedProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath(nameof(CurLedActiced)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }
        /// <summary>
        /// 清除绑定
        /// </summary>
        public void CurLed_ClearBinding()
        {
            // The LedColor binding serves as the marker that all bindings were set, since
            // CurLed_SetBinding binds it first. Each cleared property is written back as a local
            // value so the button keeps its last shown state.
            if (curLed != null)
            {
                if (BindingOperations.IsDataBound(curLed, MixTopKeyboardButton.LedColorProperty))
                {
                    BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.LedColorProperty);
                    curLed.LedColor = CurLedColor;
                    // For an indicator, Mode was never bound, yet it is still overwritten with
                    // CurLedMode on the next line.
                    BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.ModeProperty);
                    curLed.Mode = CurLedMode;
                    BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.IsActivedProperty);
                    curLed.IsActived = CurLedActiced;
                }
                // Unchecks and drops the selection whether or not bindings existed.
                curLed.IsChecked = false;
                curLed = null;
            }
        }
        #endregion
        #region RelayCommand

        /// <summary>
        /// Backing field for KeyCmd, assigned once in the constructor.
        /// </summary>
        private RelayCommand _keyCmd;

        /// <summary>
        ///最上排控件按钮
        /// </summary>
        public RelayCommand KeyCmd
        {
            // Bound to the key buttons; the setter allows replacing the command, which the
            // constructor otherwise supplies.
            get { return _keyCmd; }
            set { _keyCmd = value; }
        }
        /// <summary>
        /// The parameter must be a MixTopKeyboardButton; any other value leaves curLed null, and
        /// reading IsIndicator on it then throws.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            // Closes any open sub page before the new selection is taken.
            if (CurPage != null)
                CurPage = null;
            curLed = parameter as MixTopKeyboardButton;
            if (curLed.IsIndicator)
                IsIndicator = true;
            else
                IsIndicator = false;
            // x is the column and y the row, used as mtkb[y, x] and as memory led[x, y].
            x = curLed.ColNum;
            y = curLed.RowNum;
            indicatorIndex = curLed.IndicatorIndex;
            //打开选择菜单
            SelectorOpen();
        }
        #endregion

        #region override
        /// <summary>
        /// Bindings are cleared first so every button holds its final values as local values before
        /// they are copied into memory.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            CurLed_ClearBinding();
            SelectorHide();
            CurPage = null;

            // tPage exists only after the first OPEN; mre.Reset pairs with the mre.Set done there.
            // Setting oldTaskID equal to newTaskID makes the two counters diverge only for edits
            // made afterwards.
            if (tPage != null)
            {
                mre.Reset();
                oldTaskID = newTaskID;
            }
            // i walks columns and j walks rows, hence mtkb[j, i] and memory led[i, j].
            for (uint i = 0; i < 17; i++)
            {
                for (uint j = 0; j < 6; j++)
                {
                    if (mtkb[j, i] != null)
                    {
                        NavigationViewModel.Instance.mixTop.led[i, j].actived = Convert.ToByte(mtkb[j, i].IsActived);
                        NavigationViewModel.Instance.mixTop.led[i, j].mode = mtkb[j, i].Mode;
                        // Only NORMALLY and BREATH copy a colour back; other modes such as
                        // GRADIENT store just the active flag and mode, and alpha is never taken
                        // from the buttons.
                        switch (NavigationViewModel.Instance.mixTop.led[i, j].mode)
                        {
                            case (byte)MT_MODE_CMD.NORMALLY:
                                NavigationViewModel.Instance.mixTop.led[i, j].normally.r = mtkb[j, i].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[i, j].normally.g = mtkb[j, i].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[i, j].normally.b = mtkb[j, i].LedColor.Color.B;
                                break;
                            case (byte)MT_MODE_CMD.BREATH:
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
            // Fresh arrays on every load; every Grid child must be a MixTopKeyboardButton, or the
            // foreach cast throws InvalidCastException.
            mtkb = new MixTopKeyboardButton[6, 17];
            indicator = new MixTopKeyboardButton[3];
            foreach (MixTopKeyboardButton btn in (parameter as Grid).Children)
            {
                // When two buttons claim the same row and column, the first one found keeps the
                // slot. A duplicate indicator index is overwritten by the later button instead.
                if (btn.IsIndicator)
                    indicator[btn.IndicatorIndex] = btn;
                else if (mtkb[btn.RowNum, btn.ColNum] == null)
                    mtkb[btn.RowNum, btn.ColNum] = btn;
            }

            // Buttons are painted from memory before OPEN, so the page opens already showing
            // stored state.
            ReFreshMixTopPage();

            PageCmd.Execute(MixTopPageCmd.OPEN.ToString());
        }
        /// <summary>
        /// 按内存数据刷新混合灯光页
        /// </summary>
        private void ReFreshMixTopPage()
        {
            // Iterating the 2D array visits every slot in row order; null gaps are skipped.
            foreach (MixTopKeyboardButton btn in mtkb)
            {
                if (btn != null)
                {
                    btn.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mixTop.led[btn.ColNum, btn.RowNum].actived);
                    btn.Mode = NavigationViewModel.Instance.mixTop.led[btn.ColNum, btn.RowNum].mode;
                    // Only NORMALLY and BREATH load a colour; a button in any other mode keeps
                    // whatever LedColor it had.
                    switch (btn.Mode)
                    {
                        case (byte)MT_MODE_CMD.NORMALLY:
                            btn.LedColor = new SolidColorBrush(
                                Color.FromRgb(NavigationViewModel.Instance.mixTop.led[btn.ColNum, btn.RowNum].normally.r,
                                            NavigationViewModel.Instance.mixTop.led[btn.ColNum, btn.RowNum].normally.g,
                                            NavigationViewModel.Instance.mixTop.led[btn.ColNum, btn.RowNum].normally.b));
                            break;
                        case (byte)MT_MODE_CMD.BREATH:
                            btn.LedColor = new SolidColorBrush(
                                Color.FromRgb(NavigationViewModel.Instance.mixTop.led[btn.ColNum, btn.RowNum].breath.r,
                                            NavigationViewModel.Instance.mixTop.led[btn.ColNum, btn.RowNum].breath.g,
                                            NavigationViewModel.Instance.mixTop.led[btn.ColNum, btn.RowNum].breath.b));
                            break;
                    }
                }
            }
            // Indicator colours use r, g and b only; their alpha is not shown on the button.
            foreach (MixTopKeyboardButton btn in indicator)
            {
                if (btn != null)
                    btn.LedColor = new SolidColorBrush(
                        Color.FromRgb(NavigationViewModel.Instance.indicator.led[btn.IndicatorIndex].r,
                                    NavigationViewModel.Instance.indicator.led[btn.IndicatorIndex].g,
                                    NavigationViewModel.Instance.indicator.led[btn.IndicatorIndex].b));
            }
            // Returns the scope to single key; if it is already 1 the setter ignores this and
            // raises nothing.
            MT_SingleState = 1;
        }
        /// <summary>
        /// Every page command can always run.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. An unknown name throws ArgumentException and a null parameter
            // throws ArgumentNullException, so only MixTopPageCmd names may be sent.
            MixTopPageCmd cmd = (MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), parameter as string, true);
            switch (cmd)
            {
                case MixTopPageCmd.OPEN:       //分支出灯光页，和普通设置页
                    // The page thread is created once, on the first OPEN, and later opens only
                    // signal mre again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    IsEnabled = true;
                    break;
                // Loads the stored normal colour onto the button, marks it active, binds it and
                // opens the mode page. For an indicator the indicator's colour is loaded and its
                // Mode is left alone.
                case MixTopPageCmd.NORMALLY:
                    if (IsIndicator == false)
                    {
                        curLed.Mode = (byte)MT_MODE_CMD.NORMALLY;
                        curLed.LedColor = new SolidColorBrush(
                            Color.FromRgb(NavigationViewModel.Instance.mixTop.led[x, y].normally.r,
                                        NavigationViewModel.Instance.mixTop.led[x, y].normally.g,
                                        NavigationViewModel.Instance.mixTop.led[x, y].normally.b));
                    }
                    else
                    {
                        curLed.LedColor = new SolidColorBrush(
                            Color.FromRgb(NavigationViewModel.Instance.indicator.led[indicatorIndex].r,
                                        NavigationViewModel.Instance.indicator.led[indicatorIndex].g,
                                        NavigationViewModel.Instance.indicator.led[indicatorIndex].b));
                    }
                    curLed.IsActived = true;
                    CurLed_SetBinding();
                    CurPage = new Uri(Properties.Resources.pMixTopLedMode, UriKind.Relative);
                    //需要关闭选择菜单
                    SelectorHide();
                    break;
                // For an indicator this branch changes no colour or mode; it only activates, binds
                // and opens the page.
                case MixTopPageCmd.BREATH:
                    if (IsIndicator == false)
                    {
                        curLed.Mode = (byte)MT_MODE_CMD.BREATH;
                        curLed.LedColor = new SolidColorBrush(
                            Color.FromRgb(NavigationViewModel.Instance.mixTop.led[x, y].breath.r,
                                        NavigationViewModel.Instance.mixTop.led[x, y].breath.g,
                                        NavigationViewModel.Instance.mixTop.led[x, y].breath.b));
                    }
                    curLed.IsActived = true;
                    CurLed_SetBinding();
                    CurPage = new Uri(Properties.Resources.pMixTopLedMode, UriKind.Relative);
                    //需要关闭选择菜单
                    SelectorHide();
                    break;
                // Gradient has no colour page: the mode and active flag are copied into CurLedMode
                // and CurLedActiced so they spread to the scope and bump newTaskID. SUB_CLOSE_OVER
                // is then run directly to clear CurPage.
                case MixTopPageCmd.GRADIENT:
                    if (IsIndicator == false)
                    {
                        curLed.Mode = (byte)MT_MODE_CMD.GRADIENT;
                        curLed.IsActived = true;
                        CurLedMode = curLed.Mode;
                        CurLedActiced = curLed.IsActived;
                    }
                    PageCmd_Execute(MixTopPageCmd.SUB_CLOSE_OVER.ToString());
                    break;
                // Setting the flag clears the active state in scope and bumps newTaskID;
                // PageThread_Proc then reads and consumes the flag to write the defaults.
                case MixTopPageCmd.RESET:
                    CurLedReset = true;
                    PageCmd.Execute(MixTopPageCmd.SUB_CLOSE_OVER.ToString());
                    break;
                // Hides the selector and drops the selection without clearing bindings or
                // restoring the button's state.
                case MixTopPageCmd.SELECTOR_RETURN:
                    //回到最初状态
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
                // Writes the lighting memory slot MT_M1 to the chosen file; a cancelled dialog
                // writes nothing.
                case MixTopPageCmd.EXPORT:
                    //混合灯光页内存导出至文件
                    SaveFileDialog saveFile = new SaveFileDialog
                    {
                        Filter = "Keyboard Files(*.ugrog)|*.ugrog"
                    };
                    if (saveFile.ShowDialog() == true)
                    {
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.MT_M1,
                                                        true, saveFile.FileName);
                    }
                    break;
                // EnabledLevel is lowered before the dialog and raised again on each failing or
                // cancelled path, but only while it is below zero. From 0 it goes to -1 and back
                // to 0; from 2 it goes to 1 and stays there.
                case MixTopPageCmd.IMPORT:
                    //导入整个混合灯光页
                    MainWindowViewModel.Instance.EnabledLevel--;
                    OpenFileDialog openFile = new OpenFileDialog
                    {
                        Filter = "Keyboard Files(*.ugrog)|*.ugrog"
                    };
                    if (openFile.ShowDialog() == true)
                    {
                        // A failed load leaves memory and the buttons as they were and exits the
                        // switch.
                        if (!NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.MT_M1, openFile.FileName))
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                MainWindowViewModel.Instance.EnabledLevel++;
                            break;
                        }
                        ReFreshMixTopPage(); //刷新
                        // With a device connected, the refresh request is queued and the lowered
                        // level is not restored here; without one, the level is restored as in the
                        // other paths.
                        if (NavigationViewModel.Instance.conn_index != -1)
                            SendMTDefaultData();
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
                    break;
            }
        }
        /// <summary>
        /// 当前单灯、整行/列、整体的操作选择窗口
        /// </summary>
        private void SelectorOpen()
        {
            // The check skips a redundant assignment, so no notification fires when the selector
            // is already visible.
            if (SelectorVisible != Visibility.Visible)
                SelectorVisible = Visibility.Visible;
        }
        /// <summary>
        /// 当前单灯、整行/列、整体的操作选择窗口
        /// </summary>
        private void SelectorHide()
        {
            // Hides only when visible; the setter notifies on every assignment, so this guard
            // avoids extra notifications.
            if (SelectorVisible == Visibility.Visible)
                SelectorVisible = Visibility.Hidden;
        }
        #endregion

        #region 线程控制相关
        /// <summary>
        /// 向内存发送混合灯光数据
        /// </summary>
        public void SendMTData(MT_Led led, byte row, byte col, bool is_reset, MT_CMD cmd)
        {
            // Fills one record in the slot at writeAddr of the connected device's send buffer,
            // then advances writeAddr modulo 512, so 511 wraps to 0. Bytes 0 and 1 are fixed, byte
            // 2 is the command, 3 the column and 4 the row. conn_index must name a live
            // connection.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;       //第一个数据为数据长度
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x8;       //第二个数据为目的
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;       //第三个数据
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = col;       //第四个数据
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = row;       //第五个数据

            // A reset record carries 0xff in byte 5 and nothing after it.
            if (is_reset)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0xff;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = led.actived;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = led.mode;
                // The colour bytes follow the mode stored for the selected key at x, y. NORMALLY
                // fills bytes 7 to 10 with alpha and RGB, BREATH fills only 8 to 10, and any other
                // mode writes none of them.
                switch (NavigationViewModel.Instance.mixTop.led[x, y].mode)
                {
                    case (byte)MT_MODE_CMD.NORMALLY:
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = led.normally.a;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = led.normally.r;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = led.normally.g;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = led.normally.b;
                        break;
                    case (byte)MT_MODE_CMD.BREATH:
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = led.breath.r;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = led.breath.g;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = led.breath.b;
                        break;
                }
            }
            // Advancing writeAddr after the fill publishes the record; the modulo keeps the index
            // inside the 512 slots of the buffer.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        /// <summary>
        /// Handles the selected key or indicator, not the whole scope. For keys, it stores the
        /// edits into memory at [x, y] and queues one record whose command is MT_SingleState cast
        /// to MT_CMD. Nothing happens without a connection.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index == -1)
                return;
            if (IsIndicator == false)
            {
                // This read consumes the reset flag. Defaults are written only for the selected
                // key, while the command byte still carries the scope.
                if (CurLedReset)
                {
                    NavigationViewModel.Instance.mixTop.led[x, y].actived = 0;
                    NavigationViewModel.Instance.mixTop.led[x, y].mode = (byte)MT_MODE_CMD.NORMALLY;
                    NavigationViewModel.Instance.mixTop.led[x, y].normally.a = 0xFF;
                    NavigationViewModel.Instance.mixTop.led[x, y].normally.r = 0xff;
                    NavigationViewModel.Instance.mixTop.led[x, y].normally.g = 0x00;
                    NavigationViewModel.Instance.mixTop.led[x, y].normally.b = 0xff;
                    NavigationViewModel.Instance.mixTop.led[x, y].breath.r = 0xff;
                    NavigationViewModel.Instance.mixTop.led[x, y].breath.g = 0x00;
                    NavigationViewModel.Instance.mixTop.led[x, y].breath.b = 0xff;
                    SendMTData(NavigationViewModel.Instance.mixTop.led[x, y], y, x, true, (MT_CMD)MT_SingleState);
                }
                else
                {
                    NavigationViewModel.Instance.mixTop.led[x, y].actived = Convert.ToByte(CurLedActiced);
                    NavigationViewModel.Instance.mixTop.led[x, y].mode = CurLedMode;
                    // The brush is read on the UI thread because a WPF brush can only be accessed
                    // from the thread that owns it.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (CurLedColor != null)
                        {
                            // The colour goes into the normal or breath slot by the mode just
                            // stored; other modes keep their stored colours.
                            switch (NavigationViewModel.Instance.mixTop.led[x, y].mode)
                            {
                                case (byte)MT_MODE_CMD.NORMALLY:
                                    NavigationViewModel.Instance.mixTop.led[x, y].normally.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mixTop.led[x, y].normally.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mixTop.led[x, y].normally.b = CurLedColor.Color.B;
                                    break;
                                case (byte)MT_MODE_CMD.BREATH:
                                    NavigationViewModel.Instance.mixTop.led[x, y].breath.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mixTop.led[x, y].breath.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mixTop.led[x, y].breath.b = CurLedColor.Color.B;
                                    break;
                            }
                        }
                    });
                    SendMTData(NavigationViewModel.Instance.mixTop.led[x, y], y, x, false, (MT_CMD)MT_SingleState);
                }
            }
            else//指示灯
            {
                // Indicator record: bytes 0 and 1 are fixed, with 0x11 as the second, and byte 2
                // is the indicator index. A reset puts 0xff in byte 3; otherwise bytes 5 to 8
                // carry alpha and RGB.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = indicatorIndex;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The flag is read inside the dispatcher call, so it is consumed on the UI
                    // thread.
                    if (CurLedReset)
                    {
                        NavigationViewModel.Instance.indicator.led[indicatorIndex].a = 255;
                        NavigationViewModel.Instance.indicator.led[indicatorIndex].r = 255;
                        NavigationViewModel.Instance.indicator.led[indicatorIndex].g = 0;
                        NavigationViewModel.Instance.indicator.led[indicatorIndex].b = 255;
                        // Assigning through the setter repaints the indicator button and bumps
                        // newTaskID.
                        CurLedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0xff;
                    }
                    else
                    {
                        NavigationViewModel.Instance.indicator.led[indicatorIndex].r = CurLedColor.Color.R;
                        NavigationViewModel.Instance.indicator.led[indicatorIndex].g = CurLedColor.Color.G;
                        NavigationViewModel.Instance.indicator.led[indicatorIndex].b = CurLedColor.Color.B;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.indicator.led[indicatorIndex].a;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = CurLedColor.Color.R;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = CurLedColor.Color.G;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = CurLedColor.Color.B;
                    }
                });
                // The slot advances only after the dispatcher call returns, so the record is
                // complete before writeAddr moves.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// 给内存发送刷新混合灯光信号，只能获取第一组灯光的信息
        /// </summary>
        private void SendMTDefaultData()
        {
            // Queues a single three-byte record whose third byte is 7, sent after an import while
            // a device is connected; the slot advances modulo 512 like the other writers.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;       //第一个数据为数据长度
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x8;        //第二个数据为目的
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 7;      //第三个数据
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        #endregion
    }
}
