/*
 * Edits the LED grid of the keyboard's top marquee and streams the selected LED's state to the
 * connected device. LoadedCmd_Execute gathers the grid's buttons into the 5 by 15 array mtkb and
 * paints them from NavigationViewModel.Instance.mixTop.led. KeyCmd_Execute selects a button and
 * shows the selector, and PageCmd_Execute applies a mode and binds the button to CurLedColor,
 * CurLedMode and CurLedActiced, whose setters spread each value over the chosen region.
 * PageThread_Proc, whose thread the OPEN command creates, writes one row of the HID send buffer
 * per pass, and UnloadedCmd_Execute copies every button back into mixTop.led. mtkb is indexed
 * [row, column] while mixTop.led is indexed [column, row].
 */
using RenraDex.Helpers;
using RenraDex.Keyboard;
using RenraDex.Keyboard.IFDNL68;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace RenraDex.Keyboard.IFDNL68
{
    public class MixTopViewModel : ViewModelBase
    {
        #region 对象 

        /// <summary>
        /// Created lazily by the Instance getter on first read. The setter can replace it, and the
        /// public constructor can still make other instances that Instance never returns.
        /// </summary>
        private static MixTopViewModel _instance;

        public static MixTopViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MixTopViewModel();
                }
                return _instance;
            }
            set { _instance = value; }
        }

        /// <summary>
        /// The button currently being edited, or null when none is selected. Binding_CurLed binds
        /// it to this object, and CurLed_ClearBinding or the SELECTOR_RETURN command lets it go.
        /// </summary>
        public RenraDex.UserControl.MixTopKeyboardButton curLed;       // 当前LED对象(矩阵坐标)
        /// <summary>
        /// colNum and rowNum are copied from the button in KeyCmd_Execute and are not cleared with
        /// curLed, so PageThread_Proc keeps addressing the last selected LED.
        /// </summary>
        private byte colNum;                                     // 当前LED对象(矩阵坐标)
        private byte rowNum;                                     // 当前LED对象(矩阵坐标)
        private bool curLedActived;                             // 当前LED对象 -> 是否激活
        private byte curLedMode;                                // 当前LED对象 -> 模式
        private SolidColorBrush curLedColor;                    // 当前LED对象 -> 颜色
        /// <summary>
        /// Starts at 1 and is set to SINGLE on every load. MixTopRegion keeps it from ever becoming
        /// None.
        /// </summary>
        private byte region = 1;                                // 灯效应用范围
        /// <summary>
        /// One-shot flag whose getter clears it; see CurLedReset.
        /// </summary>
        private bool curLedReset;

        /// <summary>
        /// Holds 5 rows by 15 columns of buttons, with null in every cell that no grid child
        /// occupies, which is why the region loops test for null.
        /// </summary>
        public RenraDex.UserControl.MixTopKeyboardButton[,] mtkb;       // 顶部跑马灯矩阵

        private Thickness _fnMargin = new Thickness(481, 182, 0, 0);
        public Thickness FnMargin
        {
            get
            {
                // The end of RomVer is compared with "AA", the text
                // BitConverter.ToString gives for byte 0xAA; on a match the Fn and Alt margins
                // keep their own values, otherwise they swap places.
                if (NavigationViewModel.Instance.RomVer.EndsWith(BitConverter.ToString(new byte[] { 0xAA }), StringComparison.Ordinal))
                {
                    return _fnMargin;
                }
                else
                {
                    return _altMargin;
                }
            }
        }
        private Thickness _altMargin = new Thickness(528, 182, 0, 0);
        /// <summary>
        /// Mirrors FnMargin, so on a mismatch the two getters swap the Fn and Alt positions
        /// together.
        /// </summary>
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.EndsWith(BitConverter.ToString(new byte[] { 0xAA }), StringComparison.Ordinal))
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
        /// The value lives in devCfg, not in this object. Only a changed value is stored, and it
        /// bumps NavigationViewModel's own newTaskID rather than this view model's. No change
        /// notification is raised.
        /// </summary>
        public byte MT_BreathSpeed
        {
            set
            {
                if (NavigationViewModel.Instance.devCfg.mtBreathSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.mtBreathSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
            get
            {
                return NavigationViewModel.Instance.devCfg.mtBreathSpeed;
            }
        }
        /// <summary>
        /// Works exactly like MT_BreathSpeed, for the gradient speed field of devCfg.
        /// </summary>
        public byte MT_GradientSpeed
        {
            set
            {
                if (NavigationViewModel.Instance.devCfg.mtGradientSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.mtGradientSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
            get
            {
                return NavigationViewModel.Instance.devCfg.mtGradientSpeed;
            }
        }


        #endregion

        #region 属性

        private Visibility _selectorVisible = Visibility.Hidden;
        /// <summary>
        /// The setter raises PropertyChanged even when the value is unchanged, so SelectorPageOpen
        /// and SelectorPageClose check the current value first.
        /// </summary>
        public Visibility SelectorVisible
        {
            get 
            { 
                return _selectorVisible; 
            }
            set 
            {
                _selectorVisible = value;
                OnPropertyChanged("SelectorVisible");
            }
        }


        // 顶部跑马灯 选中小灯对象
        public bool CurLedActiced
        {
            // The value is spread by region. SINGLE writes only mtkb[rowNum, colNum], which must
            // hold a button. TRANSVERSE walks columns 0 to 14 of row rowNum, so rowNum 2 touches
            // mtkb[2,0] to mtkb[2,14]. GLOBAL walks all 75 cells. Every set, even with an
            // unchanged value, raises PropertyChanged and increments newTaskID.
            set
            {
                curLedActived = value;
                switch (MixTopRegion)
                {
                    // 单键
                    case (byte)MT_REGION_CMD.SINGLE:
                        mtkb[rowNum, colNum].IsActived = value;
                        break;
                    // 横
                    case (byte)MT_REGION_CMD.TRANSVERSE:
                        for (int i = 0; i < 15; i++)
                        {
                            if (mtkb[rowNum, i] != null)
                            {
                                mtkb[rowNum, i].IsActived = value;
                            }
                        }
                        break;
                    // 整体
                    case (byte)MT_REGION_CMD.GLOBAL:
                        for (int i = 0; i < 15; i++)
                        {
                            for (int j = 0; j < 5; j++)
                            {
                                if (mtkb[j, i] != null)
                                {
                                    mtkb[j, i].IsActived = value;
                                }
                            }
                        }
                        break;
                }
                OnPropertyChanged("CurLedActiced");
                newTaskID++;
            }
            get
            {
                return curLedActived;
            }
        }
        // 顶部跑马灯 选中小灯对象
        public byte CurLedMode
        {
            // Spreads over the region the same way as CurLedActiced and increments newTaskID. It
            // raises no PropertyChanged.
            set
            {
                curLedMode = value;
                switch (MixTopRegion)
                {
                    // 单键
                    case (byte)MT_REGION_CMD.SINGLE:
                        mtkb[rowNum, colNum].Mode = value;
                        break;
                    // 横
                    case (byte)MT_REGION_CMD.TRANSVERSE:
                        for (int i = 0; i < 15; i++)
                        {
                            if (mtkb[rowNum, i] != null)
                            {
                                mtkb[rowNum, i].Mode = value;
                            }
                        }
                        break;
                    // 整体
                    case (byte)MT_REGION_CMD.GLOBAL:
                        for (int i = 0; i < 15; i++)
                        {
                            for (int j = 0; j < 5; j++)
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
            get
            {
                return curLedMode;
            }
        }
        // 顶部跑马灯 选中小灯对象
        public SolidColorBrush CurLedColor
        {
            set
            {
                // The comparison is by brush reference. Assigning the same brush object does
                // nothing, while a new brush with an equal color still spreads, notifies and
                // increments newTaskID.
                if (curLedColor != value)
                {
                    curLedColor = value;
                    switch (MixTopRegion)
                    {
                        // 单键
                        case (byte)MT_REGION_CMD.SINGLE:
                            mtkb[rowNum, colNum].LedColor = value;
                            break;
                        // 横
                        case (byte)MT_REGION_CMD.TRANSVERSE:
                            for (int i = 0; i < 15; i++)
                            {
                                if (mtkb[rowNum, i] != null)
                                {
                                    mtkb[rowNum, i].LedColor = value;
                                }
                            }
                            break;
                        // 整体
                        case (byte)MT_REGION_CMD.GLOBAL:
                            for (int i = 0; i < 15; i++)
                            {
                                for (int j = 0; j < 5; j++)
                                {
                                    if (mtkb[j, i] != null)
                                    {
                                        mtkb[j, i].LedColor = value;
                                    }
                                }
                            }
                            break;
                    }
                    OnPropertyChanged("CurLedColor");
                    newTaskID++;
                }
            }
            get
            {
                return curLedColor;
            }
        }
        // 顶部跑马灯 灯效应用范围
        public byte MixTopRegion
        {
            set
            {
                // Values equal to None are ignored, as are unchanged ones. Changing the region
                // repaints nothing by itself; it only decides how far the next set of the LED
                // properties reaches.
                if((value != (byte)MT_REGION_CMD.None) && (region != value))
                {
                    region = value;
                    OnPropertyChanged("MixTopRegion");
                }
            }
            get
            {
                return region;
            }
        }
        // 顶部跑马灯 复位 中间标志
        public bool CurLedReset
        {
            // Whatever value is assigned, IsActived is switched off for every button in the
            // current region. Assigning true also arms the flag that PageThread_Proc reads.
            set
            {
                curLedReset = value;
                switch (MixTopRegion)
                {
                    // 单键
                    case (byte)MT_REGION_CMD.SINGLE:
                        mtkb[rowNum, colNum].IsActived = false;
                        break;
                    // 横
                    case (byte)MT_REGION_CMD.TRANSVERSE:
                        for (int i = 0; i < 15; i++)
                        {
                            if (mtkb[rowNum, i] != null)
                            {
                                mtkb[rowNum, i].IsActived = false;
                            }
                        }
                        break;
                    // 整体
                    case (byte)MT_REGION_CMD.GLOBAL:
                        for (int i = 0; i < 15; i++)
                        {
                            for (int j = 0; j < 5; j++)
                            {
                                if (mtkb[j, i] != null)
                                {
                                    mtkb[j, i].IsActived = false;
                                }
                            }
                        }
                        break;
                }
                newTaskID++;
            }
            get
            {
                // Reading consumes the flag. After a set of true, the first read returns true and
                // every later read returns false until the next set.
                if (curLedReset == true)
                {
                    curLedReset = false;
                    return true;
                }
                else
                {
                    return false;
                }
                
            }
        }


        
        
        #endregion

        #region 方法
        /// <summary>
        /// 类初始化
        /// </summary>
        public MixTopViewModel() : base()
        {
            KeyCmd = new RelayCommand(KeyCmd_Execute);
        }

        /// <summary>
        /// 将当前LED对象绑定到本对象的属性
        /// </summary>
        private void Binding_CurLed()
        {
            // Each value is copied from the button into this object before the binding is made, so
            // the binding starts from the button's own value. That copy runs the setter, which
            // spreads the value over the region and increments newTaskID. Each binding is OneWay,
            // so later edits flow from these properties to the button and never back.
            CurLedColor = curLed.LedColor;
            Binding ledColorBinding = new Binding();
            ledColorBinding.Source = this;
            ledColorBinding.Path = new PropertyPath("CurLedColor");
            ledColorBinding.Mode = BindingMode.OneWay;
            ledColorBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            curLed.SetBinding(RenraDex.UserControl.MixTopKeyboardButton.LedColorProperty, ledColorBinding);

            CurLedMode = curLed.Mode;
            Binding modeBinding = new Binding();
            modeBinding.Source = this;
            modeBinding.Path = new PropertyPath("CurLedMode");
            modeBinding.Mode = BindingMode.OneWay;
            modeBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            curLed.SetBinding(RenraDex.UserControl.MixTopKeyboardButton.ModeProperty, modeBinding);

            CurLedActiced = curLed.IsActived;
            Binding activedBinding = new Binding();
            activedBinding.Source = this;
            activedBinding.Path = new PropertyPath("CurLedActiced");
            activedBinding.Mode = BindingMode.OneWay;
            activedBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            curLed.SetBinding(RenraDex.UserControl.MixTopKeyboardButton.IsActivedProperty, activedBinding);
        }

        /// <summary>
        /// ClearBinding drops the bound value, so each property is written back as a local value
        /// right after its binding is cleared. Without that step the button would lose what it
        /// showed. A null curLed makes this a no-op.
        /// </summary>
        public void CurLed_ClearBinding()
        {
            if (curLed != null)
            {
                BindingOperations.ClearBinding(curLed, RenraDex.UserControl.MixTopKeyboardButton.LedColorProperty);
                curLed.LedColor = CurLedColor;
                BindingOperations.ClearBinding(curLed, RenraDex.UserControl.MixTopKeyboardButton.ModeProperty);
                curLed.Mode = CurLedMode;
                BindingOperations.ClearBinding(curLed, RenraDex.UserControl.MixTopKeyboardButton.IsActivedProperty);
                curLed.IsActived = CurLedActiced;

                // Unchecking and forgetting the button lets the next selection start with nothing
                // bound.
                curLed.IsChecked = false;
                curLed = null;
            }
        }
        public RelayCommand KeyCmd { get; set; }
        public void KeyCmd_Execute(object parameter)
        {
            // An open sub-page means another LED is still bound. That binding is released and the
            // page closed before the new button is taken.
            if (CurPage != null)
            {
                CurLed_ClearBinding();
                CurPage = null;
            }

            // The parameter must be a MixTopKeyboardButton. Anything else leaves curLed null, and
            // reading ColNum then throws NullReferenceException.
            curLed = parameter as RenraDex.UserControl.MixTopKeyboardButton;

            colNum = curLed.ColNum;
            rowNum = curLed.RowNum;

            SelectorPageOpen();
        }

        /// <summary>
        /// Unloaded 回调函数
        /// </summary>
        /// <param name="parameter"></param>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // The binding is released first so every button holds its final values before the
            // write-back loop reads them.
            CurLed_ClearBinding();

            SelectorPageClose();
            CurPage = null;

            // Runs only when the page thread was created. It resets mre and makes oldTaskID equal
            // to newTaskID.
            if (tPage != null)
            {
                mre.Reset();

                oldTaskID = newTaskID;
            }

            #region Write To Struct
            // Each button is copied to the transposed slot of mixTop.led, so mtkb[2,7] lands in
            // led[7,2]. IsActived is stored as byte 0 or 1. Color is saved only for the two
            // handled modes, so any other mode leaves both stored colors untouched.
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    if (mtkb[j, i] != null)
                    {
                        NavigationViewModel.Instance.mixTop.led[i, j].actived = Convert.ToByte(mtkb[j, i].IsActived);
                        NavigationViewModel.Instance.mixTop.led[i, j].mode = mtkb[j, i].Mode;
                        switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[i, j].mode)
                        {
                            // 常规模式
                            case MT_MODE_CMD.NORMALLY:
                                NavigationViewModel.Instance.mixTop.led[i, j].normally.r = mtkb[j, i].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[i, j].normally.g = mtkb[j, i].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[i, j].normally.b = mtkb[j, i].LedColor.Color.B;
                                break;
                            // 呼吸模式
                            case MT_MODE_CMD.BREATH:
                                NavigationViewModel.Instance.mixTop.led[i, j].breath.r = mtkb[j, i].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[i, j].breath.g = mtkb[j, i].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[i, j].breath.b = mtkb[j, i].LedColor.Color.B;
                                break;
                            }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Loaded 回调函数
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Every Grid child must be a MixTopKeyboardButton, or the foreach cast throws
            // InvalidCastException. RowNum must be below 5 and ColNum below 15. If two children
            // share a cell, only the first is kept in mtkb, though each one is still painted from
            // the stored data.
            mtkb = new RenraDex.UserControl.MixTopKeyboardButton[5, 15];
            foreach (RenraDex.UserControl.MixTopKeyboardButton item in (parameter as Grid).Children)
            {
                if (mtkb[item.RowNum, item.ColNum] == null)
                {
                    mtkb[item.RowNum, item.ColNum] = item;
                }
                item.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].actived);
                item.Mode = NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].mode;
                // Buttons in a mode other than the two handled here keep whatever color they
                // already had.
                switch ((MT_MODE_CMD)item.Mode)
                {
                    // 常规模式
                    case MT_MODE_CMD.NORMALLY:
                        item.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].normally.r,
                                                                                               NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].normally.g,
                                                                                               NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].normally.b));
                        break;
                    // 呼吸模式
                    case MT_MODE_CMD.BREATH:
                        item.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].breath.r,
                                                                                               NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].breath.g,
                                                                                               NavigationViewModel.Instance.mixTop.led[item.ColNum, item.RowNum].breath.b));
                        break;
                    }
                }

            // Every load starts with single-key editing.
            MixTopRegion = (byte)MT_REGION_CMD.SINGLE;

            // OPEN creates the page thread if needed, releases it through mre and enables the
            // view.
            PageCmd.Execute("Open");
        }

        /// <summary>
        /// PageCmd是否可用为True
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// PageCmd被调用为True
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case and throws on a null or unknown name, as in the Normally view
            // model.
            MixTopPageCmd functionCmd = (MixTopPageCmd)(Enum.Parse(typeof(MixTopPageCmd), (parameter as string), true));
            switch (functionCmd)
            {
                // 界面开启
                case MixTopPageCmd.OPEN:
                    // The thread is created only once with PageThreadInit(30). Later OPEN commands
                    // only call mre.Set on the existing thread.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    IsEnabled = true;
                    break;
                // 常规界面
                case MixTopPageCmd.NORMALLY:
                    // Requires a prior KeyCmd_Execute, since curLed is dereferenced. The button
                    // takes mode 0x01 and the stored normal color of the LED at [colNum, rowNum].
                    // Binding_CurLed then copies these into the view model, spreading them over
                    // the region, before the sub-page is shown.
                    curLed.Mode = 0x01;
                    curLed.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixTop.led[colNum, rowNum].normally.r,
                                                                                             NavigationViewModel.Instance.mixTop.led[colNum, rowNum].normally.g,
                                                                                             NavigationViewModel.Instance.mixTop.led[colNum, rowNum].normally.b));
                    curLed.IsActived = true;
                    Binding_CurLed();
                    CurPage = new Uri("/RenraDex;component/Keyboard/IFDNL68/MixTop_NormallyPage.xaml", UriKind.Relative);
                    SelectorPageClose();
                    break;
                // 呼吸界面
                case MixTopPageCmd.BREATH:
                    // Same path as NORMALLY with mode 0x02 and the stored breath color. It opens
                    // the same page URI.
                    curLed.Mode = 0x02;
                    curLed.LedColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixTop.led[colNum, rowNum].breath.r,
                                                                                             NavigationViewModel.Instance.mixTop.led[colNum, rowNum].breath.g,
                                                                                             NavigationViewModel.Instance.mixTop.led[colNum, rowNum].breath.b));
                    curLed.IsActived = true;
                    Binding_CurLed();
                    CurPage = new Uri("/RenraDex;component/Keyboard/IFDNL68/MixTop_NormallyPage.xaml", UriKind.Relative);
                    SelectorPageClose();
                    break;
                // 渐变
                case MixTopPageCmd.GRADIENT:
                    // Sets no color and makes no binding. Mode 0x03 and the active state go
                    // through the view model setters so they spread over the region.
                    // SELECTOR_RETURN then lets the button go without ClearBinding, since nothing
                    // was bound on this path.
                    curLed.Mode = 0x03;
                    curLed.IsActived = true;

                    CurLedMode = curLed.Mode;
                    CurLedActiced = curLed.IsActived;
                    PageCmd_Execute("SELECTOR_RETURN");
                    break;
                // 复位
                case MixTopPageCmd.RESET:
                    // Setting the flag deactivates the region's buttons at once. PageThread_Proc
                    // then consumes the flag and sends the reset row on its next pass.
                    CurLedReset = true;
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                // 退出设定
                case MixTopPageCmd.SELECTOR_RETURN:
                    // Hides the selector and unchecks the button without clearing bindings.
                    SelectorPageClose();
                    if (curLed != null)
                    {
                        curLed.IsChecked = false;
                        curLed = null;
                    }
                    break;
                // 子界面关闭
                case MixTopPageCmd.SUB_CLOSE:
                    break;
                case MixTopPageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    break;
            }
        }
        /// <summary>
        /// 打开顶部跑马灯设定 浮动框
        /// </summary>
        private void SelectorPageOpen()
        {
            // Checking first avoids raising a change notification when the popup is already
            // visible.
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        /// <summary>
        /// 关闭顶部跑马灯设定 浮动框
        /// </summary>
        private void SelectorPageClose()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        public override void PageThread_Proc()
        {
            // Runs only while a device is connected, meaning conn_index is not -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Only the stored record at the selected coordinates is updated, whatever the
                // region. The region is passed to the device in byte 4 instead.
                NavigationViewModel.Instance.mixTop.led[colNum, rowNum].actived = Convert.ToByte(CurLedActiced);
                NavigationViewModel.Instance.mixTop.led[colNum, rowNum].mode = CurLedMode;

                // Fills the buffer row at writeAddr: bytes 0 and 1 get 0x08, byte 2 the column,
                // byte 3 the row and byte 4 the region.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = colNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = rowNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = MixTopRegion;
                // Reading CurLedReset clears it, so only one pass sends a reset for each RESET
                // command.
                if (CurLedReset)
                {
                    // The stored record returns to inactive, mode 0x01, with both the normal and
                    // breath colors set to 255,0,255. Byte 5 carries 0xFF, and bytes 6 to 9 are
                    // not written on this path.
                    NavigationViewModel.Instance.mixTop.led[colNum, rowNum].actived = 0x00;
                    NavigationViewModel.Instance.mixTop.led[colNum, rowNum].mode = 0x01;
                    NavigationViewModel.Instance.mixTop.led[colNum, rowNum].normally.r = 255;
                    NavigationViewModel.Instance.mixTop.led[colNum, rowNum].normally.g = 0;
                    NavigationViewModel.Instance.mixTop.led[colNum, rowNum].normally.b = 255;
                    NavigationViewModel.Instance.mixTop.led[colNum, rowNum].breath.r = 255;
                    NavigationViewModel.Instance.mixTop.led[colNum, rowNum].breath.g = 0;
                    NavigationViewModel.Instance.mixTop.led[colNum, rowNum].breath.b = 255;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0xFF;
                }
                else
                {
                    if (CurLedActiced)
                    {
                        // Byte 5 carries the active flag as 1 or 0, and byte 6 carries the mode.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0x01;
                    }
                    else
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0x00;
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = CurLedMode;
                    // CurLedColor is a WPF brush that is not frozen, so it can only be read on the
                    // thread that owns it. This lambda therefore runs on the UI thread through the
                    // dispatcher.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        // With no color chosen, bytes 7 to 9 are not written this pass and the
                        // stored colors stay as they were.
                        if (CurLedColor != null)
                        {
                            // The color goes into the normal or breath slot according to the mode
                            // stored a few lines above. Any other mode stores no color but still
                            // sends it in bytes 7 to 9.
                            switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[colNum, rowNum].mode)
                            {
                                case MT_MODE_CMD.NORMALLY:
                                    NavigationViewModel.Instance.mixTop.led[colNum, rowNum].normally.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mixTop.led[colNum, rowNum].normally.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mixTop.led[colNum, rowNum].normally.b = CurLedColor.Color.B;
                                    break;
                                case MT_MODE_CMD.BREATH:
                                    NavigationViewModel.Instance.mixTop.led[colNum, rowNum].breath.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mixTop.led[colNum, rowNum].breath.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mixTop.led[colNum, rowNum].breath.b = CurLedColor.Color.B;
                                    break;
                            }
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = CurLedColor.Color.R;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = CurLedColor.Color.G;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = CurLedColor.Color.B;
                        }
                    });
                }
                // 自动拼装待发送帧
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The row index advances on every connected pass and wraps at 512, so writeAddr
                // 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion
    }
}
