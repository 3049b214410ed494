/*
 * Drives the mix-top LED editor page. Loading collects the key buttons of a Grid into a one-row,
 * twenty-column array and seeds each from the shared mixTop.led table. Clicking a button records
 * it and shows the mode selector, and choosing a mode binds that button's colour, mode and active
 * state to the CurLed* properties. Those setters copy each value onto one button, its row or row 0
 * according to MixTopRegion, and bump newTaskID. PageThread_Proc packs the selected position into
 * a ten-byte record at the connection's send buffer write index, and unloading writes every
 * button's state back into mixTop.led.
 */
using RenraDex.Keyboard.Mon65;
using RenraDex.UserControl;
using Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace RenraDex.Keyboard.Mon65
{
    public class MixTopViewModel : ViewModelBase
    {
        private static MixTopViewModel _instance;
        /// <summary>
        /// Buttons indexed [row, col]. LoadedCmd_Execute rebuilds this as 1 by 20, so a column with
        /// no button stays null, which the loops below check.
        /// </summary>
        public MixTopKeyboardButton[,] mtkb;
        /// <summary>
        /// Button chosen with KeyCmd, or null when none is selected. While a mode page is open, its
        /// LedColor, Mode and IsActived are one-way bound to the CurLed* properties.
        /// </summary>
        public MixTopKeyboardButton curLed;
        /// <summary>
        /// Position of the last chosen button. It outlives curLed being cleared and indexes both
        /// mtkb[row, col] and the transposed mixTop.led[col, row].
        /// </summary>
        byte col;
        byte row;
        /// <summary>
        /// Backing values that the bound button follows. The CurLedReset setter overwrites them
        /// without going through their setters.
        /// </summary>
        bool _curLedActiced;
        byte _curLedMode;
        SolidColorBrush _curLedColor;
        /// <summary>
        /// One-shot flag, set through CurLedReset and consumed by the first read of its getter.
        /// </summary>
        bool _curLedReset;

        public static MixTopViewModel Instance
        {
            get
            {
                // 如果实例尚未创建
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
        Thickness _FnMargin = new Thickness(481, 182, 0, 0);
        Thickness _AltMargin = new Thickness(528, 182, 0, 0);
        /// <summary>
        /// The two positions swap on the last character of RomVer. When it is "C", FnMargin gives
        /// 481,182 and AltMargin gives 528,182; otherwise they are reversed. An empty RomVer makes
        /// Substring(-1, 1) throw ArgumentOutOfRangeException.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "C")
                    return _FnMargin;
                else return _AltMargin;
            }
        }
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "C")
                    return _AltMargin ;
                else return _FnMargin;
            }
        }
        Visibility _selectorVisible = Visibility.Hidden;
        /// <summary>
        /// Region 1, a single key, is the default. The CurLed* setters also handle 2 and 5; any
        /// other value only updates their backing fields.
        /// </summary>
        byte _MixTopRegion = 1;
        /// <summary>
        /// Reads and writes the device config directly. NavigationViewModel's newTaskID rises only
        /// on a real change, and no PropertyChanged is raised.
        /// </summary>
        public byte MT_BreathSpeed
        {
            get { return NavigationViewModel.Instance.devCfg.mtBreathSpeed; }
            set
            {
                if (NavigationViewModel.Instance.devCfg.mtBreathSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.mtBreathSpeed = value;
                    NavigationViewModel.Instance.newTaskID ++;
                }
            }
        }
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
        public Visibility SelectorVisible
        {
            get { return _selectorVisible; }
            set
            {
                _selectorVisible = value;
                this.RaisePropertyChanged("SelectorVisible");
            }
        }
        /// <summary>
        /// Region 1 touches only mtkb[row, col], which must be non-null. Region 2 walks columns 0
        /// to 19 of the selected row, and region 5 walks the same columns of row 0; since mtkb has
        /// one row, both reach the same buttons. Every set raises PropertyChanged and bumps
        /// newTaskID, even when the value is unchanged.
        /// </summary>
        public bool CurLedActiced
        {
            get { return _curLedActiced; }
            set
            {
                _curLedActiced = value;
                switch (MixTopRegion)
                {
                    case 1:
                        mtkb[row, col].IsActived = value;
                        break;
                    case 2:
                        for (int c = 0; c < 20; c++)
                        {
                            if (mtkb[row, c] != null)
                            {
                                mtkb[row, c].IsActived = value;
                            }
                        }
                        break;
                    case 5:
                        for (int c = 0; c < 20; c++)
                        {
                            for (int r = 0; r < 1; r++)
                            {
                                if (mtkb[r, c] != null)
                                {
                                    mtkb[r, c].IsActived = value;
                                }
                            }
                        }
                        break;
                }
                this.RaisePropertyChanged("CurLedActiced");
                newTaskID++;
            }
        }
        /// <summary>
        /// Uses the same region fan-out as CurLedActiced, but raises no PropertyChanged, so buttons
        /// receive the mode only through the direct assignments here. newTaskID still rises on
        /// every set.
        /// </summary>
        public byte CurLedMode
        {
            get { return _curLedMode; }
            set
            {
                _curLedMode = value;
                switch (MixTopRegion)
                {
                    case 1:
                        mtkb[row, col].Mode = value;
                        break;
                    case 2:
                        for (int c = 0; c < 20; c++)
                        {
                            if (mtkb[row, c] != null)
                            {
                                mtkb[row, c].Mode = value;
                            }
                        }
                        break;
                    case 5:
                        for (int c = 0; c < 20; c++)
                        {
                            for (int r = 0; r < 1; r++)
                            {
                                if (mtkb[r, c] != null)
                                {
                                    mtkb[r, c].Mode = value;
                                }
                            }
                        }
                        break;
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// Unlike the other two setters, setting the same brush again does nothing. The test
        /// compares references, so a new brush with an equal colour still propagates and bumps
        /// newTaskID.
        /// </summary>
        public SolidColorBrush CurLedColor
        {
            get { return _curLedColor; }
            set
            {
                if (_curLedColor != value)
                {
                    _curLedColor = value;
                    switch (MixTopRegion)
                    {
                        case 1:
                            mtkb[row, col].LedColor = value;
                            break;
                        case 2:
                            for (int c = 0; c < 20; c++)
                            {
                                if (mtkb[row, c] != null)
                                {
                                    mtkb[row, c].LedColor = value;
                                }
                            }
                            break;
                        case 5:
                            for (int c = 0; c < 20; c++)
                            {
                                for (int r = 0; r < 1; r++)
                                {
                                    if (mtkb[r, c] != null)
                                    {
                                        mtkb[r, c].LedColor = value;
                                    }
                                }
                            }
                            break;
                    }
                    this.RaisePropertyChanged("CurLedColor");
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Zero is rejected and an equal value is ignored, so writing 0 keeps the previous region
        /// and no event fires.
        /// </summary>
        public byte MixTopRegion
        {
            get { return _MixTopRegion; }
            set
            {
                if (value != 0 && _MixTopRegion != value)
                {
                    _MixTopRegion = value;
                    this.RaisePropertyChanged("MixTopRegion");
                }
            }
        }
        /// <summary>
        /// Reading is destructive: true is returned once, then the flag stays false until set
        /// again. Any other reader therefore consumes a pending reset before PageThread_Proc sees
        /// it.
        /// </summary>
        public bool CurLedReset
        {
            get
            {
                if (_curLedReset == true)
                {
                    _curLedReset = false;
                    return true;
                }
                else
                    return false;
            }
            // Whatever value is assigned, the backing fields return to inactive, NORMALLY and
            // colour (255, 0, 255) without using their setters. Only IsActived is cleared on the
            // region's buttons; their mode and colour stay as they were, and no PropertyChanged
            // fires.
            set
            {
                _curLedReset = value;
                _curLedActiced = false;
                _curLedMode = (byte)MT_MODE_CMD.NORMALLY;
                _curLedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                switch (MixTopRegion)
                {
                    case 1:
                        mtkb[row, col].IsActived = false;
                        break;
                    case 2:
                        for (int c = 0; c < 20; c++)
                        {
                            if (mtkb[row, c] != null)
                            {
                                mtkb[row, c].IsActived = false;
                            }
                        }
                        break;
                    case 5:
                        for (int c = 0; c < 20; c++)
                        {
                            for (int r = 0; r < 1; r++)
                            {
                                if (mtkb[r, c] != null)
                                {
                                    mtkb[r, c].IsActived = false;
                                }
                            }
                        }
                        break;
                }
                newTaskID++;
            }
        }

        public MixTopViewModel()
        {
            KeyCmd = new RelayCommand(this.KeyCmd_Execute);
        }
        /// <summary>
        /// Each value is copied from the button into the view model first, which spreads it over
        /// the current region, and only then bound one-way. Binding first would overwrite the
        /// button with the previous CurLed* value. For example, with region 2 the selected key's
        /// colour is pushed to every key in its row.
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
        /// ClearBinding drops the bound value, so each property is reassigned from the view model
        /// right after to keep what the user chose. The button is then unchecked and forgotten.
        /// With no selection, nothing happens.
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
        public RelayCommand KeyCmd { get; set; }
        /// <summary>
        /// Any open mode page is dropped first, so the previous button keeps its values and loses
        /// its bindings. The parameter must be a MixTopKeyboardButton; anything else leaves curLed
        /// null, and the ColNum read throws NullReferenceException.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage != null)
            {
                CurLed_ClearBinding();
                CurPage = null;
            }
            curLed = parameter as MixTopKeyboardButton;
            col = curLed.ColNum;
            row = curLed.RowNum;
            SelectorVisible_Set(Visibility.Visible);
        }
        /// <summary>
        /// Assigns only when the selector is not already visible, so repeated clicks raise no extra
        /// PropertyChanged.
        /// </summary>
        private void SelectorVisible_Set(Visibility visibility)
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = visibility;
            }
        }
        private void SelectorVisible_Cls()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Bindings are cleared before the copy below so every button holds its final values.
            // If the page thread exists, its mre is reset and oldTaskID is set equal to newTaskID.
            CurLed_ClearBinding();
            SelectorVisible_Cls();
            CurPage = null;
            if (tPage != null)
            {
                mre.Reset();
                oldTaskID = newTaskID;
            }
            // Copies each present button into mixTop.led, whose index order is [col, row], the
            // reverse of mtkb. Colour is stored only for NORMALLY or BREATH, and those buttons
            // need a non-null LedColor; other modes leave the saved colours as they were.
            for (int c = 0; c < 20; c++)
            {
                for (int r = 0; r < 1; r++)
                {
                    if (mtkb[r, c] != null)
                    {
                        NavigationViewModel.Instance.mixTop.led[c, r].actived = Convert.ToByte(mtkb[r, c].IsActived);
                        NavigationViewModel.Instance.mixTop.led[c, r].mode = mtkb[r, c].Mode;
                        switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[c, r].mode)
                        {
                            case MT_MODE_CMD.NORMALLY:
                                NavigationViewModel.Instance.mixTop.led[c, r].normally.r = mtkb[r, c].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[c, r].normally.g = mtkb[r, c].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[c, r].normally.b = mtkb[r, c].LedColor.Color.B;
                                break;
                            case MT_MODE_CMD.BREATH:
                                NavigationViewModel.Instance.mixTop.led[c, r].breath.r = mtkb[r, c].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[c, r].breath.g = mtkb[r, c].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[c, r].breath.b = mtkb[r, c].LedColor.Color.B;
                                break;
                        }
                    }
                }
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Rebuilt on every load. The parameter must be a Grid whose children are all
            // MixTopKeyboardButton with RowNum 0 and ColNum 0 to 19. Another child type gives a
            // null cur and a NullReferenceException; an out-of-range position gives
            // IndexOutOfRangeException.
            mtkb = new MixTopKeyboardButton[1,20];
            foreach (var o in ((Grid)parameter).Children)
            {
                MixTopKeyboardButton cur = o as MixTopKeyboardButton;
                // When two buttons share a position, the first stays in mtkb, yet every button is
                // still seeded below.
                if (mtkb[cur.RowNum, cur.ColNum] == null)
                {
                    mtkb[cur.RowNum, cur.ColNum] = cur;
                }

                cur.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mixTop.led[cur.ColNum, cur.RowNum].actived);
                cur.Mode = NavigationViewModel.Instance.mixTop.led[cur.ColNum, cur.RowNum].mode;
                // Only NORMALLY and BREATH carry a stored colour; a button in another mode keeps
                // its current LedColor.
                switch ((MT_MODE_CMD)cur.Mode)
                {
                    case MT_MODE_CMD.NORMALLY:
                        cur.LedColor = new SolidColorBrush(Color.FromRgb(
                            NavigationViewModel.Instance.mixTop.led[cur.ColNum, cur.RowNum].normally.r,
                            NavigationViewModel.Instance.mixTop.led[cur.ColNum, cur.RowNum].normally.g,
                            NavigationViewModel.Instance.mixTop.led[cur.ColNum, cur.RowNum].normally.b));
                        break;
                    case MT_MODE_CMD.BREATH:
                        cur.LedColor = new SolidColorBrush(Color.FromRgb(
                            NavigationViewModel.Instance.mixTop.led[cur.ColNum, cur.RowNum].breath.r,
                            NavigationViewModel.Instance.mixTop.led[cur.ColNum, cur.RowNum].breath.g,
                            NavigationViewModel.Instance.mixTop.led[cur.ColNum, cur.RowNum].breath.b));
                        break;
                }
            }

            // Returns to single-key editing. The setter raises PropertyChanged only if the region
            // was something else.
            MixTopRegion = 1;
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            MixTopPageCmd type = (MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), (string)parameter, true);
            switch (type)
            {
                case MixTopPageCmd.OPEN:
                    // The page thread is created once with argument 30. Later OPENs only set mre
                    // again after an unload has reset it.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    IsEnabled = true;
                    break;
                case MixTopPageCmd.NORMALLY:
                    // 强制进入默认模式
                    curLed.Mode = (byte)MT_MODE_CMD.NORMALLY;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(
                        NavigationViewModel.Instance.mixTop.led[col, row].normally.r,
                        NavigationViewModel.Instance.mixTop.led[col, row].normally.g,
                        NavigationViewModel.Instance.mixTop.led[col, row].normally.b));
                    // 强制常亮
                    curLed.IsActived = true;
                    // Binding after the forced mode, stored colour and active state makes the view
                    // model start from them and spread them over the region. The sub-page then
                    // opens and the selector hides. This needs curLed set by KeyCmd.
                    CurLed_SetBinding();
                    CurPage = new Uri("Keyboard/Mon65/MT_NormallyView.xaml", UriKind.Relative);
                    SelectorVisible_Cls();
                    break;
                case MixTopPageCmd.BREATH:
                    // 强制进入呼吸模式
                    curLed.Mode = (byte)MT_MODE_CMD.BREATH;
                    // Follows the same steps as NORMALLY, using the stored BREATH colour; both
                    // modes open the same sub-page.
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(
                        NavigationViewModel.Instance.mixTop.led[col, row].breath.r,
                        NavigationViewModel.Instance.mixTop.led[col, row].breath.g,
                        NavigationViewModel.Instance.mixTop.led[col, row].breath.b));
                    // 强制常亮
                    curLed.IsActived = true;
                    CurLed_SetBinding();
                    CurPage = new Uri("Keyboard/Mon65/MT_NormallyView.xaml", UriKind.Relative);
                    SelectorVisible_Cls();
                    break;
                case MixTopPageCmd.GRADIENT:
                    // 强制进入渐变模式
                    curLed.Mode = (byte)MT_MODE_CMD.GRADIENT;
                    // 强制常亮
                    curLed.IsActived = true;
                    // GRADIENT uses no colour and no binding. The mode and active state go
                    // straight through the setters, which spread them over the region and bump
                    // newTaskID, and the sub-page is closed at once.
                    CurLedMode = curLed.Mode;
                    CurLedActiced = curLed.IsActived;
                    PageCmd_Execute("SUB_CLOSE_OVER");
                    break;
                case MixTopPageCmd.RESET:
                    // The reset setter clears the view-model state; the flag it leaves is picked
                    // up by the next PageThread_Proc.
                    CurLedReset = true;
                    PageCmd.Execute("SUB_CLOSE_OVER");
                    break;
                case MixTopPageCmd.SELECTOR_RETURN:
                    // Leaves the selector without choosing a mode. The button is unchecked and
                    // forgotten, while row and col keep its position.
                    SelectorVisible_Cls();
                    if (curLed != null)
                    {
                        curLed.IsChecked = false;
                        curLed = null;
                    }
                    break;
                case MixTopPageCmd.SUB_CLOSE:
                    break;
                case MixTopPageCmd.SUB_CLOSE_OVER:
                    // A null CurPage means no mode page is open, which KeyCmd_Execute checks
                    // before detaching a button.
                    CurPage = null;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // Runs only with an open connection. Each call fills the send buffer slot at writeAddr
            // as follows: bytes 0 and 1 are 8, then col, row and MixTopRegion, then byte 5 (0xFF
            // for a reset, otherwise 1 or 0 for active), byte 6 the mode, and bytes 7 to 9 the
            // colour.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Only the selected position is mirrored into mixTop.led, even when the region
                // covers a whole row.
                NavigationViewModel.Instance.mixTop.led[col, row].actived = Convert.ToByte(CurLedActiced);
                NavigationViewModel.Instance.mixTop.led[col, row].mode = CurLedMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = MixTopRegion;
                // This read consumes the reset flag, so one reset record is queued per RESET.
                // Bytes 6 to 9 are not written in this branch and keep what the slot held before.
                if (CurLedReset == true)
                {
                    // The stored entry gets the same defaults the CurLedReset setter gives the
                    // view model, for both colour sets.
                    NavigationViewModel.Instance.mixTop.led[col, row].actived = 0x00;
                    NavigationViewModel.Instance.mixTop.led[col, row].mode = (byte)MT_MODE_CMD.NORMALLY;
                    NavigationViewModel.Instance.mixTop.led[col, row].normally.r = 255;
                    NavigationViewModel.Instance.mixTop.led[col, row].normally.g = 0;
                    NavigationViewModel.Instance.mixTop.led[col, row].normally.b = 255;
                    NavigationViewModel.Instance.mixTop.led[col, row].breath.r = 255;
                    NavigationViewModel.Instance.mixTop.led[col, row].breath.g = 0;
                    NavigationViewModel.Instance.mixTop.led[col, row].breath.b = 255;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0xFF;
                }
                else
                {
                    if (CurLedActiced == true)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 1;
                    }
                    else
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0;
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = CurLedMode;
                    // The brush is a WPF object tied to the UI thread, so its Color is read
                    // through the dispatcher. Invoke waits for completion, so bytes 7 to 9 are in
                    // place before writeAddr moves on.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (CurLedColor != null)
                        {
                            // The colour is saved under the mode written at the top of this
                            // method. A null colour leaves bytes 7 to 9 and the saved colours
                            // untouched.
                            switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[col, row].mode)
                            {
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
                            }
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = CurLedColor.Color.R; // R
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = CurLedColor.Color.G; // G
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = CurLedColor.Color.B; // B
                        }
                    });
                }
                // Advance and wrap: writeAddr 511 becomes 512, then 0, so the buffer is reused as
                // a ring of 512 slots.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
