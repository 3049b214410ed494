/*
 * Mirrors per-key lighting settings (on flag, mode byte, RGB colour) between saved data on
 * NavigationViewModel.Instance, a 6×21 grid of buttons plus three indicator buttons, and the
 * connected device's send buffer. LoadedCmd_Execute must run first: it allocates mtkb and
 * indicator and restores every button from mixTop.led and indicator.led. A key press selects one
 * button and shows the selector, and a PageCmd mode command then binds that button to the CurLed*
 * properties. Those setters spread each change over the scope picked by MixTopRegion and increment
 * newTaskID. PageThread_Proc saves the selected key's state and queues one report row, and
 * UnloadedCmd_Execute writes every grid button back into mixTop.led.
 */
using System;
using System.Management;
using System.Windows;
using System.Windows.Media;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.SK108
{
    /// <summary>
    /// 上部区viewmodel类
    /// </summary>
    public class MixTopViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing store for Instance. It stays null until Instance is first read or assigned.
        /// </summary>
        private static MixTopViewModel _this;
        /// <summary>
        /// On first read with nothing assigned, this creates the shared instance. The setter lets
        /// another instance, such as one built through the public constructor, replace it.
        /// </summary>
        public static MixTopViewModel Instance
        {
            get
            {
                if (_this == null)
                {
                    _this = new MixTopViewModel();
                }
                return _this;
            }
            set { _this = value; }
        }

        /// <summary>
        /// Only KeyCmd is wired here. The button arrays stay null until LoadedCmd_Execute runs.
        /// </summary>
        public MixTopViewModel()
        {
            KeyCmd = new Helpers.RelayCommand(KeyCmd_Execute);
        }

        /// <summary>
        /// FN键灯光突破弹出框margin
        /// </summary>
        private Thickness _fnMargin = new Thickness(481, 182, 0, 0);
        /// <summary>
        /// Chooses between the two stored margins from the last character of RomVer. If RomVer ends
        /// in "M", this returns _fnMargin (left 481) and AltMargin returns _breakMargin (left 528).
        /// For any other ending the two are swapped, so the two popups always take opposite
        /// positions.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "M")
                {
                    return _fnMargin;
                }
                else
                {
                    return _breakMargin;
                }
            }
        }
        /// <summary>
        /// Alt灯光突破弹出框margin
        /// </summary>
        private Thickness _breakMargin = new Thickness(528, 182, 0, 0);
        /// <summary>
        /// Mirror of FnMargin: it returns _breakMargin when RomVer ends in "M" and _fnMargin
        /// otherwise.
        /// </summary>
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "M")
                {
                    return _breakMargin;
                }
                else
                {
                    return _fnMargin;
                }
            }
        }
        /// <summary>
        /// 上部区灯呼吸速度
        /// </summary>
        public byte MT_BreathSpeed
        {
            get { return NavigationViewModel.Instance.devCfg.mtBreathSpeed; }
            // Writes straight into devCfg, and only when the value differs. It then increments
            // NavigationViewModel.Instance.newTaskID, which is not this model's newTaskID. No
            // change notification is raised.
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
        /// 上部区灯渐变速度
        /// </summary>
        public byte MT_GradientSpeed
        {
            get { return NavigationViewModel.Instance.devCfg.mtGradientSpeed; }
            // Same rule as MT_BreathSpeed, applied to devCfg.mtGradientSpeed: write only on
            // change, then increment the navigation model's newTaskID.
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
        /// 选择器可见性
        /// </summary>
        private Visibility _selectorVisible = Visibility.Hidden;
        /// <summary>
        /// Raises a change notification on every assignment, even of the same value.
        /// SelectorArchived and SelectorRelease check the current value first.
        /// </summary>
        public Visibility SelectorVisible
        {
            get { return _selectorVisible; }
            set
            {
                _selectorVisible = value;
                NotifyPropertyChanged("SelectorVisible");
            }
        }
        /// <summary>
        /// 是否为指示灯
        /// </summary>
        private bool _isIndicator;
        /// <summary>
        /// Copied from the selected button in KeyCmd_Execute. When true, colour changes go to the
        /// indicator array rather than the grid, and PageThread_Proc builds the indicator report
        /// layout instead of the grid one.
        /// </summary>
        public bool IsIndicator
        {
            get { return _isIndicator; }
            set
            {
                _isIndicator = value;
                NotifyPropertyChanged("IsIndicator");
            }
        }
        /// <summary>
        /// 当前选择灯光激活状态
        /// </summary>
        private bool _curLedActiced;
        /// <summary>
        /// For grid keys, the new flag is pushed onto every button in the MixTopRegion scope before
        /// newTaskID is incremented. For an indicator only the field is stored and the notification
        /// raised, and newTaskID is left unchanged.
        /// </summary>
        public bool CurLedActiced
        {
            get { return _curLedActiced; }
            set
            {
                _curLedActiced = value;
                if (!IsIndicator)
                {
                    // Scope rule shared by the CurLed* setters. Region 0x01 changes only mtkb[row,
                    // col], with no null check, so the selected cell must exist. Region 0x02
                    // changes each non-null button in the selected row, columns 0–20. Region 0x05
                    // changes every non-null button in all 6 rows. Example: in region 0x02 with
                    // row 3 selected, all existing buttons mtkb[3, 0..20] get the value. Any other
                    // region value changes no button, but newTaskID is still incremented.
                    switch (MixTopRegion)
                    {
                        case 0x01:
                            mtkb[_curRowNum, _curColNum].IsActived = value;
                            break;
                        case 0x02:
                            for (int i = 0; i < 21; i++)
                            {
                                if (mtkb[_curRowNum, i] != null)
                                {
                                    mtkb[_curRowNum, i].IsActived = value;
                                }
                            }
                            break;
                        case 0x05:
                            for (int i = 0; i < 21; i++)
                            {
                                for (int j = 0; j < 6; j++)
                                {
                                    if (mtkb[j, i] != null)
                                    {
                                        mtkb[j, i].IsActived = value;
                                    }
                                }
                            }
                            break;
                    }
                    newTaskID++;
                }
                NotifyPropertyChanged("CurLedActiced");
            }
        }
        /// <summary>
        /// 当前选择灯光工作模式
        /// </summary>
        private byte _curLedMode;
        /// <summary>
        /// Always spreads the mode over the region scope and increments newTaskID, with no
        /// indicator check and no change notification. Callers in this class set it only when the
        /// selection is not an indicator.
        /// </summary>
        public byte CurLedMode
        {
            get { return _curLedMode; }
            set
            {
                _curLedMode = value;
                switch (MixTopRegion)
                {
                    case 0x01:
                        mtkb[_curRowNum, _curColNum].Mode = value;
                        break;
                    case 0x02:
                        for (int i = 0; i < 21; i++)
                        {
                            if (mtkb[_curRowNum, i] != null)
                            {
                                mtkb[_curRowNum, i].Mode = value;
                            }
                        }
                        break;
                    case 0x05:
                        for (int i = 0; i < 21; i++)
                        {
                            for (int j = 0; j < 6; j++)
                            {
                                if (mtkb[j, i] != null)
                                {
                                    mtkb[j, i].Mode = value;
                                }
                            }
                        }
                        break;
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// 当前选择灯光颜色
        /// </summary>
        private SolidColorBrush _curLedColor;
        /// <summary>
        /// The change detection compares brush references, so assigning a new brush with the same
        /// colour still counts as a change. Every button in the scope receives the same brush
        /// instance. For an indicator, only indicator[_indicatorIndex] is changed. In both cases
        /// the notification is raised before newTaskID is incremented.
        /// </summary>
        public SolidColorBrush CurLedColor
        {
            get { return _curLedColor; }
            set
            {
                if (_curLedColor != value)
                {
                    _curLedColor = value;
                    if (!IsIndicator)
                    {
                        switch (MixTopRegion)
                        {
                            case 0x01:
                                mtkb[_curRowNum, _curColNum].LedColor = value;
                                break;
                            case 0x02:
                                for (int i = 0; i < 21; i++)
                                {
                                    if (mtkb[_curRowNum, i] != null)
                                    {
                                        mtkb[_curRowNum, i].LedColor = value;
                                    }
                                }
                                break;
                            case 0x05:
                                for (int i = 0; i < 21; i++)
                                {
                                    for (int j = 0; j < 6; j++)
                                    {
                                        if (mtkb[j, i] != null)
                                        {
                                            mtkb[j, i].LedColor = value;
                                        }
                                    }
                                }
                                break;
                        }
                    }
                    else
                    {
                        // _indicatorIndex comes from the selected button and must be a valid slot
                        // (0–2) of the array filled in LoadedCmd_Execute.
                        indicator[_indicatorIndex].LedColor = value;
                    }
                    NotifyPropertyChanged("CurLedColor");
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// 上部功能区
        /// </summary>
        private byte _mixTopRegion = 0x01;
        /// <summary>
        /// Selects the scope the CurLed* setters act on. Values used here are 0x01 (one key), 0x02
        /// (one row) and 0x05 (whole grid).
        /// </summary>
        public byte MixTopRegion
        {
            get { return _mixTopRegion; }
            set
            {
            // Zero is ignored, and repeating the current value raises no notification. Assigning 0
            // therefore leaves the previous scope in effect.
            if (value != 0 && _mixTopRegion!=value)
            {
                _mixTopRegion = value;
                NotifyPropertyChanged("MixTopRegion");
            }
            }
        }
        /// <summary>
        /// 当前选择灯光复位状态
        /// </summary>
        private bool _curLedReset = false;
        /// <summary>
        /// A one-shot flag. Reading it while it is set returns true and clears it, so only the
        /// first reader sees the reset. In this class that reader is PageThread_Proc.
        /// </summary>
        public bool CurLedReset
        {
            get
            {
                // Clearing on read means a second read within the same pass already returns false.
                if (_curLedReset)
                {
                    _curLedReset = false;
                    return true;
                }
                return false;
            }
            set
            {
                _curLedReset = value;
                // Whatever value is assigned, grid buttons in the current scope are switched off.
                // _curLedActiced is not updated. newTaskID is incremented for indicators too, so
                // the reset still reaches PageThread_Proc.
                if (!IsIndicator)
                {
                    switch (MixTopRegion)
                    {
                        case 0x01:
                            mtkb[_curRowNum, _curColNum].IsActived = false;
                            break;
                        case 0x02:
                            for (int i = 0; i < 21; i++)
                            {
                                if (mtkb[_curRowNum, i] != null)
                                {
                                    mtkb[_curRowNum, i].IsActived = false;
                                }
                            }
                            break;
                        case 0x05:
                            for (int i = 0; i < 21; i++)
                            {
                                for (int j = 0; j < 6; j++)
                                {
                                    if (mtkb[j, i] != null)
                                    {
                                        mtkb[j, i].IsActived = false;
                                    }
                                }
                            }
                            break;
                    }
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// The button currently bound to the CurLed* properties, or null when nothing is selected.
        /// CurLed_ClearBinding and SELECTOR_RETURN reset it to null.
        /// </summary>
        public UserControl.MixTopKeyboardButton curLed;
        /// <summary>
        /// 绑定动态灯具到按键
        /// </summary>
        private void LedToKey_Binding()
        {
            // Each CurLed* value is copied from the button before the one-way binding is made. The
            // binding then starts from the button's own state, not the previous selection's. These
            // assignments also run the setters, so the value spreads over the current region
            // scope.
            CurLedColor = curLed.LedColor;
            curLed.SetBinding(MixTopKeyboardButton.LedColorProperty, new System.Windows.Data.Binding
            {
                Source = this,
                Path = new PropertyPath("CurLedColor"),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
            // The Mode binding is only made for grid keys, which matches the IsModeProperty check
            // in CurLed_ClearBinding: a key that was never bound is simply skipped there.
            if (!IsIndicator)
            {
                CurLedMode = curLed.Mode;
                curLed.SetBinding(MixTopKeyboardButton.ModeProperty, new System.Windows.Data.Binding
                {
                    Source = this,
                    Path = new PropertyPath("CurLedMode"),
                    Mode = System.Windows.Data.BindingMode.OneWay,
                    UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
                });
            }
            CurLedActiced = curLed.IsActived;
            curLed.SetBinding(MixTopKeyboardButton.IsActivedProperty, new System.Windows.Data.Binding
            {
                Source = this,
                Path = new PropertyPath("CurLedActiced"),
                Mode = System.Windows.Data.BindingMode.OneWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });

        }
        /// <summary>
        /// 解除绑定
        /// </summary>
        public void CurLed_ClearBinding()
        {
            // Clearing a binding drops the value it supplied. Each property is therefore written
            // back by hand right after its ClearBinding, so the key keeps its last shown state; a
            // key never bound keeps its own values.
            if (curLed != null)
            {
                if (System.Windows.Data.BindingOperations.IsDataBound(curLed, MixTopKeyboardButton.LedColorProperty))
                {
                    System.Windows.Data.BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.LedColorProperty);
                    //以本页的属性绑定到相应当前灯具，离开本页时，重绑定停止提交属性修改，需赋值
                    curLed.LedColor = CurLedColor;
                }

                if (System.Windows.Data.BindingOperations.IsDataBound(curLed, MixTopKeyboardButton.ModeProperty))
                {
                    System.Windows.Data.BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.ModeProperty);
                    //以本页的属性绑定到相应当前灯具，离开本页时，重绑定停止提交属性修改，需赋值
                    curLed.Mode = CurLedMode;
                }

                if (System.Windows.Data.BindingOperations.IsDataBound(curLed, MixTopKeyboardButton.IsActivedProperty))
                {
                    System.Windows.Data.BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.IsActivedProperty);
                    //以本页的属性绑定到相应当前灯具，离开本页时，重绑定停止提交属性修改，需赋值
                    curLed.IsActived = CurLedActiced;
                }
                // After unbinding, the button is shown unchecked and forgotten. Later calls find
                // curLed null and do nothing.
                curLed.IsChecked = false;
                curLed = null;
            }
        }            
        /// <summary>
        /// 上下文灯光按键绑定
        /// </summary>
        private Helpers.RelayCommand _keyCmd;
        /// <summary>
        /// Bound to each lighting button. The button passes itself as the command parameter, which
        /// KeyCmd_Execute needs.
        /// </summary>
        public Helpers.RelayCommand KeyCmd
        {
            get { return _keyCmd; }
            set { _keyCmd = value; }
        }
        /// <summary>
        /// Switches the selection to another button. It closes any open sub-page, unbinds the
        /// previous key, records the new key's coordinates and shows the selector. No binding is
        /// made yet; that waits for a PageCmd mode command.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage != null)    //存在弹出界面先清除
            {
                CurPage = null;
            }
            // Unbinding has to come before curLed is reassigned. Otherwise the old key would keep
            // following the CurLed* values.
            CurLed_ClearBinding();
            // The parameter must be a MixTopKeyboardButton. Anything else leaves curLed null, and
            // the next line throws.
            curLed = parameter as MixTopKeyboardButton;
            if (curLed.IsIndicator)
            {
                IsIndicator = true;
            }
            else
            {
                IsIndicator = false;
            }
            // The coordinates are kept in fields because the region setters and PageThread_Proc
            // use them even after curLed has been set back to null.
            _curColNum = curLed.ColNum;
            _curRowNum = curLed.RowNum;
            _indicatorIndex = curLed.IndicatorIndex;
            // Only makes the selector visible. The chosen mode command later calls
            // LedToKey_Binding.
            SelectorArchived();
        }

        /// <summary>
        /// Indexed [row, col] with 6 rows and 21 columns. The saved data mixTop.led is indexed the
        /// other way round, [col, row], so mtkb[r, c] pairs with led[c, r]. Cells with no button
        /// stay null.
        /// </summary>
        public UserControl.MixTopKeyboardButton[,] mtkb;
        /// <summary>
        /// Three slots, filled by each button's IndicatorIndex in LoadedCmd_Execute.
        /// </summary>
        public UserControl.MixTopKeyboardButton[] indicator;
        /// <summary>
        /// 当前选择行列号
        /// </summary>
        private byte _curColNum;
        /// <summary>
        /// Row and column of the selected grid key, plus its indicator slot. All three are copied
        /// from the button in KeyCmd_Execute.
        /// </summary>
        private byte _curRowNum;
        private byte _indicatorIndex;

        /// <summary>
        /// Leaving the page unbinds and hides everything, then copies every grid button's state
        /// back into mixTop.led. mtkb must already have been allocated by LoadedCmd_Execute.
        /// Indicator colours are not written here; PageThread_Proc saves them.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            CurLed_ClearBinding();        //先解绑
            SelectorRelease();
            CurPage = null;
            // Only once the page thread exists: mre.Reset() is called and oldTaskID is made equal
            // to newTaskID.
            if (tPage != null)
            {
                mre.Reset();
                oldTaskID = newTaskID;
            }
            // j runs over the 21 columns and i over the 6 rows. This matches mtkb[row, col]
            // against led[col, row].
            for (int j = 0; j < 21; j++)
            {
                for (int i = 0; i < 6; i++)
                {

                    if (mtkb[i, j] != null)
                    {
                        NavigationViewModel.Instance.mixTop.led[j, i].actived = Convert.ToByte(mtkb[i, j].IsActived);
                        NavigationViewModel.Instance.mixTop.led[j, i].mode = mtkb[i, j].Mode;

                        // The colour goes into the slot that matches the saved mode, normally or
                        // breath. Any other mode stores no colour, so both saved colour slots keep
                        // their previous values.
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
        /// The parameter must be a Grid whose children are all MixTopKeyboardButton, because the
        /// foreach casts each child. Every load allocates fresh arrays, restores each button from
        /// the saved data, resets the scope to one key and opens the page.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            mtkb = new MixTopKeyboardButton[6, 21];
            indicator = new MixTopKeyboardButton[3];

            //先将全部灯按钮备份，颜色按保存恢复
            foreach (MixTopKeyboardButton item in (parameter as System.Windows.Controls.Grid).Children)
            {
                if (!item.IsIndicator)
                {
                    // If two buttons share a row and column, the first one stays in mtkb. The
                    // later one is still restored but is left out of region spreading and
                    // write-back.
                    if (mtkb[item.RowNum, item.ColNum] == null)
                    {
                        mtkb[item.RowNum, item.ColNum] = item;
                    }
                    // A saved actived byte that is non-zero restores as true; 0 restores as false.
                    item.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].actived);
                    item.Mode = NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].mode;

                    // Only the normally and breath modes have a saved colour. For any other mode
                    // the button keeps the brush it already had.
                    switch ((MT_MODE_CMD)item.Mode)
                    {
                        case MT_MODE_CMD.NORMALLY:
                            item.LedColor = new SolidColorBrush(Color.FromRgb(
                                 NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].normally.r,
                                 NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].normally.g,
                                 NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].normally.b));
                            break;
                        case MT_MODE_CMD.BREATH:
                            item.LedColor = new SolidColorBrush(Color.FromRgb(
                                NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].breath.r,
                                NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].breath.g,
                                NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].breath.b));
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // A later button with the same IndicatorIndex replaces an earlier one in the
                    // slot. The colour always comes from indicator.led.
                    indicator[item.IndicatorIndex] = item;
                    item.LedColor = new SolidColorBrush(Color.FromRgb(
                                NavigationViewModel.Instance.indicator.led[item.IndicatorIndex].r,
                                NavigationViewModel.Instance.indicator.led[item.IndicatorIndex].g,
                                NavigationViewModel.Instance.indicator.led[item.IndicatorIndex].b));
                }
            }
            // Each load starts at single-key scope and opens the page.
            MixTopRegion = 0x01;
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// PageCmd can always run; there is no state check.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Handles selector and sub-page actions, which are sent as strings.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MixTopPageCmd member, matched ignoring case.
            // A string that names no member makes Enum.Parse throw.
            switch ((MixTopPageCmd)System.Enum.Parse(typeof(MixTopPageCmd), (string)parameter, true))
            {
                case MixTopPageCmd.OPEN:
                    // The page thread is created only once, by PageThreadInit(30). Later OPEN
                    // commands only call mre.Set() and re-enable the page.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    IsEnabled = true;
                    break;
                #region "默认灯光"
                // Grid keys switch to mode 0x1 and reload their saved normal colour from led[col,
                // row]. Indicators reload their saved indicator colour. The key is then switched
                // on, bound, and the MixTopNormal page opened.
                case MixTopPageCmd.NORMALLY:       
                    if (!IsIndicator)
                    {
                        curLed.Mode = 0x1;
                        curLed.LedColor = new SolidColorBrush(Color.FromRgb(
                            NavigationViewModel.Instance.mixTop.led[_curColNum, _curRowNum].normally.r, 
                            NavigationViewModel.Instance.mixTop.led[_curColNum, _curRowNum].normally.g, 
                            NavigationViewModel.Instance.mixTop.led[_curColNum, _curRowNum].normally.b));
                    }
                    else
                    {
                        curLed.LedColor = new SolidColorBrush(Color.FromRgb(
                            NavigationViewModel.Instance.indicator.led[_indicatorIndex].r, 
                            NavigationViewModel.Instance.indicator.led[_indicatorIndex].g, 
                            NavigationViewModel.Instance.indicator.led[_indicatorIndex].b));
                    }
                    curLed.IsActived = true;
                    // Binding copies the key's new values into the CurLed* properties and spreads
                    // them over the region. Example: in region 0x02, choosing NORMALLY on one key
                    // gives its saved normal colour, mode 0x1 and on-state to every button in that
                    // row.
                    LedToKey_Binding();
                    CurPage = new Uri("Views/Macros/MixTopNormal.xaml", UriKind.Relative);
                    SelectorRelease();
                    break;
                #endregion
                #region "呼吸灯"
                // Same flow as NORMALLY, but grid keys use mode 0x2 and their saved breath colour.
                // An indicator keeps its current colour. The same MixTopNormal page is opened.
                case MixTopPageCmd.BREATH:
                    if (!IsIndicator)
                    {
                        curLed.Mode = 0x2;
                        curLed.LedColor = new SolidColorBrush(Color.FromRgb(
                            NavigationViewModel.Instance.mixTop.led[_curColNum, _curRowNum].breath.r,
                            NavigationViewModel.Instance.mixTop.led[_curColNum, _curRowNum].breath.g,
                            NavigationViewModel.Instance.mixTop.led[_curColNum, _curRowNum].breath.b));
                    }
                    curLed.IsActived = true;
                    LedToKey_Binding();
                    CurPage = new Uri("Views/Macros/MixTopNormal.xaml", UriKind.Relative);
                    SelectorRelease();
                    break;
                #endregion
                #region "渐变灯"
                // Grid keys are set to mode 0x3 and switched on, and the values are pushed through
                // CurLedMode and CurLedActiced, which spread them and increment newTaskID. No
                // binding is made and no sub-page opens. For an indicator only the selector is
                // hidden.
                case MixTopPageCmd.GRADIENT:       
                    if (!IsIndicator)
                    {
                        curLed.Mode = 0x3;
                        curLed.IsActived = true;
                        CurLedMode = curLed.Mode;
                        CurLedActiced = curLed.IsActived;
                    }
                    SelectorRelease();
                    break;
                #endregion
                #region "复位"
                case MixTopPageCmd.RESET:
                    // Setting the flag fans the off state out by region and bumps newTaskID.
                    // SELECTOR_RETURN then closes the selector.
                    CurLedReset = true;
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                #endregion
                // curLed is dropped, but _curColNum, _curRowNum and _indicatorIndex keep the last
                // selection. PageThread_Proc can therefore still send the reset queued by RESET.
                case MixTopPageCmd.SELECTOR_RETURN:       //选择器退出
                    SelectorRelease();
                    if (curLed != null)
                    {
                        curLed.IsChecked = false;
                        curLed = null;
                    }
                    break;
                // Sent when a sub-page finishes. Clearing CurPage closes it.
                case MixTopPageCmd.SUB_CLOSE_OVER:       //子菜单返回
                    CurPage = null;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 界面弹出的数据交互存档
        /// </summary>
        private void SelectorArchived()
        {
            // Checking first avoids a redundant notification from SelectorVisible, whose setter
            // always raises one.
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        /// <summary>
        /// 释放选择器资源
        /// </summary>
        private void SelectorRelease()
        {
            // Hides the selector only when it is visible, so repeated calls raise no extra
            // notifications.
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Does nothing unless a connection is selected. Otherwise it saves the selected key's
        /// state and writes one report row at sendBuf.writeAddr, then advances writeAddr. Grid keys
        /// and indicators use different byte layouts.
        /// </summary>
        public override void PageThread_Proc()
        {
            // -1 in conn_index means no connection is selected, and conn_index also picks the
            // entry in fastConnList.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                if (!IsIndicator)
                {
                    // The on-flag (0 or 1) and the mode are saved into led[col, row] for the
                    // selected key only, even when the region covers a row or the whole grid.
                    NavigationViewModel.Instance.mixTop.led[_curColNum, _curRowNum].actived = Convert.ToByte(CurLedActiced);
                    NavigationViewModel.Instance.mixTop.led[_curColNum, _curRowNum].mode = CurLedMode;
                    // Grid report layout: bytes 0 and 1 are 0x08; byte 2 is the column; byte 3 the
                    // row; byte 4 the MixTopRegion scope. The remaining bytes depend on the reset
                    // flag.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x08;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = _curColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = _curRowNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = MixTopRegion;
                    // Reading CurLedReset consumes the flag, so the reset is sent once.
                    if (CurLedReset)
                    {
                        NavigationViewModel.Instance.mixTop.led[_curColNum, _curRowNum].actived = 0;
                        NavigationViewModel.Instance.mixTop.led[_curColNum, _curRowNum].mode = 0x01;
                        // A reset stores off, mode 0x01 and FF,00,FF in both colour slots,
                        // replacing the values saved just above. Byte 5 is set to 0xFF and no
                        // colour bytes are written.
                        NavigationViewModel.Instance.mixTop.led[_curColNum, _curRowNum].normally.r = 0xFF;
                        NavigationViewModel.Instance.mixTop.led[_curColNum, _curRowNum].normally.g = 0x00;
                        NavigationViewModel.Instance.mixTop.led[_curColNum, _curRowNum].normally.b = 0xFF;
                        NavigationViewModel.Instance.mixTop.led[_curColNum, _curRowNum].breath.r = 0xFF;
                        NavigationViewModel.Instance.mixTop.led[_curColNum, _curRowNum].breath.g = 0x00;
                        NavigationViewModel.Instance.mixTop.led[_curColNum, _curRowNum].breath.b = 0xFF;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0xFF;
                    }
                    else
                    {
                        // Byte 5 carries the on-flag as 0x01 or 0x00, and byte 6 the mode byte.
                        if (CurLedActiced)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0x01;
                        }
                        else
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0x00;
                        }
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = CurLedMode;
                        // Dispatcher.Invoke runs the block synchronously on the UI thread, where
                        // the brush is read. The colour bytes are therefore in place before
                        // writeAddr advances.
                        Application.Current.Dispatcher.Invoke((Action)delegate
                        {
                            if (CurLedColor != null)
                            {
                                // The colour is saved into the slot chosen by the mode just
                                // stored: normally or breath. Bytes 7–9 carry R, G, B whichever
                                // slot was used.
                                switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[_curColNum, _curRowNum].mode)
                                {
                                    case MT_MODE_CMD.NORMALLY:
                                        NavigationViewModel.Instance.mixTop.led[_curColNum, _curRowNum].normally.r = CurLedColor.Color.R;
                                        NavigationViewModel.Instance.mixTop.led[_curColNum, _curRowNum].normally.g = CurLedColor.Color.G;
                                        NavigationViewModel.Instance.mixTop.led[_curColNum, _curRowNum].normally.b = CurLedColor.Color.B;
                                        break;
                                    case MT_MODE_CMD.BREATH:
                                        NavigationViewModel.Instance.mixTop.led[_curColNum, _curRowNum].breath.r = CurLedColor.Color.R;
                                        NavigationViewModel.Instance.mixTop.led[_curColNum, _curRowNum].breath.g = CurLedColor.Color.G;
                                        NavigationViewModel.Instance.mixTop.led[_curColNum, _curRowNum].breath.b = CurLedColor.Color.B;
                                        break;
                                    default:
                                        break;
                                }
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = CurLedColor.Color.R;
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = CurLedColor.Color.G;
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = CurLedColor.Color.B;
                            }

                        });
                    }
                    // writeAddr wraps over 512 rows. Example: after writing row 511 it becomes
                    // 512, and % 512 turns that into 0.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                }
                else
                {
                    // Indicator report layout: byte 0 is 0x08, byte 1 is 0x0D, byte 2 the
                    // indicator slot. Byte 3 marks a reset and bytes 5–7 carry the colour.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0D;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = _indicatorIndex;
                    Application.Current.Dispatcher.Invoke((Action)delegate
                    {
                        // The reset flag is read here, on the UI thread, so it is consumed inside
                        // the Invoke block.
                        if (CurLedReset)
                        {
                            NavigationViewModel.Instance.indicator.led[_indicatorIndex].r = 0xFF;
                            NavigationViewModel.Instance.indicator.led[_indicatorIndex].g = 0x00;
                            NavigationViewModel.Instance.indicator.led[_indicatorIndex].b = 0xFF;
                            // Assigning a new brush goes through CurLedColor, which recolours
                            // indicator[_indicatorIndex] and increments newTaskID again.
                            CurLedColor = new SolidColorBrush(Color.FromRgb(0xFF, 0x00, 0xFF));
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0xFF;
                        }
                        else
                        {
                            NavigationViewModel.Instance.indicator.led[_indicatorIndex].r = CurLedColor.Color.R;
                            NavigationViewModel.Instance.indicator.led[_indicatorIndex].g = CurLedColor.Color.G;
                            NavigationViewModel.Instance.indicator.led[_indicatorIndex].b = CurLedColor.Color.B;
                            // The saved indicator colour and bytes 5–7 both come from CurLedColor,
                            // so it has to be set before this runs.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = CurLedColor.Color.R;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = CurLedColor.Color.G;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = CurLedColor.Color.B;
                        }
                    });
                    // Same 512-row wrap as the grid branch.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                }
            }
        }
    }
}
