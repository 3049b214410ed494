/*
 * Edits the lighting of one keyboard model's top-mounted LED grid through a 6-row by 18-column
 * array of on-screen key buttons (mtkb) and a shared device image
 * (NavigationViewModel.Instance.mixTop.led) that is indexed the other way round, column first.
 * Loading copies the device image into the buttons, clicking a button picks the current key, and
 * the page commands set its mode and color through OneWay bindings from the Cur* properties. Every
 * Cur* setter fans its value out to one key, a row group or every key, depending on
 * MT_SingleState. A background page thread copies the current key into the device image and queues
 * a record in the connection's 512-slot send ring, and unloading writes every button back into the
 * device image.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using Helpers;
using RenraDex.UserControl;
using System.IO;

namespace RenraDex.Keyboard.Mix96
{
    /// <summary>
    /// View model behind the top LED editor. The shared instance comes from Instance; the
    /// constructor only wires KeyCmd, and mtkb stays null until LoadedCmd_Execute runs.
    /// </summary>
    public class MixTopViewModel : ViewModelBase
    {
        #region Public
        /// <summary>
        /// FnCtrlSwap picks which of the two fixed strings FnText returns, and CtrlText returns the
        /// other one, so the two properties never return the same string.
        /// </summary>
        public string FnText
        {
            get {
                return NavigationViewModel.Instance.FnCtrlSwap ? "CtrlFnKey2" : "CtrlFnKey1"; 
            }
        }
        public string CtrlText 
        { 
            get {
                return NavigationViewModel.Instance.FnCtrlSwap ? "CtrlFnKey1" : "CtrlFnKey2"; 
            }
        }
        /// <summary>
        /// Reads and writes the breath speed held in the shared device configuration. A real change
        /// bumps NavigationViewModel's own newTaskID, not this view model's counter, and raises no
        /// PropertyChanged, so bound views do not refresh from this setter.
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
        /// Works like MT_BreathSpeed, but on the gradient speed field of the shared device
        /// configuration.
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
        /// Always raises PropertyChanged, even when the value is the same. ShowSelector and
        /// HideSelector check the current value first, so they skip that redundant notification.
        /// </summary>
        public Visibility SelectorVisible
        {
            get { return selectorVisible; }
            set
            {
                selectorVisible = value;
                OnPropertyChanged("SelectorVisible");
            }
        }
        /// <summary>
        /// Stores the flag, copies it onto the buttons that the current MT_SingleState covers, then
        /// notifies the view and bumps newTaskID. mtkb is indexed [row, column], so it must already
        /// have been filled by LoadedCmd_Execute.
        /// </summary>
        public bool CurLedActiced
        {
            get { return curLedActiced; }
            set {
                curLedActiced = value;
                // SINGLE_KEY touches only the picked key, and there is no null check, so a key
                // must have been picked first. WASD touches a row group and ALL touches every
                // button; any other state value changes no button but still notifies.
                switch (MT_SingleState)
                {
                    case (byte)MT_STATE.SINGLE_KEY:
                        mtkb[curRowNum, curColNum].IsActived = value;
                        break;
                    case (byte)MT_STATE.WASD:
                        // The WASD group is the whole current row minus the cell at row 3, column
                        // 12. Empty grid cells are skipped.
                        for (uint i = 0; i < 18; i++)
                        {
                            if (curRowNum == 3 && i == 12)
                            {
                            }
                            else
                            {
                                if (mtkb[curRowNum, i] != null)
                                    mtkb[curRowNum, i].IsActived = value;
                            }
                        }
                        // Cell (3,12) is counted as part of row 0's group instead of row 3's.
                        // KeyCmd_Execute maps a click on it to (0,0) for the same reason.
                        if (curRowNum == 0)
                        {
                            mtkb[3, 12].IsActived = value;
                        }
                        break;
                    // Walks all 6×18 cells and skips empty grid positions.
                    case (byte)MT_STATE.ALL:
                        for (uint j = 0; j < 18; j++)
                        {
                            for (uint i = 0; i < 6; i++)
                            {
                                if (mtkb[i, j] != null)
                                    mtkb[i, j].IsActived = value;
                            }
                        }
                        break;
                }

                OnPropertyChanged("CurLedActiced");
                // Bumps newTaskID, the counter that UnloadedCmd_Execute copies into oldTaskID.
                newTaskID++;
            }
        }
        /// <summary>
        /// Works like CurLedActiced, but on Mode, and raises no PropertyChanged, so the OneWay
        /// binding made in CurLed_SetBinding does not push later mode changes to the picked button.
        /// The fan-out assignments set Mode directly instead.
        /// </summary>
        public byte CurLedMode
        {
            get { return curLedMode; }
            set { 
                curLedMode = value;
                switch (MT_SingleState)
                {
                    case (byte)MT_STATE.SINGLE_KEY:
                        mtkb[curRowNum, curColNum].Mode = value;
                        break;
                    case (byte)MT_STATE.WASD:
                        for (uint i = 0; i < 18; i++)
                        {
                            // Unlike the other setters, this null check comes before the (3,12)
                            // exclusion. The result is the same, because a non-null check followed
                            // by a skip touches the same cells.
                            if (mtkb[curRowNum, i] != null)
                            {
                                if (curRowNum == 3 && i == 12)
                                {
                                }
                                else
                                {
                                    mtkb[curRowNum, i].Mode = value;
                                }
                            }
                        }
                        if (curRowNum == 0)
                        {
                            mtkb[3, 12].Mode = value;
                        }
                        break;
                    case (byte)MT_STATE.ALL:
                        for (uint j = 0; j < 18; j++)
                        {
                            for (uint i = 0; i < 6; i++)
                            {
                                if (mtkb[i, j] != null)
                                    mtkb[i, j].Mode = value;
                            }
                        }
                        break;
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// Sets the color on the buttons in the current scope and notifies, which also updates the
        /// picked button through its OneWay binding. It does nothing when the same brush object is
        /// assigned again.
        /// </summary>
        public SolidColorBrush CurLedColor
        {
            get { return curLedColor; }
            set
            {
                // SolidColorBrush does not overload !=, so this compares references. A new brush
                // with the same RGB still counts as a change and bumps newTaskID.
                if (curLedColor != value)
                {
                    curLedColor = value;

                    switch (MT_SingleState)
                    {
                        case (byte)MT_STATE.SINGLE_KEY:
                            mtkb[curRowNum, curColNum].LedColor = value;
                            break;
                        case (byte)MT_STATE.WASD:
                            for (uint i = 0; i < 18; i++)
                            {
                                if (curRowNum == 3 && i == 12)
                                {
                                }
                                else
                                {
                                    if (mtkb[curRowNum, i] != null)
                                        mtkb[curRowNum, i].LedColor = value;
                                }
                            }
                            if (curRowNum == 0)
                            {
                                mtkb[3, 12].LedColor = value;
                            }
                            break;
                        case (byte)MT_STATE.ALL:
                            for (uint j = 0; j < 18; j++)
                            {
                                for (uint i = 0; i < 6; i++)
                                {
                                    if (mtkb[i, j] != null)
                                        mtkb[i, j].LedColor = value;
                                }
                            }
                            break;
                    }
                    OnPropertyChanged("CurLedColor");
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Alpha has no button counterpart, so it is read from and written to the device image
        /// directly, always at [column, row] of the current key. The getter always reports the
        /// current key's normally.a, whatever the scope.
        /// </summary>
        public byte CurLedA
        {
            get {
                return NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].normally.a; 
            }
            set {
                if (NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].normally.a != value)
                {
                    // The device image is a full array, so no null checks are needed here, unlike
                    // mtkb. The WASD branch first writes the whole row, then the row minus (3,12);
                    // the net effect covers the whole current row, plus (12,3) when the current
                    // row is 0.
                    switch (MT_SingleState)
                    {
                        case (byte)MT_STATE.SINGLE_KEY:
                            NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].normally.a = value;
                            break;
                        case (byte)MT_STATE.WASD:
                            for (uint i = 0; i < 18; i++)
                            {
                                NavigationViewModel.Instance.mixTop.led[i, curRowNum].normally.a = value;
                            }
                            for (uint j = 0; j < 18; j++)
                            {
                                if (curRowNum == 3 && j == 12)
                                {
                                }
                                else
                                {
                                    NavigationViewModel.Instance.mixTop.led[j, curRowNum].normally.a = value;
                                }
                            }
                            if (curRowNum == 0)
                            {
                                NavigationViewModel.Instance.mixTop.led[12, 3].normally.a = value;
                            }
                            break;
                        // Writes normally.a into all 18×6 device entries, including positions that
                        // have no on-screen button.
                        case (byte)MT_STATE.ALL:
                            for (uint j = 0; j < 18; j++)
                            {
                                for (uint i = 0; i < 6; i++)
                                {
                                    NavigationViewModel.Instance.mixTop.led[j, i].normally.a = value;
                                }
                            }
                            break;
                    }
                    OnPropertyChanged("CurLedA");
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Selects the editing scope (SINGLE_KEY, WASD or ALL). NONE and repeated values are
        /// ignored. A real change notifies CurLedReset rather than this property, so a binding on
        /// CurLedReset re-reads it and consumes any pending reset flag.
        /// </summary>
        public byte MT_SingleState
        {
            get { return lastState; }
            set
            {
                if (value != (byte)MT_STATE.NONE && lastState != value)
                {
                    lastState = value;
                    OnPropertyChanged("CurLedReset");
                }
            }
        }
        /// <summary>
        /// A one-shot flag. Setting it stages a reset, and the first read after that returns true
        /// and clears it, so each reset is reported to exactly one reader, normally
        /// PageThread_Proc.
        /// </summary>
        public bool CurLedReset
        {
            get
            {
                if (reset == true)
                {
                    reset = false;
                    return true;
                }
                return false;
            }
            // Restores the defaults for the current selection: inactive, mode 1 and RGB
            // (255,0,255), matching what PageThread_Proc later writes into the device image. It
            // then deactivates the buttons in the current scope.
            set
            {
                reset = value;
                // Writing the backing fields directly skips the public setters, so there is no
                // fan-out of mode or color, no notification, and only one newTaskID bump, below.
                curLedActiced = false;
                curLedMode = 1;
                curLedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                switch (MT_SingleState)
                {
                    case (byte)MT_STATE.SINGLE_KEY:
                        mtkb[curRowNum, curColNum].IsActived = false;
                        break;
                    case (byte)MT_STATE.WASD:
                        for (uint i = 0; i < 18; i++)
                        {
                            if (curRowNum == 3 && i == 12)
                            {
                            }
                            else
                            {
                                if (mtkb[curRowNum, i] != null)
                                    mtkb[curRowNum, i].IsActived = false;
                            }
                        }
                        if (curRowNum == 0)
                        {
                            mtkb[3, 12].IsActived = false;
                        }
                        break;
                    case (byte)MT_STATE.ALL:
                        for (uint j = 0; j < 18; j++)
                        {
                            for (uint i = 0; i < 6; i++)
                            {
                                if (mtkb[i, j] != null)
                                    mtkb[i, j].IsActived = false;
                            }
                        }
                        break;
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// Bound by the view to each key button; the constructor wires it to KeyCmd_Execute.
        /// </summary>
        public RelayCommand KeyCmd
        {
            get { return keyCmd; }
            set { keyCmd = value; }
        }
        /// <summary>
        /// Picks the clicked key. An open sub-page first gets its bindings released, so the
        /// previous button keeps its last values. Then the row and column are taken from the
        /// clicked button and the selector is shown. The parameter must be a MixTopKeyboardButton;
        /// anything else leaves curLed null, and the next line throws.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage != null)
            {
                CurLed_ClearBinding();
                CurPage = null;
            }
            curLed = parameter as MixTopKeyboardButton;
            curColNum = curLed.ColNum;
            curRowNum = curLed.RowNum;

            // In WASD scope, cell (3,12) is edited as part of row 0's group. For example, a click
            // on row 3, column 12 gives curRowNum 0 and curColNum 0, so the fan-outs cover row 0
            // plus (3,12).
            if (MT_SingleState == (byte)MT_STATE.WASD)
            {
                if (curColNum == 12 && curRowNum == 3)
                {
                    curRowNum = 0;
                    curColNum = 0;
                }
            }
            ShowSelector();
        }
        /// <summary>
        /// Releases bindings, hides the selector and closes any sub-page. If the page thread
        /// exists, it is paused through mre and the task counters are equalized. Then every
        /// on-screen key is written back into the device image.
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

            // mtkb is [row, column] and mixTop.led is [column, row], hence led[j, i] against
            // mtkb[i, j]. Positions with no button keep their device values.
            for (uint j = 0; j < 18; j++)
            {
                for (uint i = 0; i < 6; i++)
                {
                    if (mtkb[i, j] != null)
                    {
                        NavigationViewModel.Instance.mixTop.led[j, i].actived = Convert.ToByte(mtkb[i, j].IsActived);
                        NavigationViewModel.Instance.mixTop.led[j, i].mode = mtkb[i, j].Mode;
                        // The button color goes into the normally or breath slot chosen by the
                        // mode. Other modes, such as GRADIENT, copy only the activation state and
                        // the mode.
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
        /// The parameter must be a Grid whose children are all MixTopKeyboardButton, because the
        /// typed foreach casts each child and throws on any other type. The grid is rebuilt on
        /// every load, then filled from the device image, and the page is opened.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            mtkb = new MixTopKeyboardButton[6, 18];
            foreach (MixTopKeyboardButton k in (parameter as Grid).Children)
            {
                // When two buttons claim the same row and column, the first child in the grid's
                // order keeps the cell.
                if (mtkb[k.RowNum, k.ColNum] == null)
                    mtkb[k.RowNum, k.ColNum] = k;
            }
            LED_ViewToMode();
            // Goes through the PageCmd command rather than calling the method directly; OPEN
            // starts or resumes the page thread.
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Fills each button from its device entry at [column, row]. The color comes from the
        /// normally or breath slot that matches the stored mode; any other mode leaves the button's
        /// color unchanged.
        /// </summary>
        private void LED_ViewToMode()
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
                            k.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[k.ColNum, k.RowNum].normally.r, NavigationViewModel.Instance.mixTop.led[k.ColNum, k.RowNum].normally.g, NavigationViewModel.Instance.mixTop.led[k.ColNum, k.RowNum].normally.b));
                            break;
                        case MT_MODE_CMD.BREATH:
                            k.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[k.ColNum, k.RowNum].breath.r, NavigationViewModel.Instance.mixTop.led[k.ColNum, k.RowNum].breath.g, NavigationViewModel.Instance.mixTop.led[k.ColNum, k.RowNum].breath.b));
                            break;
                    }
                }
            }
            // Each load or import returns the scope to SINGLE_KEY. If the scope was WASD or ALL,
            // this raises the CurLedReset notification.
            MT_SingleState = (byte)MT_STATE.SINGLE_KEY;
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Dispatches a page command given as a string. Enum.Parse ignores case here and throws for
        /// any name that MixTopPageCmd does not define, so the view's command parameters must match
        /// its names.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            MixTopPageCmd cmd = (MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), (string)parameter, true);
            switch(cmd)
            {
                case MixTopPageCmd.OPEN:
                    // The page thread is created once with PageThreadInit(30). Later opens only
                    // signal mre again, resuming the thread that UnloadedCmd_Execute paused.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    IsEnabled = true;
                    break;
                case MixTopPageCmd.NORMALLY:
                    // NORMALLY and BREATH work the same way, each with its own color slot. The
                    // picked key's stored color is loaded from the device image, the key is
                    // activated, then it is bound to the Cur* properties and the color selector
                    // page is opened. A key must have been picked first, because curLed is used
                    // without a null check.
                    curLed.Mode = (byte)MT_MODE_CMD.NORMALLY;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].normally.r, NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].normally.g, NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].normally.b));
                    curLed.IsActived = true;
                    // Binding must come after the button's mode, color and activation are set,
                    // because CurLed_SetBinding copies them from the button into the Cur*
                    // properties.
                    CurLed_SetBinding();
                    // Both color modes open the same selector page.
                    CurPage = new Uri("Keyboard/Mix96/MixTopNormallySelecterView.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                case MixTopPageCmd.BREATH:
                    curLed.Mode = (byte)MT_MODE_CMD.BREATH;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].breath.r, NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].breath.g, NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].breath.b));
                    curLed.IsActived = true;
                    CurLed_SetBinding();
                    CurPage = new Uri("Keyboard/Mix96/MixTopNormallySelecterView.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                case MixTopPageCmd.GRADIENT:
                    // Gradient has no color to pick, so instead of binding, the mode and
                    // activation are pushed through the setters to every button in scope, and no
                    // sub-page stays open.
                    curLed.Mode = (byte)MT_MODE_CMD.GRADIENT;
                    curLed.IsActived = true;
                    CurLedMode = curLed.Mode;
                    CurLedActiced = curLed.IsActived;
                    PageCmd_Execute("SUB_CLOSE_OVER");
                    break;
                case MixTopPageCmd.RESET:
                    // Stages the one-shot reset that PageThread_Proc consumes, then closes any
                    // sub-page.
                    CurLedReset = true;
                    PageCmd.Execute("SUB_CLOSE_OVER");
                    break;
                case MixTopPageCmd.SELECTOR_RETURN:
                    // Returns from the selector without a mode change. The button is unchecked and
                    // deselected, but any bindings already on it are not cleared here.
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
                case MixTopPageCmd.EXPORT:
                    {
                        // Writes the MT_M1 memory to a .bin file that the user picks. A cancelled
                        // dialog does nothing.
                        SaveFileDialog dlg = new SaveFileDialog();
                        dlg.Filter = "bin|*.bin";
                        if (dlg.ShowDialog() == true)
                        {
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.MT_M1, true, dlg.FileName);
                        }
                    }
                    break;
                case MixTopPageCmd.IMPORT:
                    {
                        // EnabledLevel is lowered during import and raised again only on a failed
                        // or cancelled import, or with no device to send to. On success, restoring
                        // it is left to the file-over handling elsewhere.
                        MainWindowViewModel.Instance.EnabledLevel--;
                        OpenFileDialog dlg = new OpenFileDialog();
                        dlg.Filter = "bin|*.bin";
                        if (dlg.ShowDialog() == true)
                        {
                            // Here break leaves the switch. A failed load skips refreshing the
                            // buttons and queuing the device record.
                            if(NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.MT_M1, dlg.FileName) == false) 
                            { 
                                if(MainWindowViewModel.Instance.EnabledLevel < 0)
                                {
                                    MainWindowViewModel.Instance.EnabledLevel++;  
                                }
                                break;
                            }
                            // After a good load, the device image is copied to the buttons, which
                            // also resets the scope to SINGLE_KEY, and then the file-over record
                            // is queued.
                            LED_ViewToMode();
                            MT_FileOverCMD();
                        }
                        else
                        {
                            if(MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel++;  
                            }
                        }
                    }
                    break;
            }
        }
        #endregion
        #region Help Methods
        /// <summary>
        /// For each of color, mode and activation, the button's current value is first copied into
        /// the Cur* property, then the button is bound OneWay to that property. Seeding first means
        /// the fan-out in each setter starts from the button's own value, and the binding does not
        /// overwrite it with a stale one.
        /// </summary>
        private void CurLed_SetBinding()
        {
            CurLedColor = curLed.LedColor;
            curLed.SetBinding(MixTopKeyboardButton.LedColorProperty, new Binding() { Source = this, Path = new PropertyPath("CurLedColor"), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            CurLedMode = curLed.Mode;
            curLed.SetBinding(MixTopKeyboardButton.ModeProperty, new Binding() { Source = this, Path = new PropertyPath("CurLedMode"), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            CurLedActiced = curLed.IsActived;
            curLed.SetBinding(MixTopKeyboardButton.IsActivedProperty, new Binding() { Source = this, Path = new PropertyPath("CurLedActiced"), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        }
        /// <summary>
        /// Ends the edit of the picked key. ClearBinding removes the binding, and the property then
        /// falls back to its value without the binding. Each value is therefore assigned back right
        /// away, so the button keeps what was shown. Afterwards the button is unchecked and curLed
        /// becomes null, so a second call does nothing.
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
        /// ShowSelector and HideSelector only write when the visibility really changes, which
        /// avoids the unconditional notification in SelectorVisible.
        /// </summary>
        private void ShowSelector()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        private void HideSelector()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Writes one record into the current connection's send ring at writeAddr, then advances
        /// writeAddr. It indexes fastConnList with conn_index, so callers must check that
        /// conn_index is not -1 first. row and col are stored in the order col at byte 3, then row
        /// at byte 4.
        /// </summary>
        public void SendMTData(MT_Led led, byte row, byte col, bool is_reset,MT_CMD cmd)
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = row;
            // For a reset, byte 5 is 255 and no mode or color bytes are written. Otherwise byte 5
            // is the activation state and byte 6 is the mode.
            if (is_reset)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 255;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = led.actived;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = led.mode;
                // The color layout is chosen from the stored mode of the current key (curColNum,
                // curRowNum), not from the led argument. NORMALLY writes alpha and RGB into bytes
                // 7 to 10; BREATH writes RGB into bytes 8 to 10 only, and other modes write no
                // color bytes.
                switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].mode)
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
            // The ring has 512 slots: for example, writeAddr 511 becomes 512 and wraps to 0.
            // Nothing here checks whether a slot has been consumed yet.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        /// <summary>
        /// Each run on the page thread does nothing without a connection. Otherwise it first checks
        /// the one-shot reset, then syncs the current key into the device image and queues it with
        /// the current scope as the command byte.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {

                // Reading CurLedReset consumes the flag, so a staged reset is sent once. The
                // defaults are written only into the current key's device entry, whatever the
                // scope.
                if (CurLedReset)
                {
                    NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].actived = 0;
                    NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].mode = 1;
                    NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].normally.a = 255;
                    NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].normally.r = 255;
                    NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].normally.g = 0;
                    NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].normally.b = 255;
                    NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].breath.r = 255;
                    NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].breath.g = 0;
                    NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].breath.b = 255;
                    SendMTData(NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum], curRowNum, curColNum, true, (MT_CMD)MT_SingleState);
                    return;
                }
                // Activation and mode are plain fields, so they are copied here on the page
                // thread.
                NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].actived = Convert.ToByte(CurLedActiced);
                NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].mode = CurLedMode;
                // The color is read from a brush owned by the UI thread, and reading an unfrozen
                // brush from another thread throws. So the color copy is run synchronously on the
                // dispatcher before the record is built.
                Application.Current.Dispatcher.Invoke(new Action(CMD_New_Led_Cfg));
                SendMTData(NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum], curRowNum, curColNum, false, (MT_CMD)MT_SingleState);
            }
        }
        private void MT_FileOverCMD()
        {
            // With no connection (-1) there is no send buffer, so nothing is queued and the UI
            // enable level lowered by the import is raised back.
            if (NavigationViewModel.Instance.conn_index == -1)
            {
                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    MainWindowViewModel.Instance.EnabledLevel++;
                return;
            }
            // Queues a three-byte record (8, 8, 7) in the same 512-slot ring as SendMTData, to
            // tell the device that the imported file is loaded.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 7;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        /// <summary>
        /// Created on first read of Instance and replaceable through its setter. The public
        /// constructor does not register itself here.
        /// </summary>
        private static MixTopViewModel _Instance;
        public static MixTopViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MixTopViewModel();
                return _Instance;
            }
            set { _Instance = value; }
        }
        /// <summary>
        /// curLed is the key being edited, or null when none is picked. mtkb holds the buttons by
        /// [row, column], with null where no button exists.
        /// </summary>
        private Visibility selectorVisible = Visibility.Hidden;
        public MixTopKeyboardButton curLed;
        public MixTopKeyboardButton[,] mtkb;
        /// <summary>
        /// The current key's position. Note that mtkb uses [curRowNum, curColNum] and mixTop.led
        /// uses [curColNum, curRowNum]; both default to (0,0) until a key is clicked.
        /// </summary>
        private byte curColNum = 0;
        private byte curRowNum = 0;
        private bool curLedActiced = false;
        /// <summary>
        /// Mode of the current selection; it starts at 0 and is set to 1 by a reset.
        /// </summary>
        private byte curLedMode = 0;
        private SolidColorBrush curLedColor;
        /// <summary>
        /// Backs MT_SingleState; it starts in SINGLE_KEY scope.
        /// </summary>
        private byte lastState = (byte)MT_STATE.SINGLE_KEY;
        /// <summary>
        /// The one-shot flag behind CurLedReset.
        /// </summary>
        private bool reset = false;
        private RelayCommand keyCmd;
        /// <summary>
        /// Only wires KeyCmd; the grid, the selector and the page thread are set up later by
        /// LoadedCmd_Execute and the OPEN command.
        /// </summary>
        public MixTopViewModel()
        {
            KeyCmd = new RelayCommand(new Action<object>(KeyCmd_Execute));
        }
        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke. It copies the RGB of CurLedColor into
        /// the current key's normally or breath slot, chosen by its stored mode. Nothing is copied
        /// before any color has been set (CurLedColor is null) or when the mode is any other value.
        /// </summary>
        private void CMD_New_Led_Cfg()
        {
            if (CurLedColor != null)
            {
                switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].mode)
                {
                    case MT_MODE_CMD.NORMALLY:
                        NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].normally.r = CurLedColor.Color.R;
                        NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].normally.g = CurLedColor.Color.G;
                        NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].normally.b = CurLedColor.Color.B;
                        break;
                    case MT_MODE_CMD.BREATH:
                        NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].breath.r = CurLedColor.Color.R;
                        NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].breath.g = CurLedColor.Color.G;
                        NavigationViewModel.Instance.mixTop.led[curColNum, curRowNum].breath.b = CurLedColor.Color.B;
                        break;
                }
            }
        }
        #endregion
    }
}
