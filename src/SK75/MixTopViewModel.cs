/*
 * Backs the SK75 per-key lighting page. It files the page's keyboard buttons into a 6-row by
 * 15-column grid plus two indicator slots, copies stored LED settings from
 * NavigationViewModel.Instance.mixTop and .indicator onto those buttons, and writes edits back.
 * Choosing a key through KeyCmd records its coordinates and shows the selector; a selector choice
 * in PageCmd_Execute sets the key's mode, binds the key to the Cur* properties through SetCurLed
 * and opens a sub page. The Cur* setters apply each edit to one key, its row or every key,
 * according to MT_SingleState, and bump newTaskID. PageThread_Proc turns the current selection
 * into one record in the connection's 512-slot send ring, and UnloadedCmd_Execute clears the
 * bindings and copies button state back into the stored data. Button arrays are indexed [row,
 * col], while the stored LED array is indexed [col, row].
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls;
using System.IO;

using RenraDex.Helpers;
using RenraDex.UserControl;

using Microsoft.Win32;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// View model for the lighting page. The Cur* properties act on the key whose row, column and
    /// indicator index KeyCmd_Execute last stored in the private fields below.
    /// </summary>
    public class MixTopViewModel : ViewModelBase
    {
        /// <summary>
        /// Public wrapper over OnPropertyChanged. FnText and CtrlText raise no notification of
        /// their own, so a refresh for them has to come through a call like this.
        /// </summary>
        public void UpdateProperty(string name) => OnPropertyChanged(name);
        #region 属性字段
        private static MixTopViewModel instance;
        /// <summary>
        /// Created on first read. The setter can replace it, and the constructor is public, so
        /// instances other than this shared one can exist.
        /// </summary>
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

        //Selector窗口可见性字段
        private Visibility selectorVisible = Visibility.Hidden;

        //当前选择的按键对象
        public MixTopKeyboardButton curLed;

        //当前选择的按键坐标与指示灯序号
        private byte currentLedIndicatorCol;
        /// <summary>
        /// Grid position of the selected key, copied from the button's RowNum and ColNum in
        /// KeyCmd_Execute. The button grid and the stored LED array both use it, but in opposite
        /// order: mtkb[row, col] versus led[col, row].
        /// </summary>
        private byte currentLedIndicatorRow;
        /// <summary>
        /// Index into indicator and NavigationViewModel.Instance.indicator.led for the selected
        /// indicator. It only matters while IsIndicator is true.
        /// </summary>
        private byte currentIndicator;

        /// <summary>
        /// Buttons by [row, col], 6 by 15, filled in LoadedCmd_Execute. Cells with no button stay
        /// null, which is why the Row and ALL loops over mtkb check for null.
        /// </summary>
        public MixTopKeyboardButton[,] mtkb;
        /// <summary>
        /// The two indicator buttons, stored by their IndicatorIndex, so that index must be 0 or 1.
        /// </summary>
        public MixTopKeyboardButton[] indicator;

        public MixTopViewModel()
        {
            // KeyCmd_Execute expects the clicked MixTopKeyboardButton as its command parameter.
            KeyCmd = new RelayCommand(new Action<object>(KeyCmd_Execute));
        }

        //Fn \ Ctrl文本
        public string FnText
        {
            get
            {
                // With Fn and Ctrl swapped, the label for the Fn key reads Ctrl. CtrlText below is
                // the mirror image.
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
        /// Breath speed lives in the shared device configuration. An equal value changes nothing. A
        /// new value bumps NavigationViewModel.Instance.newTaskID, which is the navigation model's
        /// counter, not this view model's own newTaskID.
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
        /// Same pattern as MT_BreathSpeed, applied to the gradient speed.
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
        /// Visibility of the mode selector. It starts Hidden, and SelectorCmd_Execute and
        /// SelectorReturnCmd_Execute switch it between Visible and Hidden.
        /// </summary>
        public Visibility SelectorVisible
        {
            get { return selectorVisible; }
            set 
            { 
                selectorVisible = value; 
                UpdateProperty("SelectorVisible");
            }
        }

        //选择的LED是Indicator
        private bool isIndicator = false;
        /// <summary>
        /// True when the selected button is an indicator. It steers CurLedColor and PageThread_Proc
        /// to indicator[currentIndicator] instead of the key grid, and the active and reset setters
        /// then touch no buttons.
        /// </summary>
        public bool IsIndicator
        {
            get { return isIndicator; }
            set { isIndicator = value; UpdateProperty("IsIndicator"); }
        }

        //按键是否选择
        private bool currentLedActiced = false;
        /// <summary>
        /// Active state for the selection scope. For non-indicators the value goes straight to the
        /// targeted buttons. SINGLE assumes a button exists at the current coordinates. Row walks
        /// the 15 columns of the current row. ALL walks all 90 cells. Both Row and ALL skip empty
        /// cells. Every write notifies and bumps newTaskID, even when the value is unchanged.
        /// </summary>
        public bool CurLedActiced
        {
            get { return currentLedActiced; }
            set 
            { 
                currentLedActiced = value;
                if (IsIndicator == false)
                {
                    switch (MT_SingleState)
                    {
                        case (byte)MT_CMD.SINGLE:
                            mtkb[currentLedIndicatorRow, currentLedIndicatorCol].IsActived = value;
                            break;
                        case (byte)MT_CMD.Row:
                            for (uint i = 0; i < 15; i++)
                            {
                                if (mtkb[currentLedIndicatorRow, i] != null)
                                    mtkb[currentLedIndicatorRow, i].IsActived = value;
                            }
                            break;
                        case (byte)MT_CMD.ALL:
                            for (uint i = 0; i < 15; i++)
                                for (uint j = 0; j < 6; j++)
                                    if (mtkb[j, i] != null)
                                        mtkb[j, i].IsActived = value;
                            break;
                    }
                }
                UpdateProperty("CurLedActiced");
                newTaskID++;
            }
        }

        //LED模式
        private byte currentLedMode;
        /// <summary>
        /// Mode for the selection scope, written into the buttons with the same SINGLE, Row and ALL
        /// fan-out as CurLedActiced. Within this class it is set only when IsIndicator is false. It
        /// has no equality check and does not call UpdateProperty, and each write bumps newTaskID.
        /// </summary>
        public byte CurLedMode
        {
            get { return currentLedMode; }
            set
            {
                currentLedMode = value;
                switch (MT_SingleState)
                {
                    case (byte)MT_CMD.SINGLE:
                        mtkb[currentLedIndicatorRow, currentLedIndicatorCol].Mode = value;
                        break;
                    case (byte)MT_CMD.Row:
                        for (uint i = 0; i < 15; i++)
                        {
                            if (mtkb[currentLedIndicatorRow, i] != null)
                                mtkb[currentLedIndicatorRow, i].Mode = value;
                        }
                        break;
                    case (byte)MT_CMD.ALL:
                        for (uint i = 0; i < 15; i++)
                            for (uint j = 0; j < 6; j++)
                                if (mtkb[j, i] != null)
                                    mtkb[j, i].Mode = value;
                        break;
                }
                newTaskID++;
            }
        }

        //LED颜色
        private SolidColorBrush currentLedColor;
        /// <summary>
        /// Colour for the selection. The inequality test compares brush references, so a new brush
        /// of the same colour still goes through. An indicator takes the brush directly. Keys get
        /// it per MT_SingleState scope, and that single brush instance is then shared by every
        /// targeted button.
        /// </summary>
        public SolidColorBrush CurLedColor
        {
            get { return currentLedColor; }
            set 
            {
                if (currentLedColor != value)
                {
                    currentLedColor = value;
                    if (IsIndicator)
                    {
                        indicator[currentIndicator].LedColor = value;
                    }
                    else
                    {
                        switch (MT_SingleState)
                        {
                            case (byte)MT_CMD.SINGLE:
                                mtkb[currentLedIndicatorRow, currentLedIndicatorCol].LedColor = value;
                                break;
                            case (byte)MT_CMD.Row:
                                for (uint i = 0; i < 15; i++)
                                {
                                    if (mtkb[currentLedIndicatorRow, i] != null)
                                        mtkb[currentLedIndicatorRow, i].LedColor = value;
                                }
                                break;
                            case (byte)MT_CMD.ALL:
                                for (uint i = 0; i < 15; i++)
                                    for (uint j = 0; j < 6; j++)
                                        if (mtkb[j, i] != null)
                                            mtkb[j, i].LedColor = value;
                                break;
                        }
                    }
                    UpdateProperty("CurLedColor");
                    newTaskID++;
                }
            }
        }

        //LED亮度
        public byte CurLedA
        {
            // Brightness is read from and written to the stored normally.a in mixTop.led, in [col,
            // row] order, not to any button.
            get
            {
                return NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].normally.a;
            }
            set
            {
                // Only the selected key's stored alpha is compared. In Row or ALL scope other
                // entries may already differ, yet an equal value at the selected key skips the
                // whole write.
                if (NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].normally.a != value)
                {
                    switch (MT_SingleState)
                    {
                        case (byte)MT_CMD.SINGLE:
                            NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].normally.a = value;
                            break;
                        // Row scope sets alpha on all 15 column entries of the current row,
                        // whether or not a button sits there. When the row is 0 it also sets
                        // led[12, 3].
                        case (byte)MT_CMD.Row:
                            for (uint i = 0; i < 15; i++)
                            {
                                NavigationViewModel.Instance.mixTop.led[i, currentLedIndicatorRow].normally.a = value;
                            }
                            for (uint i = 0; i < 15; i++)
                            {
                                NavigationViewModel.Instance.mixTop.led[i, currentLedIndicatorRow].normally.a = value;
                            }
                            if (currentLedIndicatorRow == 0)
                                NavigationViewModel.Instance.mixTop.led[12, 3].normally.a = value;
                            break;
                        // ALL scope sets every one of the 15 by 6 stored entries.
                        case (byte)MT_CMD.ALL:
                            for (uint i = 0; i < 15; i++)
                                for (uint j = 0; j < 6; j++)
                                    NavigationViewModel.Instance.mixTop.led[i, j].normally.a = value;
                            break;
                    }
                    UpdateProperty("CurLedA");
                    newTaskID++;
                }
            }
        }

        //MixTop设置类型
        private byte mt_SingleState = (byte)MT_CMD.SINGLE;
        /// <summary>
        /// Selection scope used by the Cur* setters. Repeating the current value neither stores nor
        /// notifies. InitData puts it back to SINGLE on each load and import.
        /// </summary>
        public byte MT_SingleState
        {
            get { return mt_SingleState; }
            set
            {
                //值0为重置的cmd，不会用于设置键位
                if (value != (byte)MT_CMD.CLEAR && mt_SingleState != value)
                {
                    mt_SingleState = value; 
                    UpdateProperty("MT_SingleState");
                }
            }
        }

        //LED复位
        private bool currentLedReset = false;
        /// <summary>
        /// One-shot flag. Reading it returns the stored value and clears it, so the first read
        /// after a true write sees true and later reads see false until it is set again.
        /// PageThread_Proc relies on this to act once per reset request, so any other read also
        /// consumes the request.
        /// </summary>
        public bool CurLedReset
        {
            get 
            { 
                if (currentLedReset)
                {
                    currentLedReset = false;
                    return true;
                }
                else
                    return false;
            }
            // Whatever value is written, the setter deactivates the targeted buttons for the scope
            // and bumps newTaskID. It raises no notification.
            set 
            { 
                currentLedReset = value;
                if (IsIndicator == false)
                {
                    switch (MT_SingleState)
                    {
                        case (byte)MT_CMD.SINGLE:
                            mtkb[currentLedIndicatorRow, currentLedIndicatorCol].IsActived = false;
                            break;
                        case (byte)MT_CMD.Row:
                            for (uint i = 0; i < 15; i++)
                            {
                                if (mtkb[currentLedIndicatorRow, i] != null)
                                    mtkb[currentLedIndicatorRow, i].IsActived = false;
                            }
                            break;
                        case (byte)MT_CMD.ALL:
                            for (uint i = 0; i < 15; i++)
                                for (uint j = 0; j < 6; j++)
                                    if (mtkb[j, i] != null)
                                        mtkb[j, i].IsActived = false;
                            break;
                    }
                }
                newTaskID++;
            }
        }

        #endregion

        #region 附加方法
        /// <summary>
        /// Hooks the newly selected button to the Cur* properties. Each property is first loaded
        /// from the button, so the one-way binding starts from the button's own value rather than
        /// the previous selection's. Those loads run through the fan-out setters, so selecting a
        /// key in Row or ALL scope also pushes its colour, its active state and, for keys, its mode
        /// onto the rest of the row or grid.
        /// </summary>
        private void SetCurLed()
        {
            CurLedColor = curLed.LedColor;
            curLed.SetBinding(MixTopKeyboardButton.LedColorProperty,
                                    new System.Windows.Data.Binding()
                                    {
                                        Source = this,
                                        Path = new PropertyPath("CurLedColor"),
                                        Mode = BindingMode.OneWay,
                                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                    });
            // Indicators have no mode, so only colour and active state are bound for them.
            if (IsIndicator == false)
            {
    
                CurLedMode = curLed.Mode;
                curLed.SetBinding(MixTopKeyboardButton.ModeProperty,
                                        new System.Windows.Data.Binding()
                                        {
                                            Source = this,
                                            Path = new PropertyPath("CurLedMode"),
                                            Mode = BindingMode.OneWay,
                                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                        });
            }
            
            CurLedActiced = curLed.IsActived;
            curLed.SetBinding(MixTopKeyboardButton.IsActivedProperty,
                                   new System.Windows.Data.Binding()
                                   {
                                       Source = this,
                                       Path = new PropertyPath("CurLedActiced"),
                                       Mode = BindingMode.OneWay,
                                       UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                   });
        }

        /// <summary>
        /// Detaches the selected button from the Cur* properties. ClearBinding drops a property
        /// back to its non-bound value, so each removal is followed by writing the last value back
        /// as a local value, which keeps what the user set. The button is then unchecked and curLed
        /// cleared. With no selection this does nothing.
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
        #endregion

        #region 命令绑定

        #region 键位绑定命令
        public RelayCommand KeyCmd { get; set; }
        /// <summary>
        /// Selects a key. If a sub page is open, the previous key's bindings are cleared and the
        /// page closed first. The parameter must be a MixTopKeyboardButton; anything else leaves
        /// curLed null and the IsIndicator read throws.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage != null)
            {
                CurLed_ClearBinding();
                CurPage = null;
            }
            curLed = parameter as MixTopKeyboardButton;
            if (curLed.IsIndicator == true)
            {
                IsIndicator = true;
            }
            else
            {
                IsIndicator = false;
            }

            // These coordinates are what the Cur* setters and PageThread_Proc use until the next
            // selection. After storing them, the selector is shown.
            currentLedIndicatorCol = curLed.ColNum;
            currentLedIndicatorRow = curLed.RowNum;
            currentIndicator = curLed.IndicatorIndex;
            SelectorCmd_Execute();
            return;
        }
        #endregion

        #region 键盘页面绑定命令
        /// <summary>
        /// Page teardown. It unbinds the selection, hides the selector, closes any sub page, resets
        /// mre and syncs oldTaskID to newTaskID. It then copies each button's active flag, mode and
        /// colour back into mixTop.led. The colour goes into normally or breath according to the
        /// button's mode, and GRADIENT keys keep their stored colours.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // When mixTopView close，clear data binding.
            CurLed_ClearBinding();

            // Close the selectorView

            SelectorReturnCmd_Execute();
            CurPage = null;
            if (tPage != null)
            {
                // Paired with mre.Set() in the OPEN command, which runs again on the next load.
                mre.Reset();
                oldTaskID = newTaskID;
            }

            for (uint i = 0; i < 15; i++)
            {
                for (uint j = 0; j < 6; j++)
                {
                    if (mtkb[j, i] != null)
                    {
                        // Here i is the column and j the row, so mtkb[j, i] and led[i, j] name the
                        // same key. For example, the button at row 2, column 5 is mtkb[2, 5] and
                        // led[5, 2]. The active flag is stored as 1 or 0.
                        NavigationViewModel.Instance.mixTop.led[i, j].actived = Convert.ToByte(mtkb[j, i].IsActived);
                        NavigationViewModel.Instance.mixTop.led[i, j].mode = mtkb[j, i].Mode;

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
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Page load. The parameter must be the Grid holding the buttons, and every child must be a
        /// MixTopKeyboardButton or the foreach cast throws. Keys are filed by row and column, with
        /// the first button winning when two share a cell, and indicators by IndicatorIndex. Stored
        /// data is then copied onto them, and OPEN sets up or resumes the page thread.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            // 初始化数据，将对象和坐标进行关联
            mtkb = new MixTopKeyboardButton[6, 15];
            indicator = new MixTopKeyboardButton[2];
            foreach (MixTopKeyboardButton b in (parameter as Grid).Children)
            {
                if (b.IsIndicator)
                {
                    indicator[b.IndicatorIndex] = b;
                }
                else
                {
                    if (mtkb[b.RowNum, b.ColNum] == null)
                    {
                        mtkb[b.RowNum, b.ColNum] = b;
                    }
                }
            }

            InitData();

            // 执行的page页面加载命令
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Copies stored LED data onto the buttons: the active flag, the mode and, for NORMALLY or
        /// BREATH, that mode's colour. GRADIENT buttons keep whatever brush they had. Both
        /// indicator slots must be filled, because each one is dereferenced. The method ends by
        /// resetting the scope to SINGLE, and it is also rerun after a successful import.
        /// </summary>
        void InitData()
        {
            for (uint i = 0; i < 15; i++)
            {
                for (uint j = 0; j < 6; j++)
                {
                    if (mtkb[j, i] != null)
                    {
                        // Any nonzero stored byte counts as active: 1 or 0x80 both give true, and
                        // only 0 gives false.
                        mtkb[j, i].IsActived = Convert.ToBoolean(
                            NavigationViewModel.Instance.mixTop.led[i, j].actived);
                        mtkb[j, i].Mode = NavigationViewModel.Instance.mixTop.led[i, j].mode;
                        switch ((MT_MODE_CMD)mtkb[j, i].Mode)
                        {
                            case MT_MODE_CMD.NORMALLY:
                                mtkb[j, i].LedColor = new SolidColorBrush(
                                    Color.FromRgb(
                                    NavigationViewModel.Instance.mixTop.led[i, j].normally.r,
                                    NavigationViewModel.Instance.mixTop.led[i, j].normally.g,
                                    NavigationViewModel.Instance.mixTop.led[i, j].normally.b));
                                break;
                            case MT_MODE_CMD.BREATH:
                                mtkb[j, i].LedColor = new SolidColorBrush(
                                    Color.FromRgb(
                                    NavigationViewModel.Instance.mixTop.led[i, j].breath.r,
                                    NavigationViewModel.Instance.mixTop.led[i, j].breath.g,
                                    NavigationViewModel.Instance.mixTop.led[i, j].breath.b));
                                break;
                        }
                    }
                }
            }
            foreach(var indi in indicator)
            {
                indi.LedColor = new SolidColorBrush(
                                    Color.FromRgb(
                                    NavigationViewModel.Instance.indicator.led[indi.IndicatorIndex].r,
                                    NavigationViewModel.Instance.indicator.led[indi.IndicatorIndex].g,
                                    NavigationViewModel.Instance.indicator.led[indi.IndicatorIndex].b));
            }
            MT_SingleState = (byte)MT_CMD.SINGLE;
        }
        #endregion

        /// <summary>
        /// Page commands are never disabled.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The command name is parsed case-insensitively, so "open" and "OPEN" both map to
            // OPEN. A name outside MixTopPageCmd makes Enum.Parse throw.
            switch ((MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), parameter as string, true))
            {
                #region 窗口打开命令
                // PageThreadInit(30) runs only once, while tPage is still null. Every open then
                // sets mre, undoing the Reset done on unload, and enables the page.
                case MixTopPageCmd.OPEN:
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    IsEnabled = true;
                    break;
                #endregion


                #region 按键设置命令

                #region LED - Normally
                // Switches the selected key to steady light. A key gets NORMALLY and its stored
                // normally colour; an indicator gets its stored indicator colour. The LED is then
                // activated and bound through SetCurLed, the sub page opens and the selector
                // closes. The non-null CurPage is what makes the next KeyCmd_Execute clear these
                // bindings.
                case MixTopPageCmd.NORMALLY:
                    //初始化Normally LED
                    if (IsIndicator == false)
                    {
                        curLed.Mode = (byte)MT_MODE_CMD.NORMALLY;
                        curLed.LedColor = new SolidColorBrush(
                            Color.FromRgb(
                            NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].normally.r,
                            NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].normally.g,
                            NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].normally.b));
                    }
                    else
                    {
                        curLed.LedColor = new SolidColorBrush(
                            Color.FromRgb(
                            NavigationViewModel.Instance.indicator.led[currentIndicator].r,
                            NavigationViewModel.Instance.indicator.led[currentIndicator].g,
                            NavigationViewModel.Instance.indicator.led[currentIndicator].b));
                    }
                    // Set before SetCurLed, so that CurLedActiced is loaded as true and fanned out
                    // across the scope.
                    curLed.IsActived = true;

                    // 绑定当前按键与属性
                    SetCurLed();
                    CurPage = new Uri("/Keyboard/SK75/MT_Page/SK75_MT_Normal.xaml", UriKind.Relative);
                    SelectorReturnCmd_Execute();
                    break;
                #endregion
                #region LED - Breath
                // Same flow as NORMALLY, using the stored breath colour and the same sub page. For
                // an indicator, only activation and binding happen, and its brush is left as it
                // was.
                case MixTopPageCmd.BREATH:
                    //初始化Breath LED
                    if (IsIndicator == false)
                    {
                        curLed.Mode = (byte)MT_MODE_CMD.BREATH;
                        curLed.LedColor = new SolidColorBrush(
                            Color.FromRgb(
                            NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].breath.r,
                            NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].breath.g,
                            NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].breath.b));
                    }
                    curLed.IsActived = true;
                    // 绑定当前按键与属性
                    SetCurLed();
                    CurPage = new Uri("/Keyboard/SK75/MT_Page/SK75_MT_Normal.xaml", UriKind.Relative);
                    SelectorReturnCmd_Execute();
                    break;
                #endregion
                #region LED - Gradient
                // Gradient has no colour page. Mode and active state are set on the button and
                // pushed through CurLedMode and CurLedActiced, so the scope fan-out and the
                // newTaskID bump still happen without SetCurLed. The selection is then dropped
                // through SELECTOR_RETURN, called directly rather than through PageCmd.
                case MixTopPageCmd.GRADIENT:
                    //初始化gradient LED
                    if (IsIndicator == false)
                    {
                        curLed.Mode = (byte)MT_MODE_CMD.GRADIENT;
                        curLed.IsActived = true;
                        CurLedMode = curLed.Mode;
                        CurLedActiced = curLed.IsActived;
                    }

                    //没有其他页面需设置
                    PageCmd_Execute(nameof(MixTopPageCmd.SELECTOR_RETURN));
                    break;
                #endregion
                #region LED - Reset
                // Setting CurLedReset deactivates the targeted buttons and leaves the one-shot
                // flag for PageThread_Proc, which resets the selected LED's stored data. The
                // selector then closes and the selection is dropped.
                case MixTopPageCmd.RESET:
                    CurLedReset = true;
                    //窗口化按钮返回
                    PageCmd.Execute(nameof(MixTopPageCmd.SELECTOR_RETURN));
                    break;
                #endregion

                #region 按键选择返回命令
                // Hides the selector and unchecks the selection without clearing bindings. In the
                // GRADIENT and RESET paths that lead here, SetCurLed was never called, so no
                // bindings are left behind.
                case MixTopPageCmd.SELECTOR_RETURN:
                    SelectorReturnCmd_Execute();
                    //取消选择
                    if (curLed != null)
                    {
                        curLed.IsChecked = false;
                        curLed = null;
                    }
                    break;
                #endregion

                #region 子页面关闭命令
                // SUB_CLOSE_OVER closes the sub page by clearing CurPage. SUB_CLOSE does nothing
                // here.
                case MixTopPageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    break;
                case MixTopPageCmd.SUB_CLOSE:
                    break;
                #endregion
                #endregion

                #region Import和Export命令
                
                #region Export命令
                // Writes the MT_M1 memory block to the chosen .bin file through MemToBinFile.
                // Cancelling the dialog does nothing.
                case MixTopPageCmd.EXPORT:
                
                    SaveFileDialog outputDialog = new SaveFileDialog();
                    outputDialog.Filter = "(UCS_Profile Files(*.bin;)|*.bin";
                    if (outputDialog.ShowDialog() == true)
                    {
                        // 生成bin
                        NavigationViewModel.Instance.MemToBinFile(
                            NavigationViewModel.MEM_NUM.MT_M1, true, outputDialog.FileName);
                    }
                

                break;
                #endregion
                
                #region import命令
                // Import lowers EnabledLevel for its duration. If BinFileToMem succeeds, the
                // buttons are refreshed from the new data and a whole-layer record is queued;
                // SendAllMTDataToDev raises the level again only when there is no connection. If
                // the load fails or the dialog is cancelled, the level is raised back, but only
                // while it is below zero.
                case MixTopPageCmd.IMPORT:

                    MainWindowViewModel.Instance.EnabledLevel--;

                    OpenFileDialog openDialog = new OpenFileDialog();
                    openDialog.Filter = "(UCS_Profile Files(*.bin;)|*.bin";
                    if (openDialog.ShowDialog() == true)
                    {
                        if (NavigationViewModel.Instance.BinFileToMem(
                            NavigationViewModel.MEM_NUM.MT_M1, openDialog.FileName))
                        {
                            // 更新数据为当前Profile
                            InitData();

                            // 发送数据到设备
                            SendAllMTDataToDev();
                            break;
                        }
                        else
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                MainWindowViewModel.Instance.EnabledLevel++;
                            break;
                        }
                    }
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        MainWindowViewModel.Instance.EnabledLevel++;
                    break;
                #endregion
                #endregion

            }
        }

        #region 按键选择窗口可见性逻辑
        /// <summary>
        /// Shows the selector only if it is not already visible, so no redundant change
        /// notification is raised.
        /// </summary>
        private void SelectorCmd_Execute()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        /// <summary>
        /// Hides the selector only if it is visible, so repeated returns raise no extra
        /// notifications.
        /// </summary>
        private void SelectorReturnCmd_Execute()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }
        #endregion

        #region USB数据发送
        /// <summary>
        /// Fills the slot at writeAddr in the current connection's send ring with one lighting
        /// record, then advances writeAddr. Byte layout: 0 head, 1 MASTER_CMD.MT, 2 scope command,
        /// 3 column, 4 row, 5 active flag or 0xFF for reset, 6 mode, 7 alpha, 8 to 10 RGB. Column
        /// comes before row in the record, although the parameters are row then col. conn_index is
        /// used directly as an index, so callers check it first.
        /// </summary>
        public void SendMTData(MT_Led led, byte row, byte col, bool is_reset, MT_CMD cmd)
        {
            // 方向data填充
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                0] = (byte)HEAD_CMD.MASTER_PROC;
            // cmd命令填充
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                1] = (byte)MASTER_CMD.MT;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                2] = (byte)cmd;
            // 当前指示灯的位置
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                3] = col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                4] = row;

            // A reset record carries only 0xFF at byte 5. Bytes 6 to 10 are left untouched.
            if (is_reset == true)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                    hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    5] = 0xFF;
            }
            else
            {
                // led选择状态
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                    hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    5] = led.actived;
                // mode命令
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                    hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    6] = led.mode;

                // RGB + B数据（如果是BREATH的话，当前灯亮度为255，无法更改）
                switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].mode)
                {
                    // The colour branch follows the mode stored at the current selection in
                    // mixTop.led, not led.mode. Every call in this class passes that same entry,
                    // so the two agree. NORMALLY sends alpha plus RGB, BREATH sends RGB and leaves
                    // byte 7 untouched, and GRADIENT sends neither.
                    case MT_MODE_CMD.NORMALLY:
                        // normally模式数据
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            7] = led.normally.a;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            8] = led.normally.r;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            9] = led.normally.g;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            10] = led.normally.b;
                        break;
                    case MT_MODE_CMD.BREATH:
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            8] = led.breath.r;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            9] = led.breath.g;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            10] = led.breath.b;
                        break;
                    case MT_MODE_CMD.GRADIENT:
                        break;
                }
            }
                
            // The ring holds 512 records. After writing slot 511, writeAddr becomes 512 and the
            // modulo wraps it to 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Queues a single record with command byte 7 and no coordinates or colour data. With no
        /// connection (conn_index -1) it writes nothing and only raises a negative EnabledLevel by
        /// one, the same restore the import path performs on failure.
        /// </summary>
        private void SendAllMTDataToDev()
        {
            if (NavigationViewModel.Instance.conn_index == -1)
            {
                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    MainWindowViewModel.Instance.EnabledLevel++;
                return;
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                0] = (byte)HEAD_CMD.MASTER_PROC;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                1] = (byte)MASTER_CMD.MT;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                2] = 7;//cmd

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        #endregion

        #endregion

        #region 任务部分

        #region 任务处理

        /// <summary>
        /// Builds one outgoing record from the current selection; with no connection it does
        /// nothing. Only the selected key's stored entry is updated here, even in Row or ALL scope,
        /// and the scope reaches the device as the command byte.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                if (IsIndicator == false)
                {
                    // 复位数据
                    if (CurLedReset)
                    {
                        // Reading CurLedReset above consumed the request. The key goes back to
                        // inactive NORMALLY at alpha 0xFF, both normally and breath colours take
                        // the same default (0xFF, 0x00, 0xFF), and a reset record is sent.
                        NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].actived = 0x00;
                        NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].mode = (byte)MT_MODE_CMD.NORMALLY;
                        NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].normally.a = 0xFF;
                        NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].normally.r = 0xFF;
                        NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].normally.g = 0x00;
                        NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].normally.b = 0xFF;
                        NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].breath.r = 0xFF;
                        NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].breath.g = 0x00;
                        NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].breath.b = 0xFF;

                        SendMTData(NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow], currentLedIndicatorRow, currentLedIndicatorCol, true, (MT_CMD)MT_SingleState);
                        return;
                    }
                    // 正常数据
                    else
                    {
                        // The active flag and mode come from the Cur* properties rather than the
                        // button, so they reflect the latest fan-out writes.
                        NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].actived = Convert.ToByte(CurLedActiced);
                        NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].mode = CurLedMode;
                        // WPF brushes that are not frozen can only be used on the thread that
                        // created them, so the colour is read on the UI thread through
                        // Dispatcher.Invoke. A null CurLedColor, as before any colour is chosen,
                        // leaves the stored colour unchanged.
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (CurLedColor != null)
                            {
                                switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].mode)
                                {
                                    case MT_MODE_CMD.NORMALLY:
                                        NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].normally.r = CurLedColor.Color.R;
                                        NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].normally.g = CurLedColor.Color.G;
                                        NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].normally.b = CurLedColor.Color.B;
                                        break;
                                    case MT_MODE_CMD.BREATH:
                                        NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].breath.r = CurLedColor.Color.R;
                                        NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].breath.g = CurLedColor.Color.G;
                                        NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow].breath.b = CurLedColor.Color.B;
                                        break;
                                    case MT_MODE_CMD.GRADIENT:
                                        break;
                                }
                            }
                        });
                        SendMTData(NavigationViewModel.Instance.mixTop.led[currentLedIndicatorCol, currentLedIndicatorRow], currentLedIndicatorRow, currentLedIndicatorCol, false, (MT_CMD)MT_SingleState);
                        return;
                    }
                }
                else
                {
                    // CMD命令填充
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        0] = (byte)HEAD_CMD.MASTER_PROC;
                    // Indicator records use 17 in byte 1 instead of MASTER_CMD.MT, and carry the
                    // indicator index in byte 2. Each call in this branch writes and advances one
                    // slot.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        1] = 17;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        2] = currentIndicator;

                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        // On reset, the stored indicator colour and CurLedColor return to the
                        // default (0xFF, 0x00, 0xFF). That assignment also repaints
                        // indicator[currentIndicator] and bumps newTaskID, and byte 3 is set to
                        // 0xFF. Otherwise the current colour is stored and sent in bytes 5 to 7.
                        if (CurLedReset)
                        {
                            NavigationViewModel.Instance.indicator.led[currentIndicator].r = 0xff;
                            NavigationViewModel.Instance.indicator.led[currentIndicator].g = 0x00;
                            NavigationViewModel.Instance.indicator.led[currentIndicator].b = 0xFF;
                            CurLedColor = new SolidColorBrush(Color.FromRgb(0xFF, 0x00, 0xFF));

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                                3] = 0xFF;
                        }
                        else
                        {
                            NavigationViewModel.Instance.indicator.led[currentIndicator].r = CurLedColor.Color.R;
                            NavigationViewModel.Instance.indicator.led[currentIndicator].g = CurLedColor.Color.G;
                            NavigationViewModel.Instance.indicator.led[currentIndicator].b = CurLedColor.Color.B;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                                5] = CurLedColor.Color.R;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                                6] = CurLedColor.Color.G;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                                7] = CurLedColor.Color.B;
                        }
                    });
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                }
            }
        }
        #endregion

        #endregion

    }
}
