/*
 * Drives a lighting editor for key and indicator buttons. LoadedCmd_Execute indexes the grid's
 * buttons and paints them from NavigationViewModel's lighting store. KeyCmd_Execute selects one
 * button and shows the mode selector, and PageCmd_Execute then sets a mode and binds the selected
 * button to the Cur* properties, whose setters spread each change to one key, its row or all keys
 * by MixTopRegion and bump newTaskID. PageThread_Proc packs the selected key's or indicator's
 * state into the next row of the connected device's send ring and mirrors it into the store.
 * UnloadedCmd_Execute resets mre, levels the task counters and saves every key button back into
 * the store.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;
using RenraDex.Helpers;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.SK87
{
    /// <summary>
    /// Works on one selected button at a time, curLed, plus the coordinates copied from it; the
    /// Cur* properties act on that selection and on the span MixTopRegion picks.
    /// </summary>
    public class MixTopViewModel : ViewModelBase
    {
        static MixTopViewModel _Instance;
        /// <summary>
        /// Lazily created on the first get; the setter lets a caller replace the shared instance,
        /// and setting null makes the next get build a fresh one.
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

        /// <summary>
        /// Key buttons indexed [row, col], 6 rows by 17 columns, filled by LoadedCmd_Execute; grid
        /// positions with no key stay null, which is why the row and all-key loops check for null.
        /// The store in NavigationViewModel.Instance.mixTop.led uses the other order, [col, row].
        /// </summary>
        public MixTopKeyboardButton[,] mtkb;

        /// <summary>
        /// Indicator buttons by IndicatorIndex, three slots; a button whose IndicatorIndex is 3 or
        /// more makes LoadedCmd_Execute throw IndexOutOfRangeException.
        /// </summary>
        public MixTopKeyboardButton[] indicator;


        /// <summary>
        /// FnMargin and AltMargin hand out these two positions in swapped order depending on
        /// RomVer.
        /// </summary>
        Thickness _fnMargin = new Thickness(481, 182, 0, 0);
        Thickness _altMargin = new Thickness(528, 182, 0, 0);



        /// <summary>
        /// Chooses by the last character of RomVer: ending in "0" gives _fnMargin (481,182),
        /// anything else gives _altMargin (528,182). AltMargin returns the other one, so the two
        /// never coincide.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "0")
                {
                    return _fnMargin;
                }
                else
                {
                    return _altMargin;
                }
            }
        }

        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "0")
                {
                    return _altMargin;
                }
                else
                {
                    return _fnMargin;
                }
            }
        }

        /// <summary>
        /// Reads and writes the value straight in devCfg; only a real change bumps
        /// NavigationViewModel.Instance.newTaskID, the navigation view model's counter rather than
        /// this page's newTaskID, so writing the same value again leaves it alone.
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
        /// Same pattern as MT_BreathSpeed, for the gradient speed field.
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



        /// <summary>
        /// Starts Hidden; SelectorOpen and SelectorClose switch it between Visible and Hidden.
        /// </summary>
        Visibility _selectorVisible = Visibility.Hidden;

        public Visibility SelectorVisible
        {
            get
            {
                return _selectorVisible;
            }
            set
            {
                _selectorVisible = value;
                RaisePropertyChangedEvent(nameof(SelectorVisible));
            }
        }

        bool _isIndicator = false;


        /// <summary>
        /// True while the selected button is an indicator. CurLedActiced and CurLedReset then skip
        /// the key buttons, and CurLedColor writes indicator[IndicatorIndex] instead; CurLedMode
        /// does not look at it.
        /// </summary>
        public bool IsIndicator
        {
            get
            {
                return _isIndicator;
            }
            set
            {
                _isIndicator = value;
                RaisePropertyChangedEvent(nameof(IsIndicator));
            }
        }


        bool _curLedActiced = false;

        /// <summary>
        /// Stores the value and raises change even when it is unchanged. For a key it fans out by
        /// MixTopRegion: 1 sets only mtkb[RowNum, ColNum], 2 every non-null key in row RowNum, 5
        /// every non-null key; any other region touches no button but still bumps newTaskID. For an
        /// indicator no button is touched and newTaskID is not bumped.
        /// </summary>
        public bool CurLedActiced
        {
            get
            {
                return _curLedActiced;
            }
            set
            {
                _curLedActiced = value;
                if (!IsIndicator)
                {
                    // Region 1 has no null check, so RowNum and ColNum must name a key that
                    // LoadedCmd_Execute placed in mtkb.
                    switch (MixTopRegion)
                    {
                        case 1:
                            mtkb[RowNum, ColNum].IsActived = value;
                            break;
                        case 2:
                            // Columns 0 to 16 of the selected row, the full second dimension of
                            // mtkb.
                            for (uint i = 0; i < 17; i++)
                            {
                                if (mtkb[RowNum, i] != null)
                                {
                                    mtkb[RowNum, i].IsActived = value;
                                }
                            }
                            break;
                        case 5:
                            for (uint i = 0; i < 17; i++)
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
                    }
                    newTaskID++;
                }
                RaisePropertyChangedEvent(nameof(CurLedActiced));
            }
        }


        /// <summary>
        /// Starts at 1, the key mode that NORMALLY writes.
        /// </summary>
        byte _curLedMode = 1;

        /// <summary>
        /// Fans out by MixTopRegion exactly as CurLedActiced does, but with no IsIndicator check,
        /// no equality check and no change notification; newTaskID is bumped on every set.
        /// </summary>
        public byte CurLedMode
        {
            get
            {
                return _curLedMode;
            }
            set
            {
                _curLedMode = value;
                switch (MixTopRegion)
                {
                    case 1:
                        mtkb[RowNum, ColNum].Mode = value;
                        break;
                    case 2:
                        for (uint i = 0; i < 17; i++)
                        {
                            if (mtkb[RowNum, i] != null)
                            {
                                mtkb[RowNum, i].Mode = value;
                            }
                        }
                        break;
                    case 5:
                        for (uint i = 0; i < 17; i++)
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
                }
                newTaskID++;
            }
        }


        /// <summary>
        /// Null until updateBinding or an indicator reset assigns a brush; the key path of
        /// PageThread_Proc checks for null before reading it.
        /// </summary>
        SolidColorBrush _curLedColor;


        /// <summary>
        /// Only a different brush object counts as a change, since SolidColorBrush is compared by
        /// reference: assigning a new brush with the same color still fans out and bumps newTaskID.
        /// Keys fan out by MixTopRegion as in CurLedActiced; an indicator writes only
        /// indicator[IndicatorIndex]. The change notification fires before the bump.
        /// </summary>
        public SolidColorBrush CurLedColor
        {
            get
            {
                return _curLedColor;
            }
            set
            {
                if (_curLedColor != value)
                {
                    _curLedColor = value;
                    if (!IsIndicator)
                    {
                        switch (MixTopRegion)
                        {
                            case 1:
                                mtkb[RowNum, ColNum].LedColor = value;
                                break;
                            case 2:
                                for (uint i = 0; i < 17; i++)
                                {
                                    if (mtkb[RowNum, i] != null)
                                    {
                                        mtkb[RowNum, i].LedColor = value;
                                    }
                                }
                                break;
                            case 5:
                                for (uint i = 0; i < 17; i++)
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
                        }

                    }
                    else
                    {
                        // IndicatorIndex was copied from the clicked button in KeyCmd_Execute, so
                        // it names a slot LoadedCmd_Execute filled.
                        indicator[IndicatorIndex].LedColor = value;
                    }
                    RaisePropertyChangedEvent(nameof(CurLedColor));
                    newTaskID++;
                }
            }
        }


        byte _mixTopRegion = 1;

        /// <summary>
        /// Zero is ignored, so the region can never become 0, and repeating the current value
        /// raises no change. Values 3 and 4 are accepted but the Cur* setters act only on 1, 2 and
        /// 5. LoadedCmd_Execute puts it back to 1.
        /// </summary>
        public byte MixTopRegion
        {
            get
            {
                return _mixTopRegion;
            }
            set
            {
                if (value != 0 && _mixTopRegion != value)
                {
                    _mixTopRegion = value;
                    RaisePropertyChangedEvent(nameof(MixTopRegion));
                }
            }

        }

        bool _curLedReset = false;

        /// <summary>
        /// One-shot flag: reading it returns the stored value and clears it, so a true is seen by
        /// exactly one read. PageThread_Proc reads it once per pass, which lets the reset defaults
        /// go out in one report; any other reader would consume the flag as well.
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
                else
                {
                    return false;
                }
            }
            // Setting it, true or false, turns off the keys in MixTopRegion's span, or no button
            // for an indicator, and unlike CurLedActiced it bumps newTaskID even for an indicator.
            set
            {
                _curLedReset = value;
                if (!IsIndicator)
                {
                    switch (MixTopRegion)
                    {
                        case 1:
                            mtkb[RowNum, ColNum].IsActived = false;
                            break;
                        case 2:
                            for (uint i = 0; i < 17; i++)
                            {
                                if (mtkb[RowNum, i] != null)
                                {
                                    mtkb[RowNum, i].IsActived = false;
                                }
                            }
                            break;
                        case 5:
                            for (uint i = 0; i < 17; i++)
                            {
                                for (uint j = 0; j < 6; j++)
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
        /// The button last clicked, or null when nothing is selected; updateBinding binds its
        /// properties to this view model and CurLed_ClearBinding undoes that.
        /// </summary>
        public MixTopKeyboardButton curLed;

        /// <summary>
        /// ColNum, RowNum and IndicatorIndex are copied from curLed in KeyCmd_Execute and outlive
        /// curLed being cleared, so PageThread_Proc keeps addressing the last selected key or
        /// indicator.
        /// </summary>
        byte ColNum;

        byte RowNum;

        byte IndicatorIndex;

        /// <summary>
        /// Seeds each Cur* property from curLed's current value, then binds that curLed property
        /// one way to it, so later edits to the Cur* properties show on the selected button.
        /// Seeding goes through the setters, so with MixTopRegion 2 or 5 the selected key's color,
        /// mode and on state are first copied across its row or all keys. Example: region 2, row 3,
        /// selected key holding brush C: every key in row 3 takes C. Mode is neither seeded nor
        /// bound for an indicator.
        /// </summary>
        void updateBinding()
        {
            CurLedColor = curLed.LedColor;
            Binding ledColor = new Binding
            {
                Source = this,
                Path = new PropertyPath(nameof(CurLedColor)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            curLed.SetBinding(MixTopKeyboardButton.LedColorProperty, ledColor);
            if (!IsIndicator)
            {
                CurLedMode = curLed.Mode;
                Binding ledMode = new Binding
                {
                    Source = this,
                    Path = new PropertyPath(nameof(CurLedMode)),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };
                curLed.SetBinding(MixTopKeyboardButton.ModeProperty, ledMode);
            }
            CurLedActiced = curLed.IsActived;
            Binding ledActiced = new Binding
            {
                Source = this,
                Path = new PropertyPath(nameof(CurLedActiced)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            curLed.SetBinding(MixTopKeyboardButton.IsActivedProperty, ledActiced);
        }

        /// <summary>
        /// ClearBinding drops the bound value. Each bound property is written back right after, so
        /// the button keeps what was last shown; a button never bound keeps its own values.
        /// </summary>
        public void CurLed_ClearBinding()
        {
            if (curLed != null)
            {
                // A property is unbound only if updateBinding bound it; Mode on an indicator was
                // never bound and is left alone.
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

                // Unchecks the button and drops the selection, so the next KeyCmd_Execute starts
                // from no selection.
                curLed.IsChecked = false;
                curLed = null;
            }
        }



        RelayCommand _keyCmd;

        public RelayCommand KeyCmd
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
        /// Only KeyCmd is wired here; mtkb and indicator stay null until LoadedCmd_Execute runs.
        /// </summary>
        public MixTopViewModel()
        {
            KeyCmd = new RelayCommand(KeyCmd_Execute);
        }

        /// <summary>
        /// Switches the selection to the clicked button: closes any sub page, unbinds and unchecks
        /// the previous button, copies the new one's coordinates and indicator slot, and shows the
        /// mode selector. The parameter must be a MixTopKeyboardButton; the cast throws for any
        /// other type and a null parameter fails at curLed.IsIndicator.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage != null)
            {
                CurPage = null;
            }
            // Must run before curLed is replaced, otherwise the old button would stay bound to the
            // Cur* properties and follow edits meant for the next selection.
            CurLed_ClearBinding();
            curLed = (MixTopKeyboardButton)parameter;
            if (curLed.IsIndicator)
            {
                IsIndicator = true;
            }
            else
            {
                IsIndicator = false;
            }
            ColNum = curLed.ColNum;
            RowNum = curLed.RowNum;
            IndicatorIndex = curLed.IndicatorIndex;
            SelectorOpen();


        }




        /// <summary>
        /// Tears the page down: unbinds the selection, hides the selector and sub page, and, once
        /// the worker exists, resets mre and copies newTaskID into oldTaskID so the two counters
        /// are level. Then saves every key button into NavigationViewModel.Instance.mixTop.led.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            CurLed_ClearBinding();
            SelectorClose();
            CurPage = null;
            if (tPage != null)
            {
                mre.Reset();
                oldTaskID = newTaskID;
            }
            // Outer loop walks columns 0 to 16, inner loop rows 0 to 5; mtkb is [row, col] while
            // led is [col, row], so mtkb[j, i] and led[i, j] are the same key. Example: the key at
            // row 2, column 5 is mtkb[2, 5] and led[5, 2].
            for(uint i=0;i<17;i++)
            {
                for(uint j=0;j<6;j++)
                {
                    if(mtkb[j,i]!=null)
                    {
                        NavigationViewModel.Instance.mixTop.led[i, j].actived = Convert.ToByte(mtkb[j, i].IsActived);

                        NavigationViewModel.Instance.mixTop.led[i, j].mode = mtkb[j, i].Mode;
                        // Color is saved only into the slot of the key's current mode, so the
                        // other mode's stored color is kept; gradient and unknown modes save no
                        // color.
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
                            case MT_MODE_CMD.GRADIENT:
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds mtkb and indicator from the grid's children and paints each from the store,
        /// then selects region 1 and sends OPEN, which starts or releases the worker. Every child
        /// of the Grid must be a MixTopKeyboardButton, since the foreach casts each one.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            mtkb = new MixTopKeyboardButton[6, 17];
            indicator = new MixTopKeyboardButton[3];
            foreach (MixTopKeyboardButton mt in ((Grid)parameter).Children)
            {
                if (!mt.IsIndicator)
                {
                    // The first key seen at a coordinate keeps the slot; a later duplicate is
                    // still painted from the store but is never reached by the region loops or by
                    // UnloadedCmd_Execute.
                    if (mtkb[mt.RowNum, mt.ColNum] == null)
                    {
                        mtkb[mt.RowNum, mt.ColNum] = mt;
                    }


                    // State comes from led[col, row], the swapped index order of the store.
                    mt.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mixTop.led[mt.ColNum, mt.RowNum].actived);
                    mt.Mode = NavigationViewModel.Instance.mixTop.led[mt.ColNum, mt.RowNum].mode;
                    // Only normally and breath modes carry a stored color; for gradient or any
                    // other mode the button keeps whatever LedColor it already had.
                    switch ((MT_MODE_CMD)mt.Mode)
                    {
                        case MT_MODE_CMD.NORMALLY:
                            mt.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[mt.ColNum, mt.RowNum].normally.r,
                                NavigationViewModel.Instance.mixTop.led[mt.ColNum, mt.RowNum].normally.g,
                                NavigationViewModel.Instance.mixTop.led[mt.ColNum, mt.RowNum].normally.b));
                            break;
                        case MT_MODE_CMD.BREATH:
                            mt.LedColor = new SolidColorBrush(Color.FromRgb
                                (NavigationViewModel.Instance.mixTop.led[mt.ColNum, mt.RowNum].breath.r,
                                NavigationViewModel.Instance.mixTop.led[mt.ColNum, mt.RowNum].breath.g,
                                NavigationViewModel.Instance.mixTop.led[mt.ColNum, mt.RowNum].breath.b));
                            break;
                        case MT_MODE_CMD.GRADIENT:
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // A later indicator with the same index replaces the earlier one in the array.
                    indicator[mt.IndicatorIndex] = mt;
                    mt.LedColor = new SolidColorBrush(Color.FromRgb(
                        NavigationViewModel.Instance.indicator.led[mt.IndicatorIndex].r,
                        NavigationViewModel.Instance.indicator.led[mt.IndicatorIndex].g,
                        NavigationViewModel.Instance.indicator.led[mt.IndicatorIndex].b));
                }
            }
            // Region returns to 1 on each load; if it was already 1 no change notification fires.
            MixTopRegion = 1;
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The parameter is a command name parsed case-insensitively into MixTopPageCmd, so "open"
        /// and "OPEN" both work; a name not in the enum makes Enum.Parse throw, and a non-string
        /// parameter fails the cast.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            MixTopPageCmd mtPageCmd = (MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), (string)parameter, true);
            switch (mtPageCmd)
            {
                case MixTopPageCmd.OPEN:
                    // The worker is created once, with 30 passed to PageThreadInit; later OPENs
                    // only set mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    IsEnabled = true;

                    break;
                case MixTopPageCmd.NORMALLY:
                    // Keys get mode 1 and the color stored for normally mode; indicators get no
                    // mode and take their stored indicator color. curLed must be selected first,
                    // as it is dereferenced without a check.
                    if (IsIndicator == false)
                    {
                        curLed.Mode = 1;
                        curLed.LedColor = new SolidColorBrush(
                        Color.FromRgb(
                            NavigationViewModel.Instance.mixTop.led[ColNum, RowNum].normally.r,
                            NavigationViewModel.Instance.mixTop.led[ColNum, RowNum].normally.g,
                            NavigationViewModel.Instance.mixTop.led[ColNum, RowNum].normally.b));
                    }
                    else
                    {
                        curLed.LedColor = new SolidColorBrush(
                                              Color.FromRgb(
                                                  NavigationViewModel.Instance.indicator.led[IndicatorIndex].r,
                                                  NavigationViewModel.Instance.indicator.led[IndicatorIndex].g,
                                                  NavigationViewModel.Instance.indicator.led[IndicatorIndex].b));
                    }
                    // Turning the button on before updateBinding makes the seeded CurLedActiced
                    // true, so for a key the whole MixTopRegion span is switched on too.
                    curLed.IsActived = true;
                    updateBinding();
                    // NORMALLY and BREATH open the same sub page.
                    CurPage = new Uri("SK87/MixTop_Normally.xaml", UriKind.Relative);
                    SelectorClose();
                    break;
                // Keys get mode 2 and their stored breath color; an indicator's color is left as
                // it is.
                case MixTopPageCmd.BREATH:
                    if (IsIndicator == false)
                    {
                        curLed.Mode = 2;
                        curLed.LedColor = new SolidColorBrush(
                        Color.FromRgb(
                            NavigationViewModel.Instance.mixTop.led[ColNum, RowNum].breath.r,
                            NavigationViewModel.Instance.mixTop.led[ColNum, RowNum].breath.g,
                            NavigationViewModel.Instance.mixTop.led[ColNum, RowNum].breath.b));
                    }
                    curLed.IsActived = true;
                    updateBinding();
                    CurPage = new Uri("SK87/MixTop_Normally.xaml", UriKind.Relative);
                    SelectorClose();
                    break;
                // Gradient sets no color and opens no sub page; it pushes mode 3 and the on state
                // through the Cur* setters directly, without updateBinding, so the button stays
                // unbound. For an indicator it only closes the selector.
                case MixTopPageCmd.GRADIENT:
                    if (IsIndicator == false)
                    {
                        curLed.Mode = 3;
                        curLed.IsActived = true;
                        CurLedMode = curLed.Mode;
                        CurLedActiced = curLed.IsActived;
                    }
                    SelectorClose();
                    break;
                // The setter turns off the region's keys and bumps newTaskID; SELECTOR_RETURN then
                // drops curLed, while ColNum, RowNum and IndicatorIndex remain so PageThread_Proc
                // still knows which key or indicator to reset.
                case MixTopPageCmd.RESET:
                    CurLedReset = true;
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixTopPageCmd.SELECTOR_RETURN:
                    SelectorClose();
                    // Unchecks and forgets curLed without touching its bindings.
                    if (curLed != null)
                    {
                        curLed.IsChecked = false;
                        curLed = null;
                    }
                    break;
                // SUB_CLOSE is accepted and does nothing; SUB_CLOSE_OVER is the one that clears
                // CurPage.
                case MixTopPageCmd.SUB_CLOSE:   
                    break;
                case MixTopPageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// This helper and SelectorClose set SelectorVisible only on an actual change, so no
        /// needless change notification is raised.
        /// </summary>
        void SelectorOpen()
        {
            if(SelectorVisible!=Visibility.Visible)
                 SelectorVisible = Visibility.Visible;
        }

        void SelectorClose()
        {
            if(SelectorVisible==Visibility.Visible)
                SelectorVisible = Visibility.Hidden;
        }


        /*

         * sendBuf.data[0] <- CMD
         * sendBuf.data[1] <- SUB CMD
         * sendBuf.data[2] <- COL
         * sendBuf.data[3] <- ROW
         * sendBuf.data[4] <- REGION
         * sendBuf.data[5] <- ACT
         * sendBuf.data[6] <- MODE
         * sendBuf.data[7] <- R
         * sendBuf.data[8] <- G
         * sendBuf.data[9] <- B
         */
        public override void PageThread_Proc()
        {
            // When conn_index is -1 nothing is written. Otherwise one report goes into row
            // writeAddr of the connected device's sendBuf and writeAddr advances, wrapping at 512,
            // so the rows form a ring in which row 511 is followed by row 0. Key reports follow
            // the byte layout above; indicator reports use their own positions.
            if (NavigationViewModel.Instance.conn_index!= -1)
            {
                //LED/POINT 
                if (IsIndicator == false)
                {
                    // The store's on flag and mode for the selected key are updated before the
                    // reset check, which overwrites both when a reset is pending.
                    NavigationViewModel.Instance.mixTop.led[ColNum, RowNum].actived = Convert.ToByte(CurLedActiced);
                    NavigationViewModel.Instance.mixTop.led[ColNum, RowNum].mode = CurLedMode;
                    // Bytes 0 and 1 are both 8 for a key report; column, row and region follow in
                    // bytes 2 to 4.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 8;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = ColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = RowNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = MixTopRegion;
                    // Reading CurLedReset clears it, so this branch runs once per RESET. It
                    // restores fixed defaults for the selected key only: off, mode 1, and the same
                    // color in both the normally and breath slots, then marks byte 5 with 0xFF;
                    // bytes 6 to 9 of the row are not written.
                    if (CurLedReset)
                    {
                        NavigationViewModel.Instance.mixTop.led[ColNum, RowNum].actived = 0x00;
                        NavigationViewModel.Instance.mixTop.led[ColNum, RowNum].mode = 0x01;
                        NavigationViewModel.Instance.mixTop.led[ColNum, RowNum].normally.r = 0xFF;
                        NavigationViewModel.Instance.mixTop.led[ColNum, RowNum].normally.g = 0x00;
                        NavigationViewModel.Instance.mixTop.led[ColNum, RowNum].normally.b = 0xFF;
                        NavigationViewModel.Instance.mixTop.led[ColNum, RowNum].breath.r = 0xFF;
                        NavigationViewModel.Instance.mixTop.led[ColNum, RowNum].breath.g = 0x00;
                        NavigationViewModel.Instance.mixTop.led[ColNum, RowNum].breath.b = 0xFF;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0xFF;
                    }
                    else
                    {
                        // Byte 5 carries 1 or 0 for the on state, and byte 6 the mode.
                        if (CurLedActiced == true)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0x01;
                        }
                        else
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0x00;
                        }
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = CurLedMode;
                        // SolidColorBrush is a WPF DispatcherObject, so its color is read on the
                        // UI thread through Dispatcher.Invoke, which waits for the lambda to
                        // finish. The color goes into the store slot for the mode just written and
                        // into bytes 7 to 9; with no brush set, neither the store nor those bytes
                        // change.
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            if (CurLedColor != null)
                            {
                                switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[ColNum, RowNum].mode)
                                {
                                    case MT_MODE_CMD.NORMALLY:
                                        NavigationViewModel.Instance.mixTop.led[ColNum, RowNum].normally.r = CurLedColor.Color.R;
                                        NavigationViewModel.Instance.mixTop.led[ColNum, RowNum].normally.g = CurLedColor.Color.G;
                                        NavigationViewModel.Instance.mixTop.led[ColNum, RowNum].normally.b = CurLedColor.Color.B;
                                        break;
                                    case MT_MODE_CMD.BREATH:
                                        NavigationViewModel.Instance.mixTop.led[ColNum, RowNum].breath.r = CurLedColor.Color.R;
                                        NavigationViewModel.Instance.mixTop.led[ColNum, RowNum].breath.g = CurLedColor.Color.G;
                                        NavigationViewModel.Instance.mixTop.led[ColNum, RowNum].breath.b = CurLedColor.Color.B;
                                        break;
                                    case MT_MODE_CMD.GRADIENT:
                                    default:
                                        break;
                                }
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = CurLedColor.Color.R;
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = CurLedColor.Color.G;
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = CurLedColor.Color.B;
                            }
                        }));
                    }
                    // Advances only after the row is complete; the modulo keeps the index inside
                    // the ring, e.g. writeAddr 511 becomes 512 and then 0.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                }
                //INDICATOR
                else
                {
                    // Indicator reports put 8 and 13 in bytes 0 and 1 and the slot in byte 2; the
                    // key layout above does not apply to them.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = IndicatorIndex;
                    // Runs on the UI thread because it reads CurLedColor and, on reset, assigns a
                    // new brush, which the setter writes to indicator[IndicatorIndex] while
                    // bumping newTaskID again.
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        // A reset stores the fixed default color and marks byte 3 with 0xFF;
                        // otherwise the current color goes into the store and into bytes 5 to 7.
                        if (CurLedReset)
                        {
                            NavigationViewModel.Instance.indicator.led[IndicatorIndex].r = 0xFF;
                            NavigationViewModel.Instance.indicator.led[IndicatorIndex].g = 0x00;
                            NavigationViewModel.Instance.indicator.led[IndicatorIndex].b = 0xFF;
                            CurLedColor = new SolidColorBrush(
                                          Color.FromRgb(
                                              0xFF,
                                              0x00,
                                              0xFF));
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0xFF;
                        }
                        else
                        {
                            NavigationViewModel.Instance.indicator.led[IndicatorIndex].r = CurLedColor.Color.R;
                            NavigationViewModel.Instance.indicator.led[IndicatorIndex].g = CurLedColor.Color.G;
                            NavigationViewModel.Instance.indicator.led[IndicatorIndex].b = CurLedColor.Color.B;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = CurLedColor.Color.R;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = CurLedColor.Color.G;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = CurLedColor.Color.B;
                        }
                    }));
                    // Same ring advance as the key path.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                }

            }           
        }
    }
}
