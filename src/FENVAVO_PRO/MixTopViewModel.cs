/*
 * Backs a page of eight top-panel LED keys. On load it fills mtkb from a Grid's buttons and paints
 * each key from the shared mix_top settings in NavigationViewModel. Clicking a key makes it curLed
 * and shows a mode selector; choosing normal or breath binds that key one-way to the CurLed
 * properties and opens the colour sub-page. PageThread_Proc, the override for the page thread set
 * up on OPEN, writes the selected LED into the connected device's send buffer. Unloading releases
 * bindings, resets mre and copies every key's state back into mix_top.
 */
using System;
using System.Windows;
using RenraDex.UserControl;
using System.Windows.Media;
using System.IO;
using System.Windows.Controls;
using System.Windows.Data;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    public class MixTopViewModel : Helpers.ViewModelBase
    {
        #region LOCAL_MANGEMENT
        private static MixTopViewModel _instance;    // 保存类的实例
        /// <summary>
        /// Creates the shared instance on first read; MT_NormallyViewModel reaches this page
        /// through it, and assigning replaces it.
        /// </summary>
        public static MixTopViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MixTopViewModel();
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Key being edited, or null when none is selected; set by KeyCmd_Execute and cleared by
        /// CurLed_ClearBinding and SELECTOR_RETURN.
        /// </summary>
        public MixTopKeyboardButton curLed;
        #endregion

        public MixTopViewModel()
        {
            // Only KeyCmd is created here; PageCmd, used on load and by RESET, comes from the base
            // class.
            KeyCmd = new Helpers.RelayCommand(KeyCmd_Execute);
        }

        private Visibility _selectorVisible = Visibility.Hidden;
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
        /// Indexes both mtkb and mix_top.led. It is not cleared when curLed becomes null, so
        /// PageThread_Proc keeps targeting the last selected column.
        /// </summary>
        private byte curLedColNum;           // 当前选中色块的列号
        private bool _curLedActiced = false;
        /// <summary>
        /// 当前选中灯色 是否选中
        /// </summary>
        public bool CurLedActiced
        {
            get { return _curLedActiced; }
            // Writes through to mtkb[curLedColNum] as well as the field, so mtkb must be loaded
            // first, and bumps newTaskID on every assignment, even an unchanged one.
            set
            {
                _curLedActiced = value;
                mtkb[curLedColNum].IsActived = value;
                newTaskID++;
                OnPropertyChanged("CurLedActiced");
            }
        }

        private byte _curLedMode = 0x00;     // 当前选中色块的模式
        /// <summary>
        /// 当前选中灯色的模式
        /// </summary>
        public byte CurLedMode
        {
            get { return _curLedMode; }
            // Updates the key directly through mtkb; no property change is raised here, unlike the
            // other CurLed setters.
            set
            {
                _curLedMode = value;
                mtkb[curLedColNum].Mode = value;
                newTaskID++;
            }
        }

        private SolidColorBrush _curLedColor;
        /// <summary>
        /// 当前选中灯色的色值
        /// </summary>
        public SolidColorBrush CurLedColor
        {
            get { return _curLedColor; }
            set
            {
                // Compares brush references: assigning the same brush object does nothing, while a
                // new brush of identical colour still updates the key and bumps newTaskID.
                if ( _curLedColor != value)
                {
                    _curLedColor = value;
                    mtkb[curLedColNum].LedColor = value;
                    OnPropertyChanged(nameof(CurLedColor));
                    newTaskID++;
                }
            }
        }

        private bool _curLedReset = false;
        public bool CurLedReset
        {
            // Read-once flag: after it is set to true, the first read returns true and clears it,
            // and every later read returns false until it is set again.
            get
            {
                if(_curLedReset)
                {
                    _curLedReset = false;
                    return true;
                }
                return false;
            }
            set
            {
                // Any assignment, even false, deactivates the selected key and bumps newTaskID.
                _curLedReset = value;
                mtkb[curLedColNum].IsActived = false;
                newTaskID++;
            }
        }

        // 呼吸速度
        public ushort BreathSpeed
        {
            // Stored in the shared devCfg; only a different value changes it, and it bumps
            // NavigationViewModel's newTaskID, not this model's.
            get { return NavigationViewModel.Instance.devCfg.breath_speed; }
            set
            {
                if (NavigationViewModel.Instance.devCfg.breath_speed != value)
                {
                    NavigationViewModel.Instance.devCfg.breath_speed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }

        // 渐变速度
        public ushort GradientSpeed
        {
            get { return NavigationViewModel.Instance.devCfg.gradient_speed; }
            set
            {
                if (NavigationViewModel.Instance.devCfg.gradient_speed != value)
                {
                    NavigationViewModel.Instance.devCfg.gradient_speed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }

        /// <summary>
        /// Needs curLed set. Each property is first copied from the key and only then bound
        /// one-way, so the key keeps its own starting value. Because the setters also write to
        /// mtkb[curLedColNum], the same key receives its value once more on the way.
        /// </summary>
        void CurLed_SetBinding()
        {
            CurLedColor = curLed.LedColor;
            curLed.SetBinding(MixTopKeyboardButton.LedColorProperty,
                new Binding
                {
                    Source = this,
                    Path = new PropertyPath("CurLedColor"),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });

            CurLedMode = curLed.Mode;
            curLed.SetBinding(MixTopKeyboardButton.ModeProperty,
                new Binding
                {
                    Source = this,
                    Path = new PropertyPath("CurLedMode"),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });

            CurLedActiced = curLed.IsActived;
            curLed.SetBinding(MixTopKeyboardButton.IsActivedProperty,
                new Binding
                {
                    Source = this,
                    Path = new PropertyPath("CurLedActiced"),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
        }

        /// <summary>
        /// Clearing a binding drops the value it supplied, so each property's current value is
        /// written back as a local value to keep the edit on the key. Calling this with no key
        /// selected does nothing.
        /// </summary>
        public void CurLed_ClearBinding()
        {
            if (curLed != null)
            {
                System.Windows.Data.BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.LedColorProperty);
                curLed.LedColor = CurLedColor;

                System.Windows.Data.BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.ModeProperty);
                curLed.Mode = CurLedMode;

                System.Windows.Data.BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.IsActivedProperty);
                curLed.IsActived = CurLedActiced;

                curLed.IsChecked = false;

                curLed = null;
            }
        }

        #region KeyCmd
        private Helpers.RelayCommand _keyCmd;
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
        /// Indexed by ColNum from 0 to 7 and filled by LoadedCmd_Execute; until then it is null,
        /// and any CurLed setter would throw on it.
        /// </summary>
        public MixTopKeyboardButton[] mtkb;

        public void KeyCmd_Execute(object parameter)
        {
            // Clears any open sub-page before another key takes over.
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

            // The parameter must be a MixTopKeyboardButton; otherwise the cast yields null and
            // reading ColNum throws.
            curLed = parameter as MixTopKeyboardButton;
            curLedColNum = curLed.ColNum;

            // Shows the mode selector; the PageCmd cases then act on this curLed.
            SelectorVisible_Opened();
        }

        #region UnloadedCmd
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Bindings are released first so every key holds its final values before the loop
            // below reads them.
            CurLed_ClearBinding();
            SelectorVisible_Unopened();

            CurPage = null;

            // tPage is null if OPEN never ran. Otherwise mre is reset and oldTaskID is set to
            // newTaskID, so the two counters match.
            if (tPage != null)
            {
                mre.Reset();
                oldTaskID = newTaskID;
            }

            // Fixed at 8 to match mtkb; null slots are skipped. Colour goes into the normally or
            // breath record according to the key's mode; other modes, such as the one GRADIENT
            // selects, store only actived and mode.
            for (uint i = 0; i < 8; i++)
            {
                if (mtkb[i] != null)
                {
                    // Convert.ToByte of a bool gives 1 for true and 0 for false.
                    NavigationViewModel.Instance.mix_top.led[i].actived = Convert.ToByte(mtkb[i].IsActived);
                    NavigationViewModel.Instance.mix_top.led[i].mode = mtkb[i].Mode;
                    switch ((MT_MODE_CMD)NavigationViewModel.Instance.mix_top.led[i].mode)
                    {
                        case MT_MODE_CMD.NORMALLY:
                            NavigationViewModel.Instance.mix_top.led[i].normally.r = mtkb[i].LedColor.Color.R;
                            NavigationViewModel.Instance.mix_top.led[i].normally.g = mtkb[i].LedColor.Color.G;
                            NavigationViewModel.Instance.mix_top.led[i].normally.b = mtkb[i].LedColor.Color.B;
                            break;
                        case MT_MODE_CMD.BREATH:
                            NavigationViewModel.Instance.mix_top.led[i].breath.r = mtkb[i].LedColor.Color.R;
                            NavigationViewModel.Instance.mix_top.led[i].breath.g = mtkb[i].LedColor.Color.G;
                            NavigationViewModel.Instance.mix_top.led[i].breath.b = mtkb[i].LedColor.Color.B;
                            break;
                    }
                }
            }
        }
        #endregion


        #region LoadedCmd
        public override void LoadedCmd_Execute(object parameter)
        {
            // Every Grid child must be a MixTopKeyboardButton, or the foreach cast throws, and
            // each ColNum must lie from 0 to 7. With a duplicate ColNum only the first button goes
            // into mtkb, but each one is still painted.
            mtkb = new MixTopKeyboardButton[8];
            Grid g = parameter as Grid;
            foreach (MixTopKeyboardButton colorBoard in g.Children)
            {
                if (mtkb[colorBoard.ColNum] == null)
                {
                    mtkb[colorBoard.ColNum] = colorBoard;
                }

                // Any non-zero stored byte counts as active.
                colorBoard.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mix_top.led[colorBoard.ColNum].actived);
                colorBoard.Mode = NavigationViewModel.Instance.mix_top.led[colorBoard.ColNum].mode;
                // Only normal and breath modes carry a stored colour; in any other mode the button
                // keeps whatever brush it already had.
                switch ((MT_MODE_CMD)colorBoard.Mode)
                {
                    case MT_MODE_CMD.NORMALLY:
                        colorBoard.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mix_top.led[colorBoard.ColNum].normally.r,
                            NavigationViewModel.Instance.mix_top.led[colorBoard.ColNum].normally.g,
                            NavigationViewModel.Instance.mix_top.led[colorBoard.ColNum].normally.b));
                        break;
                    case MT_MODE_CMD.BREATH:
                        colorBoard.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mix_top.led[colorBoard.ColNum].breath.r,
                            NavigationViewModel.Instance.mix_top.led[colorBoard.ColNum].breath.g,
                            NavigationViewModel.Instance.mix_top.led[colorBoard.ColNum].breath.b));
                        break;
                }
            }

            // Runs OPEN, which starts the page thread and enables the page.
            PageCmd.Execute("OPEN");
        }
        #endregion

        #region PageCmd
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }


        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must name a MixTopPageCmd member, matched ignoring case, or Enum.Parse
            // throws.
            MixTopPageCmd pram = (MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), (String)parameter, true);
            switch (pram)
            {
                case MixTopPageCmd.OPEN:
                    // The page thread is created only on the first OPEN; later OPENs, such as
                    // after an unload, only set mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    IsEnabled = true;
                    break;

                case MixTopPageCmd.NORMALLY:
                    // 传入之前先设置好数据，不然传入的初始数据不对
                    curLed.Mode = 1;
                    // The colour comes from the stored normally record rather than the key's
                    // current brush. A key last edited in breath mode therefore opens showing its
                    // normally colour.
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mix_top.led[curLedColNum].normally.r,
                        NavigationViewModel.Instance.mix_top.led[curLedColNum].normally.g,
                        NavigationViewModel.Instance.mix_top.led[curLedColNum].normally.b));
                    curLed.IsActived = true;

                    CurLed_SetBinding();
                    // Normal and breath both open the same MT_Normally page; they differ only in
                    // the mode and the stored colour they load.
                    CurPage = new System.Uri(@"/RenraDex;component/Keyboard/FENVAVO_PRO/EnterExitMotion/MT_Normally/MT_Normally.xaml", System.UriKind.Relative);
                    SelectorVisible_Unopened();
                    break;

                case MixTopPageCmd.BREATH:
                    // 传入之前先设置好数据，不然传入的初始数据不对
                    curLed.Mode = 2;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mix_top.led[curLedColNum].breath.r,
                        NavigationViewModel.Instance.mix_top.led[curLedColNum].breath.g,
                        NavigationViewModel.Instance.mix_top.led[curLedColNum].breath.b));
                    curLed.IsActived = true;

                    CurLed_SetBinding();
                    CurPage = new System.Uri(@"/RenraDex;component/Keyboard/FENVAVO_PRO/EnterExitMotion/MT_Normally/MT_Normally.xaml", System.UriKind.Relative);
                    SelectorVisible_Unopened();
                    break;

                // Gradient has no colour to edit. It sets no binding and opens no page; it only
                // pushes mode and active state through the CurLed setters into mtkb.
                case MixTopPageCmd.GRADIENT:
                    curLed.Mode = 3;
                    curLed.IsActived = true;
                    CurLedMode = curLed.Mode;
                    CurLedActiced = curLed.IsActived;
                    SelectorVisible_Unopened();
                    break;

                // The setter also deactivates the key. SELECTOR_RETURN then deselects it, while
                // curLedColNum still points at it, so PageThread_Proc can consume the flag for
                // that column.
                case MixTopPageCmd.RESET:
                    CurLedReset = true;
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;

                // Also runs from RESET, through PageCmd.
                case MixTopPageCmd.SELECTOR_RETURN:
                    SelectorVisible_Unopened();
                    if (curLed != null)
                        curLed.IsChecked = false;
                    curLed = null;
                    break;
                // Closes the sub-page by clearing CurPage.
                case MixTopPageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    break;
            }
        }

        // 选择器 打开显示 / 关闭隐藏
        private void SelectorVisible_Opened()
        {
            // Assigns only on a real change, which avoids redundant change notifications;
            // _Unopened below does the same.
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        private void SelectorVisible_Unopened()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }
        #endregion PageCmd
        #endregion KeyCmd


        /// <summary>
        /// Does nothing while conn_index is -1. Otherwise it fills one row of sendBuf.data at
        /// writeAddr: bytes 0 and 1 are 8 and byte 2 is the column. On reset, byte 5 is 255;
        /// otherwise byte 5 is active (1 or 0), byte 6 the mode and bytes 7 to 9 the colour. It
        /// then advances writeAddr.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Recorded before the reset check, and the reset branch overwrites both.
                NavigationViewModel.Instance.mix_top.led[curLedColNum].actived = Convert.ToByte(CurLedActiced);
                NavigationViewModel.Instance.mix_top.led[curLedColNum].mode = CurLedMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = curLedColNum;
                // This single read consumes the flag, so a reset row is written only once.
                if (CurLedReset) // 发送重置指令
                {
                    NavigationViewModel.Instance.mix_top.led[curLedColNum].actived = 0;
                    NavigationViewModel.Instance.mix_top.led[curLedColNum].mode = 1;
                    // Restores the stored defaults for the column: inactive, mode 1, and 255, 0,
                    // 255 for both colour records.
                    NavigationViewModel.Instance.mix_top.led[curLedColNum].normally.r = 255;
                    NavigationViewModel.Instance.mix_top.led[curLedColNum].normally.g = 0;
                    NavigationViewModel.Instance.mix_top.led[curLedColNum].normally.b = 255;
                    NavigationViewModel.Instance.mix_top.led[curLedColNum].breath.r = 255;
                    NavigationViewModel.Instance.mix_top.led[curLedColNum].breath.g = 0;
                    NavigationViewModel.Instance.mix_top.led[curLedColNum].breath.b = 255;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 255;
                }
                else
                {
                    if (CurLedActiced)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 1;
                    }
                    else
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0;
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = CurLedMode;

                    // The brush is a WPF object owned by the UI thread, so it is read there.
                    // Invoke waits for completion, so bytes 7 to 9 are filled before writeAddr
                    // moves on.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // With no colour, bytes 7 to 9 keep whatever the row held before.
                        if(CurLedColor!=null)
                        {
                            // 因为模式会发生改变 要在改变前就转入数据
                            switch ((MT_MODE_CMD)NavigationViewModel.Instance.mix_top.led[curLedColNum].mode)
                            {
                                // The mode was just set from CurLedMode, so the colour lands in
                                // the record of the current mode.
                                case MT_MODE_CMD.NORMALLY:
                                    NavigationViewModel.Instance.mix_top.led[curLedColNum].normally.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mix_top.led[curLedColNum].normally.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mix_top.led[curLedColNum].normally.b = CurLedColor.Color.B;
                                    break;
                                case MT_MODE_CMD.BREATH:
                                    NavigationViewModel.Instance.mix_top.led[curLedColNum].breath.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mix_top.led[curLedColNum].breath.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mix_top.led[curLedColNum].breath.b = CurLedColor.Color.B;
                                    break;
                            }
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = CurLedColor.Color.R;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = CurLedColor.Color.G;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = CurLedColor.Color.B;
                        }
                    });
                }

                // The ring holds 512 rows: with writeAddr at 511, the increment gives 512 and the
                // modulo wraps it to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
