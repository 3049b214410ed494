/*
 * Edits the lighting of eight LED buttons and streams each change to a connected HID device.
 * LoadedCmd_Execute fills mtkb from the page grid and the shared
 * NavigationViewModel.Instance.mix_top record. KeyCmd_Execute picks one button and shows the mode
 * selector. PageCmd_Execute applies a mode, binds the button one-way to the CurLed* properties and
 * opens the sub page run by MT_NormallyViewModel. Accepted CurLed* changes bump newTaskID,
 * PageThread_Proc writes one packet row for the selected column into the device send ring, and
 * UnloadedCmd_Execute copies all button states back into mix_top.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Input;
using RenraDex.Helpers;
using RenraDex.UserControl;
using System.IO;


namespace RenraDex.Keyboard.BraveRel
{
    /// <summary>
    /// Holds the selected button (curLed, curLedCol) and its editable state; mtkb must be filled by
    /// LoadedCmd_Execute before any CurLed* setter runs, since each setter writes mtkb[curLedCol]
    /// directly.
    /// </summary>
    public class MixTopViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on the first get; the setter replaces the shared instance, and a get
        /// after setting null builds a fresh one.
        /// </summary>
        public static MixTopViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MixTopViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        private static MixTopViewModel _Instance = null;

        private Visibility _SelectorVisible = Visibility.Hidden;

        public Visibility SelectorVisible
        {
            get
            {
                return _SelectorVisible;
            }
            set
            {
                _SelectorVisible = value;
                OnPropertyChanged(Resource3.Get(21262));//SelectorVisible
            }
        }

        /// <summary>
        /// Selected button, null between selections; NORMALLY, BREATH and GRADIENT dereference it,
        /// so they must follow KeyCmd_Execute.
        /// </summary>
        public MixTopKeyboardButton curLed;
        /// <summary>
        /// Column of the selected button, used as the index into both mtkb and mix_top.led; it
        /// starts at 0 and keeps its last value after curLed is cleared.
        /// </summary>
        private byte curLedCol;

        private bool  _CurLedActiced = false;
        /// <summary>
        /// Writes straight through to the button at curLedCol and bumps newTaskID on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        public bool CurLedActiced
        {
            get
            {
                return _CurLedActiced;
            }
            set
            {
                _CurLedActiced = value;
                mtkb[curLedCol].IsActived = value;
                newTaskID++;
                OnPropertyChanged(Resource3.Get(21296));//CurLedActiced
            }
        }

        private byte _CurLedMode = 0;
        /// <summary>
        /// Unlike its neighbours this setter raises no PropertyChanged, so the Mode binding made in
        /// BindCurLed keeps its first value; the button still follows because the setter writes
        /// mtkb[curLedCol].Mode itself.
        /// </summary>
        public byte CurLedMode
        {
            get
            {
                return _CurLedMode;
            }
            set
            {
                _CurLedMode = value;
                mtkb[curLedCol].Mode = value;
                newTaskID++;
            }
        }
        
        private SolidColorBrush _CurLedColor = null;
        /// <summary>
        /// Change is detected by brush reference, not colour: a new brush holding the same RGB
        /// still updates the button, notifies and bumps newTaskID, while reassigning the same brush
        /// object does nothing.
        /// </summary>
        public SolidColorBrush CurLedColor
        {
            get
            {
                return _CurLedColor;
            }
            set
            {
                if(_CurLedColor != value)
                {
                    _CurLedColor = value;
                    mtkb[curLedCol].LedColor = value;
                    OnPropertyChanged(Resource3.Get(20808));//CurLedColor
                    newTaskID++;
                }             
            }
        }

        /// <summary>
        /// One-shot flag raised by the RESET command and consumed by PageThread_Proc.
        /// </summary>
        private Boolean _CurLedReset = false;

        /// <summary>
        /// Reading clears the flag, so only the first read after a reset sees true; PageThread_Proc
        /// reads it once per pass, and any other read would consume it as well.
        /// </summary>
        public Boolean CurLedReset
        {
            get
            {
                if (_CurLedReset == true)
                {
                    _CurLedReset = false;
                    return true;
                }
                return false;
            }
            // Restores the selected LED to inactive, mode 1 and colour 255,0,255 on both the
            // backing fields and the button, bypassing the other setters so newTaskID is bumped
            // once; the flag takes whatever value is assigned, even false.
            set
            {
                _CurLedReset = value;
                _CurLedActiced = false;
                _CurLedMode = 1;
                _CurLedColor = new SolidColorBrush(Color.FromRgb(255, 0, 255));
                mtkb[curLedCol].IsActived = false;
                mtkb[curLedCol].Mode = 1;
                mtkb[curLedCol].LedColor = _CurLedColor;
                OnPropertyChanged("CurLedActiced");
                OnPropertyChanged("CurLedColor");
                newTaskID++;
            }
        }

        /// <summary>
        /// Proxies the device configuration held by NavigationViewModel; equal values are ignored,
        /// and a real change bumps NavigationViewModel's own newTaskID rather than this model's
        /// counter.
        /// </summary>
        public ushort BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.breath_speed;
            }
            set
            {
                if (NavigationViewModel.Instance.devCfg.breath_speed != value)
                {
                    NavigationViewModel.Instance.devCfg.breath_speed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }

        /// <summary>
        /// Same pattern as BreathSpeed, for the gradient speed field.
        /// </summary>
        public ushort GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.gradient_speed;
            }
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
        /// Seeds each CurLed* property from the button before binding the button to it, so the
        /// binding's first transfer carries the button's own value instead of the previous
        /// selection's; each seeding setter also writes mtkb[curLedCol] and bumps newTaskID.
        /// </summary>
        private void BindCurLed()
        {
            CurLedColor = curLed.LedColor;
            curLed.SetBinding(MixTopKeyboardButton.LedColorProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath(Resource3.Get(20808)),//CurLedColor
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });

            CurLedMode = curLed.Mode;
            curLed.SetBinding(MixTopKeyboardButton.ModeProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath(Resource3.Get(21326)),//CurLedMode
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            CurLedActiced = curLed.IsActived;
            curLed.SetBinding(MixTopKeyboardButton.IsActivedProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath(Resource3.Get(21296)),//CurLedActiced
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }

        // 组合键编程界面释放绑定,主要功能是防止变量重用时导致不必要的界面刷新
        public void CurLed_ClearBinding()
        {
            if (curLed != null)
            {
                // Clearing a binding drops the bound value, so each cleared property is reassigned
                // from the matching CurLed* value to keep what the button showed; a second call
                // finds curLed null and returns.
                if (BindingOperations.IsDataBound(curLed, MixTopKeyboardButton.LedColorProperty))
                {
                    BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.LedColorProperty);
                    curLed.LedColor = CurLedColor;
                }
                if (BindingOperations.IsDataBound(curLed, MixTopKeyboardButton.ModeProperty))
                {
                    BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.ModeProperty);
                    curLed.Mode = CurLedMode;
                }
                if (BindingOperations.IsDataBound(curLed, MixTopKeyboardButton.IsActivedProperty))
                {
                    BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.IsActivedProperty);
                    curLed.IsActived = CurLedActiced;
                }

                // The button is unchecked and forgotten only after its state has been copied back.
                curLed.IsChecked = false;

                curLed = null;
            }
        }

        private RelayCommand _KeyCmd = null;

        public RelayCommand KeyCmd
        {
            get
            {
                return _KeyCmd;
            }
            set
            {
                _KeyCmd = value;
            }
        }
        /// <summary>
        /// Indexed by ColNum with eight slots; built by LoadedCmd_Execute, so CurLed* setters and
        /// UnloadedCmd_Execute must run after the page has loaded.
        /// </summary>
        public MixTopKeyboardButton[] mtkb;
        public MixTopViewModel()
        {
            KeyCmd = new RelayCommand(KeyCmd_Execute);
        }
        /// <summary>
        /// Releases the previous button's bindings and closes any open sub page before switching
        /// selection; the parameter must be a MixTopKeyboardButton, since the result of the cast is
        /// dereferenced for ColNum.
        /// </summary>
        public void KeyCmd_Execute( object parameter)
        {
            CurLed_ClearBinding();
            if (CurPage != null)
            {
                CurPage = null;
            }
            curLed = parameter as MixTopKeyboardButton;
            curLedCol = curLed.ColNum;
            ShowSelector();
        }

        /// <summary>
        /// Bindings are released first so mtkb holds the edited values, mre.Reset() undoes the
        /// mre.Set() from OPEN and oldTaskID is set equal to newTaskID, and only then are all eight
        /// buttons copied into mix_top.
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
            for (UInt32 i = 0; i < 8; i++)
            {
                if (mtkb[i] != null)
                {
                    NavigationViewModel.Instance.mix_top.led[i].actived = Convert.ToByte(mtkb[i].IsActived);
                    NavigationViewModel.Instance.mix_top.led[i].mode = mtkb[i].Mode;
                    // Only NORMALLY and BREATH keep a colour; for any other mode only actived and
                    // mode are saved and the stored colours stay as they were.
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
        /// <summary>
        /// Expects a Grid whose children are all MixTopKeyboardButton with ColNum 0 to 7; any other
        /// child fails the foreach cast, and a larger ColNum overruns the eight-slot arrays.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            mtkb = new MixTopKeyboardButton[8];
            Grid grid = parameter as Grid;
            foreach (MixTopKeyboardButton child in grid.Children)
            {
                // If two buttons share a column the first keeps the slot, yet both still receive
                // the stored state below.
                if (mtkb[child.ColNum] == null)
                {
                    mtkb[child.ColNum] = child;
                }

                child.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mix_top.led[(int)child.ColNum].actived);
                child.Mode = NavigationViewModel.Instance.mix_top.led[(int)child.ColNum].mode;

                // Colour is restored only for NORMALLY and BREATH; other modes keep the button's
                // existing LedColor.
                switch ((MT_MODE_CMD)child.Mode)
                {
                    case MT_MODE_CMD.NORMALLY:
                        child.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mix_top.led[(int)child.ColNum].normally.r, NavigationViewModel.Instance.mix_top.led[(int)child.ColNum].normally.g, NavigationViewModel.Instance.mix_top.led[(int)child.ColNum].normally.b));
                        break;
                    case MT_MODE_CMD.BREATH:
                        child.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mix_top.led[(int)child.ColNum].breath.r, NavigationViewModel.Instance.mix_top.led[(int)child.ColNum].breath.g, NavigationViewModel.Instance.mix_top.led[(int)child.ColNum].breath.b));
                        break;
                }
            }
            // Runs OPEN through the command so its PageThreadInit and mre.Set happen after the
            // buttons are filled.
            PageCmd.Execute(Resource3.Get(16800)); //"Open"
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The parameter string is parsed case-insensitively, so "Open" maps to OPEN; a string
        /// naming no member makes Enum.Parse throw.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            MixTopPageCmd pc = (MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), (String)parameter, true);
            switch (pc)
            {
                case MixTopPageCmd.OPEN:
                    // PageThreadInit(30) runs only while tPage is null; later opens only call
                    // mre.Set() again, which UnloadedCmd_Execute undoes with mre.Reset().
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    IsEnabled = true;
                    break;
                case MixTopPageCmd.NORMALLY:
                    // The button's mode and saved normally colour are set before BindCurLed, which
                    // copies them into CurLedMode and CurLedColor; BREATH below does the same with
                    // mode 2 and the breath colour.
                    curLed.Mode = 1;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mix_top.led[(int)curLedCol].normally.r, NavigationViewModel.Instance.mix_top.led[(int)curLedCol].normally.g, NavigationViewModel.Instance.mix_top.led[(int)curLedCol].normally.b));
                    curLed.IsActived = true;
                    BindCurLed();
                    CurPage = new Uri(Resource3.Get(21350), UriKind.Relative); //"KBD_BraveRel_MixTop_MT_Normally.xaml"
                    HideSelector();
                    break;
                case MixTopPageCmd.BREATH:
                    curLed.Mode = 2;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mix_top.led[(int)curLedCol].breath.r, NavigationViewModel.Instance.mix_top.led[(int)curLedCol].breath.g, NavigationViewModel.Instance.mix_top.led[(int)curLedCol].breath.b));
                    curLed.IsActived = true;
                    BindCurLed();
                    // NORMALLY and BREATH open the same sub page, whose CLOSE command later
                    // releases these bindings.
                    CurPage = new Uri(Resource3.Get(21350), UriKind.Relative); //"KBD_BraveRel_MixTop_MT_Normally.xaml"
                    HideSelector();
                    break;
                case MixTopPageCmd.GRADIENT:
                    // GRADIENT keeps no colour and opens no sub page, so nothing is bound; the
                    // CurLed* setters are called directly to update mtkb and bump newTaskID.
                    curLed.Mode = 3;
                    curLed.IsActived = true;
                    CurLedMode = curLed.Mode;
                    CurLedActiced = curLed.IsActived;
                    HideSelector();
                    break;
                case MixTopPageCmd.RESET:
                    // The CurLedReset setter restores the defaults in the UI and raises the
                    // one-shot flag before the follow-up page command runs through PageCmd.
                    CurLedReset = true;
                    PageCmd.Execute(Resource3.Get(21394));
                    break;
                case MixTopPageCmd.SELECTOR_RETURN:
                    // Leaves the selector without applying a mode; KeyCmd_Execute already released
                    // the bindings, so the button only needs unchecking.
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
            }
        }
      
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
        /// Builds one packet row at the current writeAddr of the active connection's send ring:
        /// bytes 0 and 1 are set to 8, byte 2 to the column, byte 5 to 255 for a reset or else to 1
        /// or 0 for the active flag, byte 6 to the mode and bytes 7 to 9 to the colour. Nothing is
        /// written while conn_index is -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // actived and mode are saved into mix_top before the row is built, so
                // UpdateLedColor switches on this pass's mode.
                NavigationViewModel.Instance.mix_top.led[curLedCol].actived = Convert.ToByte(CurLedActiced);
                NavigationViewModel.Instance.mix_top.led[curLedCol].mode = CurLedMode;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = curLedCol;
                // Reading CurLedReset clears it, so the reset row is written on one pass only;
                // that row sets byte 5 to 255 and no mode or colour bytes, while mix_top returns
                // to mode 1 and colour 255,0,255.
                if (CurLedReset)
                {
                    NavigationViewModel.Instance.mix_top.led[curLedCol].actived = 0;
                    NavigationViewModel.Instance.mix_top.led[curLedCol].mode = 1;
                    NavigationViewModel.Instance.mix_top.led[curLedCol].normally.r = 255;
                    NavigationViewModel.Instance.mix_top.led[curLedCol].normally.g = 0;
                    NavigationViewModel.Instance.mix_top.led[curLedCol].normally.b = 255;
                    NavigationViewModel.Instance.mix_top.led[curLedCol].breath.r = 255;
                    NavigationViewModel.Instance.mix_top.led[curLedCol].breath.g = 0;
                    NavigationViewModel.Instance.mix_top.led[curLedCol].breath.b = 255;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 255;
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
                    // Invoke is synchronous and runs on the UI thread that owns the brush, so the
                    // colour bytes are written before writeAddr advances below.
                    Application.Current.Dispatcher.Invoke(UpdateLedColor);
                }
                // Advances the ring index and wraps it at 512: 511 becomes 512 and then 0, so the
                // next row overwrites slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// With a null CurLedColor neither mix_top nor bytes 7 to 9 are written; otherwise the
        /// colour is stored under the mode already saved in mix_top, and bytes 7 to 9 get the
        /// colour whatever the mode.
        /// </summary>
        private void  UpdateLedColor()
        {
            if (CurLedColor != null)
            {
                switch ((MT_MODE_CMD)NavigationViewModel.Instance.mix_top.led[(int)curLedCol].mode) //组合键灯光常亮模式
                {
                    case MT_MODE_CMD.NORMALLY:
                        NavigationViewModel.Instance.mix_top.led[(int)curLedCol].normally.r = CurLedColor.Color.R;
                        NavigationViewModel.Instance.mix_top.led[(int)curLedCol].normally.g = CurLedColor.Color.G;
                        NavigationViewModel.Instance.mix_top.led[(int)curLedCol].normally.b = CurLedColor.Color.B;
                        break;
                    case MT_MODE_CMD.BREATH://组合键灯光呼吸模式
                        NavigationViewModel.Instance.mix_top.led[(int)curLedCol].breath.r = CurLedColor.Color.R;
                        NavigationViewModel.Instance.mix_top.led[(int)curLedCol].breath.g = CurLedColor.Color.G;
                        NavigationViewModel.Instance.mix_top.led[(int)curLedCol].breath.b = CurLedColor.Color.B;
                        break;
                }

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = CurLedColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = CurLedColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = CurLedColor.Color.B;
            }            
        }
    }

    /// <summary>
    /// View model of the sub page opened by NORMALLY and BREATH; only its CLOSE command has an
    /// effect.
    /// </summary>
    public class MT_NormallyViewModel : ViewModelBase
    {
        public static MT_NormallyViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MT_NormallyViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        private static MT_NormallyViewModel _Instance = null;
       
        public MT_NormallyViewModel()
        {
        }

        /// <summary>
        /// Enables the page, then runs OPEN directly rather than through PageCmd; OPEN, SAVE and
        /// CANCEL change nothing.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
            PageCmd_Execute(Resource3.Get(16800)); //"Open"
        }

        public override void PageCmd_Execute(object parameter)
        {
            MT_NormallyPageCMD pc = (MT_NormallyPageCMD)Enum.Parse(typeof(MT_NormallyPageCMD), (String)parameter, true);
            switch (pc)
            {
                case MT_NormallyPageCMD.OPEN:
                    break;
                case MT_NormallyPageCMD.SAVE:
                    break;
                case MT_NormallyPageCMD.CANCEL:
                    break;
                case MT_NormallyPageCMD.CLOSE:
                    // Releasing through MixTopViewModel.Instance also unchecks and forgets the
                    // selected button, so a new KeyCmd is needed before another mode command.
                    MixTopViewModel.Instance.CurLed_ClearBinding();
                    IsEnabled = false;
                    break;
            }
        }
    }
}
