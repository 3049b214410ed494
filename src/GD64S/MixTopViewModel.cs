/*
 * Drives the per-key lighting editor for a keyboard laid out as 5 rows by 14 columns. On load it
 * builds a button grid from a WPF Grid and paints each key from the stored mixTop LED table; on
 * unload it copies the buttons back into that table. Clicking a key selects it and shows a mode
 * selector. Normally or Breath binds the key to the view model's colour, mode and on/off
 * properties and opens a sub-page, while Gradient and Reset apply at once. Each edit increments
 * newTaskID, and PageThread_Proc writes one packet for the selected key into the connected
 * device's send ring buffer, with buttons indexed [row, col] but the table [col, row].
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace RenraDex.Keyboard.GD64S {
    public class MixTopViewModel : ViewModelBase {
        static MixTopViewModel instance = null;

        /// <summary>
        /// Created lazily on first read; the setter lets callers replace the shared instance, and
        /// setting it to null makes the next read build a new one.
        /// </summary>
        public static MixTopViewModel Instance {
            get {
                if (instance == null) {
                    instance = new MixTopViewModel();
                }
                return MixTopViewModel.instance;
            }
            set {
                MixTopViewModel.instance = value;
            }
        }

        /// <summary>
        /// The key being edited, set by KeyCmd_Execute and cleared by CurLed_ClearBinding or the
        /// selector's return command. col and row hold its position and keep the last key's values
        /// after curLed is cleared, and PageThread_Proc keeps using them.
        /// </summary>
        public MixTopKeyboardButton curLed = null;
        byte col = 0, row = 0;

        /// <summary>
        /// Left margins for two key positions; FnMargin and AltMargin hand them out swapped
        /// depending on the firmware string.
        /// </summary>
        Thickness fn = new Thickness(481, 182, 0, 0);
        Thickness alt = new Thickness(528, 182, 0, 0);
        /// <summary>
        /// When the last character of RomVer is "l", Fn sits at x=481 and Alt at x=528; any other
        /// ending swaps them. RomVer must be non-empty, since Substring(-1, 1) throws.
        /// </summary>
        public Thickness FnMargin {
            get {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "l") {
                    return fn;
                } else {
                    return alt;
                }
            }
        }
        public Thickness AltMargin {
            get {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "l") {
                    return alt;
                } else {
                    return fn;
                }
            }
        }

        /// <summary>
        /// Reads and writes the device configuration directly rather than a local field, and bumps
        /// the navigation model's newTaskID only when the value changes, so setting the same speed
        /// again queues no work. No property-change notification is raised.
        /// </summary>
        public byte MT_BreathSpeed {
            get { return NavigationViewModel.Instance.devCfg.mtBreathSpeed; }
            set {
                if (NavigationViewModel.Instance.devCfg.mtBreathSpeed != value) {
                    NavigationViewModel.Instance.devCfg.mtBreathSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        /// <summary>
        /// Same pattern as MT_BreathSpeed, for the gradient speed.
        /// </summary>
        public byte MT_GradientSpeed {
            get { return NavigationViewModel.Instance.devCfg.mtGradientSpeed; }
            set {
                if (NavigationViewModel.Instance.devCfg.mtGradientSpeed != value) {
                    NavigationViewModel.Instance.devCfg.mtGradientSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }

        /// <summary>
        /// Hidden until a key is clicked, so the mode selector only appears with a key selected.
        /// </summary>
        Visibility selectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible {
            get { return selectorVisible; }
            set { selectorVisible = value; NotifyPropertyChanged("SelectorVisible"); }
        }


        bool activedDev;
        /// <summary>
        /// Setting it spreads the value according to MixTopRegion: region 1 changes only the
        /// selected key, 2 every key in its row (columns 0 to 13, skipping empty slots), 5 every
        /// key on the board; any other region changes only this field. newTaskID is incremented
        /// even when the value is unchanged.
        /// </summary>
        public bool CurLedActiced {
            get { return activedDev; }
            set {
                activedDev = value;
                switch (MixTopRegion) {
                    case 1:
                        mtkb[row, col].IsActived = value;
                        break;
                    case 2:
                        for (uint n = 0; n < 14; n++) {
                            if (mtkb[row, n] != null) {
                                mtkb[row, n].IsActived = value;
                            }
                        }
                        break;
                    case 5:
                        for (uint m = 0; m < 14; m++) {
                            for (uint n = 0; n < 5; n++) {
                                if (mtkb[n, m] != null) {
                                    mtkb[n, m].IsActived = value;
                                }
                            }
                        }
                        break;
                }
                
                NotifyPropertyChanged("CurLedActiced");
                newTaskID++;
            }
        }
        byte mode_gradient;
        /// <summary>
        /// Spreads the value by region like CurLedActiced and increments newTaskID, but raises no
        /// change notification.
        /// </summary>
        public byte CurLedMode {
            get { return mode_gradient; }
            set {
                mode_gradient = value;
                switch (MixTopRegion) {
                    case 1:
                        mtkb[row, col].Mode = value;
                        break;
                    case 2:
                        for (uint n = 0; n < 14; n++) {
                            if (mtkb[row, n] != null) {
                                mtkb[row, n].Mode = value;
                            }
                        }
                        break;
                    case 5:
                        for (uint m = 0; m < 14; m++) {
                            for (uint n = 0; n < 5; n++) {
                                if (mtkb[n, m] != null) {
                                    mtkb[n, m].Mode = value;
                                }
                            }
                        }
                        break;
                }
                newTaskID++;
            }
        }

        SolidColorBrush curLedColor;
        /// <summary>
        /// Only a different brush reference counts as a change, so assigning a new brush of the
        /// same colour still spreads it over the region and queues work.
        /// </summary>
        public SolidColorBrush CurLedColor {
            get { return curLedColor; }
            set {
                if (curLedColor != value) {
                    curLedColor = value;

                    switch (MixTopRegion) {
                        case 1:
                            mtkb[row, col].LedColor = value;
                            break;
                        case 2:
                            for (uint n = 0; n < 14; n++) {
                                if (mtkb[row, n] != null) {
                                    mtkb[row, n].LedColor = value;
                                }
                            }
                            break;
                        case 5:
                            for (uint m = 0; m < 14; m++) {
                                for (uint n = 0; n < 5; n++) {
                                    if (mtkb[n, m] != null) {
                                        mtkb[n, m].LedColor = value;
                                    }
                                }
                            }
                            break;
                    }

                    NotifyPropertyChanged("CurLedColor");
                    newTaskID++;
                }
            }
        }

        byte mixTopRegion = 1;
        /// <summary>
        /// As the setters use it, 1 means one key, 2 the key's row and 5 the whole board. Zero is
        /// ignored and setting the current value raises no notification. The value is also sent as
        /// byte 4 of each device packet.
        /// </summary>
        public byte MixTopRegion {
            get { return mixTopRegion; }
            set {
                if (value != 0 && mixTopRegion != value) {
                    mixTopRegion = value;
                    NotifyPropertyChanged("MixTopRegion");
                }
            }
        }

        /// <summary>
        /// Buttons indexed [row, col], 5 rows by 14 columns, with null where no button sits. It is
        /// built in LoadedCmd_Execute, so the CurLed setters need the page loaded first.
        /// </summary>
        public RenraDex.UserControl.MixTopKeyboardButton[,] mtkb;
        bool curLedReset;
        /// <summary>
        /// A one-shot flag: the getter returns true at most once per set and then clears it, so the
        /// first reader, PageThread_Proc, consumes the reset request and any other read would
        /// swallow it. The setter resets view model and buttons whatever value is passed; only true
        /// leaves a request pending.
        /// </summary>
        public bool CurLedReset {
            get {
                if (curLedReset) {
                    curLedReset = false;
                    return true;
                }
                return false;
            }
            set {
                curLedReset = value;
                // Backing fields are written directly so the spreading setters don't run; the
                // switch below does the region work explicitly and only the colour raises a
                // notification.
                activedDev = false;
                mode_gradient = 1;
                curLedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                NotifyPropertyChanged("CurLedColor");
                // Reset switches the affected buttons off in the UI and puts them back to steady
                // mode with the default colour; the stored colours are reset by the page thread,
                // and only for the selected key.
                switch (MixTopRegion) {
                    case 1:
                        mtkb[row, col].IsActived = false;
                        mtkb[row, col].Mode = 1;
                        mtkb[row, col].LedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                    break;
                    case 2:
                        for (uint n = 0; n < 14; n++) {
                            if (mtkb[row, n] != null) {
                                mtkb[row, n].IsActived = false;
                                mtkb[row, n].Mode = 1;
                                mtkb[row, n].LedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                            }
                        }
                    break;
                    case 5:
                        for (uint m = 0; m < 14; m++) {
                            for (uint n = 0; n < 5; n++) {
                                if (mtkb[n, m] != null) {
                                    mtkb[n, m].IsActived = false;
                                    mtkb[n, m].Mode = 1;
                                    mtkb[n, m].LedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                                }
                            }
                        }
                    break;
                }
                newTaskID++;
            }
        }

        /// <summary>
        /// Copies the key's colour, mode and on/off state into the view model before binding each
        /// property. The setters then spread them across the region and queue a device update, and
        /// the binding's first value matches what the key already shows. Binding first would
        /// repaint the key with whatever the view model held for the previous key. The bindings are
        /// one-way, so view-model changes repaint the key but edits on the key don't flow back.
        /// curLed must be set.
        /// </summary>
        void CurLed_CreateBinding() {
            CurLedColor = curLed.LedColor;
            curLed.SetBinding(MixTopKeyboardButton.LedColorProperty, new Binding() {
                Source = this,
                Path = new PropertyPath("CurLedColor"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            CurLedMode = curLed.Mode;
            curLed.SetBinding(MixTopKeyboardButton.ModeProperty, new Binding() {
                Source = this,
                Path = new PropertyPath("CurLedMode"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            CurLedActiced = curLed.IsActived;
            curLed.SetBinding(MixTopKeyboardButton.IsActivedProperty, new Binding() {
                Source = this,
                Path = new PropertyPath("CurLedActiced"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }
        /// <summary>
        /// Clearing a binding removes the key's bound value, so each property is reassigned from
        /// the view model right after its binding is cleared, keeping the last edited state
        /// visible. Does nothing when no key is selected; otherwise the key ends unchecked and
        /// deselected.
        /// </summary>
        public void CurLed_ClearBinding() {
            if (curLed != null) {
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

        Helpers.RelayCommand keyCmd;
        public Helpers.RelayCommand KeyCmd {
            get {
                return this.keyCmd;
            }
            set {
                this.keyCmd = value;
            }
        }
        /// <summary>
        /// Handles a key click: closes any open sub-page, records the clicked button and its
        /// position, and shows the mode selector. The parameter must be a MixTopKeyboardButton;
        /// anything else leaves curLed null and reading ColNum throws.
        /// </summary>
        public void KeyCmd_Execute(object parameter) {
            if(CurPage != null) {
                CurPage = null;
            }

            curLed = (parameter as MixTopKeyboardButton);
            col = curLed.ColNum;
            row = curLed.RowNum;
            SelectorVisible_Enable();
        }

        public MixTopViewModel() : base() {
            KeyCmd = new Helpers.RelayCommand(KeyCmd_Execute);
        }
        /// <summary>
        /// Releases the selected key and closes the selector and sub-page, then writes every
        /// button's state back into the LED table, where LoadedCmd_Execute reads it on the next
        /// load.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter) {
            CurLed_ClearBinding();
            SelectorVisible_Disable();
            CurPage = null;

            // 线程同步
            if(tPage != null) {
                // Undoes the mre.Set from the Open command and levels oldTaskID with newTaskID;
                // only done once PageThreadInit has created the page thread.
                mre.Reset();
                oldTaskID = newTaskID;
            }
            // i is the column and j the row, hence mtkb[j, i] against led[i, j]: the button at row
            // 2, column 7 is written to led[7, 2]. The colour goes to the normally or breath slot
            // chosen by the key's mode, and for gradient (3) or any other mode the stored colours
            // stay as they were. PageThread_Proc stores only the selected key, so this pass is
            // what saves row and whole-board edits into the table.
            for (uint i = 0; i < 14; i++) {
                for (uint j = 0; j < 5; j++) {
                    if(mtkb[j,i] != null) {
                        NavigationViewModel.Instance.mixTop.led[i, j].actived = Convert.ToByte(mtkb[j, i].IsActived);
                        NavigationViewModel.Instance.mixTop.led[i, j].mode = mtkb[j, i].Mode;
                        switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[i, j].mode) {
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
        /// Expects a Grid whose children are all MixTopKeyboardButton; any other child makes the
        /// foreach cast throw. Each button needs RowNum below 5 and ColNum below 14. The array is
        /// rebuilt on each load; if two buttons share a position only the first goes into mtkb,
        /// though both are painted from the table.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter) {
            mtkb = new MixTopKeyboardButton[5, 14];
            foreach (MixTopKeyboardButton b in (parameter as Grid).Children) {
                if(mtkb[b.RowNum,b.ColNum] == null) {
                    mtkb[b.RowNum, b.ColNum] = b;
                }

                b.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mixTop.led[b.ColNum,b.RowNum].actived);
                b.Mode = NavigationViewModel.Instance.mixTop.led[b.ColNum, b.RowNum].mode;
                // Gradient and other modes keep whatever LedColor the button already has, because
                // the table holds colours only for normally and breath.
                switch ((MT_MODE_CMD)b.Mode) {
                    case MT_MODE_CMD.NORMALLY:
                        b.LedColor = new SolidColorBrush(
                            Color.FromRgb(
                                NavigationViewModel.Instance.mixTop.led[b.ColNum, b.RowNum].normally.r,
                                NavigationViewModel.Instance.mixTop.led[b.ColNum, b.RowNum].normally.g,
                                NavigationViewModel.Instance.mixTop.led[b.ColNum, b.RowNum].normally.b
                            )
                        );
                        break;
                    case MT_MODE_CMD.BREATH:
                        b.LedColor = new SolidColorBrush(
                            Color.FromRgb(
                                NavigationViewModel.Instance.mixTop.led[b.ColNum, b.RowNum].breath.r,
                                NavigationViewModel.Instance.mixTop.led[b.ColNum, b.RowNum].breath.g, 
                                NavigationViewModel.Instance.mixTop.led[b.ColNum, b.RowNum].breath.b
                            )
                        );
                        break;
                    default:
                        break;
                }
            }

            // A load starts in single-key region and then runs Open to create or resume the page
            // thread.
            MixTopRegion = 1;
            PageCmd.Execute("Open");
        }
        public override bool PageCmd_CanExecute(object parameter) {
            return true;
        }
        /// <summary>
        /// The parameter is parsed case-insensitively as a MixTopPageCmd name, so "Open" and
        /// "Sub_Close_Over" match; an unknown name throws. Normally, Breath and Gradient need a key
        /// selected through KeyCmd_Execute first.
        /// </summary>
        public override void PageCmd_Execute(object parameter) {
            MixTopPageCmd current = (MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), (String)parameter, true);
            switch (current) {
                case MixTopPageCmd.OPEN:
                    // The page thread is created once, with 30 passed to PageThreadInit, and
                    // outlives unload; later opens only Set mre again.
                    if (tPage == null) {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    IsEnabled = true;
                    break;
                case MixTopPageCmd.NORMALLY:
                    // Mode and colour are set on the key before binding, so CurLed_CreateBinding
                    // copies them into the view model and spreads them over the region. The colour
                    // is the key's last stored normally colour, looked up as led[col, row].
                    curLed.Mode = 1;
                    curLed.LedColor = new SolidColorBrush(
                        Color.FromRgb(
                            NavigationViewModel.Instance.mixTop.led[col, row].normally.r,
                            NavigationViewModel.Instance.mixTop.led[col, row].normally.g,
                            NavigationViewModel.Instance.mixTop.led[col, row].normally.b
                        )
                    );
                    curLed.IsActived = true;
                    CurLed_CreateBinding();
                    CurPage = new Uri("Keyboard/GD64S/GD64S_MixTopPage.xaml", UriKind.Relative);
                    SelectorVisible_Disable();
                    break;
                case MixTopPageCmd.BREATH:
                    // As Normally, with mode 2 and the key's stored breath colour.
                    curLed.Mode = 2;
                    curLed.LedColor = new SolidColorBrush(
                        Color.FromRgb(
                            NavigationViewModel.Instance.mixTop.led[col, row].breath.r,
                            NavigationViewModel.Instance.mixTop.led[col, row].breath.g,
                            NavigationViewModel.Instance.mixTop.led[col, row].breath.b
                        )
                    );
                    curLed.IsActived = true;
                    CurLed_CreateBinding();
                    CurPage = new Uri("Keyboard/GD64S/GD64S_MixTopPage.xaml", UriKind.Relative);
                    SelectorVisible_Disable();
                    break;
                case MixTopPageCmd.GRADIENT:
                    // Gradient has no colour to edit, so there is no binding or sub-page. Setting
                    // CurLedMode and CurLedActiced directly spreads mode 3 and the on state over
                    // the region and queues the device update before the sub-page is closed.
                    curLed.Mode = 3;
                    curLed.IsActived = true;
                    CurLedMode = curLed.Mode;
                    CurLedActiced = curLed.IsActived;
                    PageCmd_Execute("Sub_Close_Over");
                    break;
                case MixTopPageCmd.RESET:
                    // Setting the flag resets the region's keys at once and leaves a request that
                    // PageThread_Proc consumes to send the reset packet.
                    CurLedReset = true;
                    PageCmd.Execute("Sub_Close_Over");
                    break;
                case MixTopPageCmd.SELECTOR_RETURN:
                    // Closing the selector without choosing a mode unchecks and releases the key,
                    // if one is selected.
                    SelectorVisible_Disable();
                if (curLed != null) {
                    curLed.IsChecked = false;
                    curLed = null;
                }
                    break;
                case MixTopPageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Both helpers assign only on a real change, because the SelectorVisible setter raises a
        /// notification on every assignment.
        /// </summary>
        void SelectorVisible_Enable() {
            if (SelectorVisible != Visibility.Visible) {
                SelectorVisible = Visibility.Visible;
            }
        }
        void SelectorVisible_Disable() {
            if (SelectorVisible == Visibility.Visible) {
                SelectorVisible = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Does nothing without a connection (conn_index -1). Otherwise it records the selected
        /// key's on/off state and mode in the LED table and fills the send-buffer row at writeAddr.
        /// Bytes 0 and 1 are 0x08, 2 the column, 3 the row and 4 the region. A reset sets byte 5 to
        /// 0xff; otherwise byte 5 is on/off, 6 the mode and 7 to 9 the RGB colour. Only the
        /// selected key's table entry is written, even for row or board regions.
        /// </summary>
        public override void PageThread_Proc() {
            if (NavigationViewModel.Instance.conn_index != -1) {
                NavigationViewModel.Instance.mixTop.led[col, row].actived = Convert.ToByte(CurLedActiced);
                NavigationViewModel.Instance.mixTop.led[col, row].mode = CurLedMode;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = MixTopRegion;

                // Reading CurLedReset clears the flag, so the reset packet goes out once. The
                // table entry gets the same defaults the setter gave the buttons, overwriting the
                // on/off and mode written just above: off, mode 1 and both colours ff00ff.
                if (CurLedReset) {
                    // 重置
                    NavigationViewModel.Instance.mixTop.led[col, row].actived = 0;
                    NavigationViewModel.Instance.mixTop.led[col, row].mode = 1;
                    NavigationViewModel.Instance.mixTop.led[col, row].normally.r = 0xff;
                    NavigationViewModel.Instance.mixTop.led[col, row].normally.g = 0x00;
                    NavigationViewModel.Instance.mixTop.led[col, row].normally.b = 0xff;
                    NavigationViewModel.Instance.mixTop.led[col, row].breath.r = 0xff;
                    NavigationViewModel.Instance.mixTop.led[col, row].breath.g = 0x00;
                    NavigationViewModel.Instance.mixTop.led[col, row].breath.b = 0xff;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0xff;
                } else {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = Convert.ToByte(CurLedActiced);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = CurLedMode;

                    // The brush belongs to the UI thread, so its colour is read through the
                    // dispatcher. Invoke waits for the lambda, so bytes 7 to 9 are filled before
                    // writeAddr advances. With no colour set yet, the stored colours and bytes 7
                    // to 9 are left as they were.
                    Application.Current.Dispatcher.Invoke(() => {
                        if (this.curLedColor != null) {
                            switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[col, row].mode) {
                                case MT_MODE_CMD.NORMALLY:
                                    NavigationViewModel.Instance.mixTop.led[col, row].normally.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mixTop.led[col, row].normally.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mixTop.led[col, row].normally.b = CurLedColor.Color.B;
                                    break;
                                case MT_MODE_CMD.BREATH:
                                    NavigationViewModel.Instance.mixTop.led[col, row].breath.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mixTop.led[col, row].breath.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mixTop.led[col, row].breath.b = CurLedColor.Color.B;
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

                // Advances to the next ring-buffer row and wraps after 512 rows, so row 511 is
                // followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }

    /// <summary>
    /// Backs the Normally colour sub-page as a lazily created singleton. Open, Save and Cancel take
    /// no action. Close releases the key binding held by MixTopViewModel, leaving the key at its
    /// last edited colour, and then disables the page.
    /// </summary>
    public class MT_NormallyViewModel : ViewModelBase {
        static MT_NormallyViewModel instance = null;

        public static MT_NormallyViewModel Instance {
            get {
                if (instance == null) {
                    instance = new MT_NormallyViewModel();
                }
                return MT_NormallyViewModel.instance;
            }
            set {
                MT_NormallyViewModel.instance = value;
            }
        }

        public MT_NormallyViewModel() : base() {
        }

        /// <summary>
        /// Enables the page on load and runs the Open command, which takes no action.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter) {
            IsEnabled = true;
            PageCmd_Execute("Open");
        }

        public override void PageCmd_Execute(object parameter) {
            // Parsed case-insensitively, like the main page's commands; an unknown name throws.
            MT_NormallyPageCMD current = (MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), (String)parameter, true);
            switch (current) {
                case MT_NormallyPageCMD.OPEN:
                    break;
                case MT_NormallyPageCMD.SAVE:
                    break;
                case MT_NormallyPageCMD.CANCEL:
                    break;
                case MT_NormallyPageCMD.CLOSE:
                    MixTopViewModel.Instance.CurLed_ClearBinding();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
    }
}
