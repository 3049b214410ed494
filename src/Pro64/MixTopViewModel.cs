/*
 * Edits the per-key LED settings of a 5-row by 14-column key grid and streams each edit to the
 * connected device. LoadedCmd_Execute indexes the grid's buttons and fills them from the shared
 * NavigationViewModel.Instance.mixTop.led table. A key click selects a button, and a page command
 * gives it a mode and binds it to the CurLed* properties, whose setters spread each change to the
 * key, its row or the whole grid depending on MixTopRegion. PageThread_Proc packs the selected
 * key's state into the connection's 512-slot send buffer, and UnloadedCmd_Execute unbinds and
 * writes every button back into the led table. Note that mtkb is indexed [row, col] while led is
 * indexed [col, row].
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace RenraDex.Keyboard.Pro64
{
    public class MixTopViewModel : ViewModelBase
    {
        #region 單一實例
        private static MixTopViewModel instance;
        /// <summary>
        /// Created on the first read if nothing was assigned; the setter can swap the shared
        /// instance, and assigning null makes the next read build a fresh one.
        /// </summary>
        public static MixTopViewModel Instance
        {
            get
            {
                if (instance == null) instance = new MixTopViewModel();

                return instance;
            }
            set
            {
                instance = value;
            }
        }
        #endregion

        #region 色帶模式範圍下拉選單數值
        /// <summary>
        /// Scope of an edit: the switches below handle 1 (the selected key), 2 (its whole row) and
        /// 5 (all five rows); any other nonzero value is stored and sent as byte 4 of each packet
        /// but changes no buttons.
        /// </summary>
        private byte mixTopRegion = 1;
        public byte MixTopRegion
        {
            get { return mixTopRegion; }
            set
            {
                // Zero is rejected, and an equal value raises no change notification.
                if (value != 0 && mixTopRegion != value)
                {
                    mixTopRegion = value;
                    RaisePropertyChanged("MixTopRegion");
                }
            }
        }
        #endregion

        #region 變數
        /// <summary>
        /// Left margins for two overlays; FnMargin and AltMargin trade them depending on the last
        /// character of NavigationViewModel.Instance.RomVer.
        /// </summary>
        private Thickness fnMargin = new Thickness(481, 182, 0, 0);
        private Thickness altMargin = new Thickness(528, 182, 0, 0);
        public Thickness FnMargin
        {
            get
            {
                // When RomVer ends in "3", Fn sits at left 481 and Alt at 528, and any other last
                // character swaps them; RomVer must be non-empty, since Substring(-1, 1) throws.
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "3")
                    return fnMargin;
                else
                    return altMargin;
            }
        }
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "3")
                    return altMargin;
                else
                    return fnMargin;
            }
        }
        /// <summary>
        /// Reads and writes straight through to the shared devCfg; only a changed value bumps
        /// newTaskID.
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
        /// Same pass-through pattern as MT_BreathSpeed, for mtGradientSpeed.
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
        /// Buttons indexed [row, col], 5 by 14; a cell with no button stays null, which is why the
        /// row and grid loops test for null.
        /// </summary>
        public UserControl.MixTopKeyboardButton[,] mtkb;
        private byte curLedRow;//當前色帶列
        private byte curLedCol;//當前色帶行
        private Visibility selectorVisible = Visibility.Hidden;

        /// <summary>
        /// Raises a change on every set, even for the same value; SelectorVisibleAppear and
        /// SelectorVisibleDisappear check first to avoid that.
        /// </summary>
        public Visibility SelectorVisible { get => selectorVisible; set { selectorVisible = value; RaisePropertyChanged("SelectorVisible"); } }

        private bool curLedActiced;
        /// <summary>
        /// Enabled state of the selected scope. The setter stores the value, then pushes it to the
        /// buttons MixTopRegion selects; for example, region 2 with curLedRow 1 updates every
        /// non-null button in row 1 across columns 0 to 13.
        /// </summary>
        public bool CurLedActiced
        {
            get { return curLedActiced; }
            set
            {
                this.curLedActiced = value;
                switch(MixTopRegion)
                {
                    case 1:
                        // Region 1 indexes the selected cell without a null check, relying on
                        // curLedRow and curLedCol coming from a clicked button.
                        mtkb[curLedRow, curLedCol].IsActived = value;
                        break;
                    case 2:
                        for (uint horCol = 0; horCol < 14; horCol++)
                        {
                            if (mtkb[curLedRow, horCol] != null)
                                mtkb[curLedRow, horCol].IsActived = value;
                        }
                        break;
                    case 5:
                        for (uint verRow = 0; verRow < 5; verRow++)
                        {
                            for (uint horCol = 0; horCol < 14; horCol++)
                            {
                                if (mtkb[verRow, horCol] != null)
                                    mtkb[verRow, horCol].IsActived = value;
                            }
                        }
                        break;
                }
                RaisePropertyChanged("CurLedActiced");
                // Every state change bumps newTaskID; UnloadedCmd_Execute copies that counter into
                // oldTaskID.
                newTaskID++;
            }
        }//當前色帶啟用
        private byte curLedMode;
        /// <summary>
        /// Same scope fan-out as CurLedActiced, but this setter raises no PropertyChanged.
        /// </summary>
        public byte CurLedMode
        {
            get { return curLedMode; }
            set
            {
                this.curLedMode = value;
                switch (MixTopRegion)
                {
                    case 1:
                        mtkb[curLedRow, curLedCol].Mode = value;
                        break;
                    case 2:
                        for (uint horCol = 0; horCol < 14; horCol++)
                        {
                            if (mtkb[curLedRow, horCol] != null)
                                mtkb[curLedRow, horCol].Mode = value;
                        }
                        break;
                    case 5:
                        for (uint verRow = 0; verRow < 5; verRow++)
                        {
                            for (uint horCol = 0; horCol < 14; horCol++)
                            {
                                if (mtkb[verRow, horCol] != null)
                                    mtkb[verRow, horCol].Mode = value;
                            }
                        }
                        break;
                }
                newTaskID++;
            }
        }//當前色帶模式
        private SolidColorBrush curLedColor;
        /// <summary>
        /// Nothing happens when the same brush instance is assigned again; the comparison is by
        /// reference, so a new brush with an equal color still fans out.
        /// </summary>
        public SolidColorBrush CurLedColor
        {
            get { return curLedColor; }
            set
            {
                if (this.curLedColor != value)
                {
                    this.curLedColor = value;
                    switch (MixTopRegion)
                    {
                        case 1:
                            mtkb[curLedRow, curLedCol].LedColor = value;
                            break;
                        case 2:
                            for (uint horCol = 0; horCol < 14; horCol++)
                            {
                                if (mtkb[curLedRow, horCol] != null)
                                    mtkb[curLedRow, horCol].LedColor = value;
                            }
                            break;
                        case 5:
                            for (uint verRow = 0; verRow < 5; verRow++)
                            {
                                for (uint horCol = 0; horCol < 14; horCol++)
                                {
                                    if (mtkb[verRow, horCol] != null)
                                        mtkb[verRow, horCol].LedColor = value;
                                }
                            }
                            break;
                    }
                    RaisePropertyChanged("CurLedColor");
                    newTaskID++;
                }
            }
        }//當前色帶顏色
        public UserControl.MixTopKeyboardButton curLed;//當前色帶按鈕控件
        private bool curLedReset = false;
        /// <summary>
        /// One-shot flag: after a set to true, reading it returns true once and clears it, so the
        /// read in PageThread_Proc consumes it.
        /// </summary>
        public bool CurLedReset
        {
            get
            {
                if (curLedReset)
                {
                    curLedReset = false;
                    return true;
                }
                else
                    return false;
            }
            set
            {
                // Any assignment, true or false, resets the scope to inactive, NORMALLY mode and
                // color (255, 0, 255). The backing fields are written directly, bypassing the
                // other setters' fan-out and their newTaskID bumps.
                this.curLedReset = value;
                this.curLedActiced = false;
                this.curLedMode = (byte)MT_MODE_CMD.NORMALLY;
                this.curLedColor = new SolidColorBrush(Color.FromRgb(255, 0, 255));
                // Only the color change is announced; the enabled and mode properties raise
                // nothing here.
                RaisePropertyChanged("CurLedColor");
                switch (MixTopRegion)
                {
                    case 1:
                        mtkb[curLedRow, curLedCol].IsActived = false;
                        mtkb[curLedRow, curLedCol].Mode = (byte)MT_MODE_CMD.NORMALLY;
                        mtkb[curLedRow, curLedCol].LedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                        break;
                    case 2:
                        for (uint horCol = 0; horCol < 14; horCol++)
                        {
                            if (mtkb[curLedRow, horCol] != null)
                            {
                                mtkb[curLedRow, horCol].IsActived = false;
                                mtkb[curLedRow, horCol].Mode = (byte)MT_MODE_CMD.NORMALLY;
                                mtkb[curLedRow, horCol].LedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                            }
                        }
                        break;
                    case 5:
                        for (uint verRow = 0; verRow < 5; verRow++)
                        {
                            for (uint horCol = 0; horCol < 14; horCol++)
                            {
                                if (mtkb[verRow, horCol] != null)
                                {
                                    mtkb[verRow, horCol].IsActived = false;
                                    mtkb[verRow, horCol].Mode = (byte)MT_MODE_CMD.NORMALLY;
                                    mtkb[verRow, horCol].LedColor = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0xff));
                                }
                            }
                        }
                        break;
                }
                newTaskID++;
            }
        }
        /// <summary>
        /// Binds the selected button's color, mode and enabled state one-way to this view model.
        /// Each property is first seeded from the button, which also runs the setter's fan-out; for
        /// example, with MixTopRegion 5, every button in the grid takes curLed's color before the
        /// binding is made.
        /// </summary>
        private void CurLed_AddBinding()
        {
            CurLedColor = curLed.LedColor;
            curLed.SetBinding(MixTopKeyboardButton.LedColorProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("CurLedColor"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            
            CurLedMode = curLed.Mode;
            curLed.SetBinding(MixTopKeyboardButton.ModeProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("CurLedMode"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });

            CurLedActiced = curLed.IsActived;
            curLed.SetBinding(MixTopKeyboardButton.IsActivedProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("CurLedActiced"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }
        /// <summary>
        /// Ends the edit of curLed: ClearValue drops each binding, and the assignment after it
        /// restores the view model's last value, so the button keeps it. Does nothing when curLed
        /// is null.
        /// </summary>
        public void CurLed_ClearBinding()
        {
            if (curLed != null)
            {
                curLed.ClearValue(MixTopKeyboardButton.LedColorProperty);
                curLed.LedColor = CurLedColor;
                curLed.ClearValue(MixTopKeyboardButton.ModeProperty);
                curLed.Mode = CurLedMode;
                curLed.ClearValue(MixTopKeyboardButton.IsActivedProperty);
                curLed.IsActived = CurLedActiced;
                curLed.IsChecked = false;
                curLed = null;
            }
        }
        #endregion

        #region 色帶按鈕點擊事件
        private RelayCommand keyCmd;
        public RelayCommand KeyCmd
        {
            get { return keyCmd; }
            set { keyCmd = value; }
        }
        /// <summary>
        /// Wires KeyCmd to the click handler; the button grid itself is built later by
        /// LoadedCmd_Execute.
        /// </summary>
        public MixTopViewModel()
        {
            KeyCmd = new RelayCommand(KeyCmd_Execute);
        }
        /// <summary>
        /// The parameter must be a MixTopKeyboardButton, since the as-cast yields null for anything
        /// else and the next lines dereference it. Clearing CurPage first closes any open sub-page
        /// before the new key is selected and the region selector is shown.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage != null)
                CurPage = null;

            curLed = parameter as MixTopKeyboardButton;
            curLedCol = curLed.ColNum;
            curLedRow = curLed.RowNum;
            SelectorVisibleAppear();
        }
        #endregion

        #region 裝置插拔 2
        /// <summary>
        /// Bindings are cleared first, so each button holds plain values; then, if tPage exists,
        /// mre is reset and oldTaskID is set to newTaskID before the grid is copied back.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            CurLed_ClearBinding();
            SelectorVisibleDisappear();
            CurPage = null;
            if (tPage != null)
            {
                mre.Reset();
                oldTaskID = newTaskID;
            }
            // Copies each existing button into led with swapped indices: button [row, col] goes to
            // led[col, row]. The color lands in the normally or breath slot by mode, and any other
            // mode, such as 3 from GRADIENT, keeps the stored colors.
            for (uint colNum = 0; colNum < 14; colNum++)
            {
                for (uint rowNum = 0; rowNum < 5; rowNum++)
                {
                    if (mtkb[rowNum, colNum] != null)
                    {
                        NavigationViewModel.Instance.mixTop.led[colNum, rowNum].actived = Convert.ToByte(mtkb[rowNum, colNum].IsActived);
                        NavigationViewModel.Instance.mixTop.led[colNum, rowNum].mode = mtkb[rowNum, colNum].Mode;
                        switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[colNum, rowNum].mode)
                        {
                            case MT_MODE_CMD.NORMALLY:
                                NavigationViewModel.Instance.mixTop.led[colNum, rowNum].normally.r = mtkb[rowNum, colNum].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[colNum, rowNum].normally.g = mtkb[rowNum, colNum].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[colNum, rowNum].normally.b = mtkb[rowNum, colNum].LedColor.Color.B;
                                break;
                            case MT_MODE_CMD.BREATH:
                                NavigationViewModel.Instance.mixTop.led[colNum, rowNum].breath.r = mtkb[rowNum, colNum].LedColor.Color.R;
                                NavigationViewModel.Instance.mixTop.led[colNum, rowNum].breath.g = mtkb[rowNum, colNum].LedColor.Color.G;
                                NavigationViewModel.Instance.mixTop.led[colNum, rowNum].breath.b = mtkb[rowNum, colNum].LedColor.Color.B;
                                break;
                        }
                    }
                }
            }
        }
        #endregion

        #region 裝置插入
        /// <summary>
        /// The parameter must be a Grid whose children are all MixTopKeyboardButton, or the foreach
        /// cast throws; the button array is rebuilt on every load.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            mtkb = new UserControl.MixTopKeyboardButton[5, 14];
            foreach (MixTopKeyboardButton mtKeyBtn in (parameter as System.Windows.Controls.Grid).Children)
            {
                // The first button seen for a cell is kept in mtkb, yet every child, duplicates
                // included, is filled from led below.
                if (mtkb[mtKeyBtn.RowNum, mtKeyBtn.ColNum] == null)
                    mtkb[mtKeyBtn.RowNum, mtKeyBtn.ColNum] = mtKeyBtn;
                mtKeyBtn.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mixTop.led[mtKeyBtn.ColNum, mtKeyBtn.RowNum].actived);
                mtKeyBtn.Mode = NavigationViewModel.Instance.mixTop.led[mtKeyBtn.ColNum, mtKeyBtn.RowNum].mode;
                // Only NORMALLY and BREATH carry a stored color; other modes leave the button's
                // LedColor unchanged.
                switch ((MT_MODE_CMD)mtKeyBtn.Mode)
                {
                    case MT_MODE_CMD.NORMALLY:
                        mtKeyBtn.LedColor = new SolidColorBrush(Color.FromRgb(
                            NavigationViewModel.Instance.mixTop.led[mtKeyBtn.ColNum, mtKeyBtn.RowNum].normally.r,
                            NavigationViewModel.Instance.mixTop.led[mtKeyBtn.ColNum, mtKeyBtn.RowNum].normally.g,
                            NavigationViewModel.Instance.mixTop.led[mtKeyBtn.ColNum, mtKeyBtn.RowNum].normally.b));
                        break;
                    case MT_MODE_CMD.BREATH:
                        mtKeyBtn.LedColor = new SolidColorBrush(Color.FromRgb(
                            NavigationViewModel.Instance.mixTop.led[mtKeyBtn.ColNum, mtKeyBtn.RowNum].breath.r,
                            NavigationViewModel.Instance.mixTop.led[mtKeyBtn.ColNum, mtKeyBtn.RowNum].breath.g,
                            NavigationViewModel.Instance.mixTop.led[mtKeyBtn.ColNum, mtKeyBtn.RowNum].breath.b));
                        break;
                }
            }
            // Each load starts at single-key scope and opens the page through the PageCmd command.
            MixTopRegion = 1;
            PageCmd.Execute("Open");
        }
        #endregion

        #region 色帶按鈕頁面導向選擇
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Names match case-insensitively, so "Sub_Close_Over" reaches SUB_CLOSE_OVER; an
            // unknown name throws.
            switch ((MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), (string)parameter, true))
            {
                case MixTopPageCmd.OPEN:
                    // PageThreadInit(30) runs only while tPage is null; later opens just call
                    // mre.Set and re-enable the page.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    IsEnabled = true;
                    break;
                case MixTopPageCmd.NORMALLY:
                    // NORMALLY and BREATH need a selected curLed. Each loads the stored color for
                    // that key's slot, enables the key, binds it and shows the MT_Normally page,
                    // which both modes share.
                    curLed.Mode = (byte)MT_MODE_CMD.NORMALLY;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(
                        NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].normally.r,
                        NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].normally.g,
                        NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].normally.b));
                    curLed.IsActived = true;
                    CurLed_AddBinding();
                    CurPage = new Uri("/Keyboard/PageView/MT/MT_Normally.xaml", UriKind.Relative);
                    SelectorVisibleDisappear();
                    break;
                case MixTopPageCmd.BREATH:
                    curLed.Mode = (byte)MT_MODE_CMD.BREATH;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(
                        NavigationViewModel.Instance.mixTop.led[curLedCol,curLedRow].breath.r,
                        NavigationViewModel.Instance.mixTop.led[curLedCol,curLedRow].breath.g,
                        NavigationViewModel.Instance.mixTop.led[curLedCol,curLedRow].breath.b));
                    curLed.IsActived = true;
                    CurLed_AddBinding();
                    CurPage = new Uri("/Keyboard/PageView/MT/MT_Normally.xaml", UriKind.Relative);
                    SelectorVisibleDisappear();
                    break;
                case MixTopPageCmd.GRADIENT:
                    // GRADIENT uses mode 3 and no color. It goes through the CurLedMode and
                    // CurLedActiced setters without binding, so the region fan-out applies, then
                    // closes the sub-page by calling this method directly.
                    curLed.Mode = 3;
                    curLed.IsActived = true;
                    CurLedMode = curLed.Mode;
                    CurLedActiced = curLed.IsActived;
                    PageCmd_Execute("Sub_Close_Over");
                    break;
                case MixTopPageCmd.RESET:
                    // Setting CurLedReset both resets the scope on screen and arms the one-shot
                    // flag that PageThread_Proc turns into a reset packet.
                    CurLedReset = true;
                    PageCmd.Execute("Sub_Close_Over");
                    break;
                case MixTopPageCmd.SELECTOR_RETURN:
                    // Leaves the selector without editing: the key is unchecked and forgotten.
                    SelectorVisibleDisappear();
                    if(curLed != null)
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
        #endregion

        #region 顯示色帶範圍下拉選單
        private void SelectorVisibleAppear()
        {
            if (SelectorVisible != Visibility.Visible)
                SelectorVisible = Visibility.Visible;
        }
        #endregion

        #region 隱藏色帶範圍下拉選單
        private void SelectorVisibleDisappear()
        {
            if (SelectorVisible == Visibility.Visible)
                SelectorVisible = Visibility.Hidden;
        }
        #endregion

        #region 輪詢
        /// <summary>
        /// Does nothing while conn_index is -1. Otherwise it fills the send buffer slot at
        /// writeAddr for the selected key and then advances writeAddr. Bytes 0 and 1 hold 8, and
        /// bytes 2 to 4 hold the column, row and MixTopRegion. Only the selected key's led entry is
        /// updated here, whatever the region.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].actived = Convert.ToByte(CurLedActiced);
                NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].mode = CurLedMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = curLedCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = curLedRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = MixTopRegion;
                // Reading CurLedReset clears it, so a reset is sent once: led gets the default
                // state in both color slots, byte 5 carries 255 instead of the enabled flag, and
                // bytes 6 to 9 are not written.
                if (CurLedReset)
                {
                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].actived = 0;
                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].mode = (byte)MT_MODE_CMD.NORMALLY;
                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].normally.r = 255;
                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].normally.g = 0;
                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].normally.b = 255;
                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].breath.r = 255;
                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].breath.g = 0;
                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].breath.b = 255;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 255;
                }
                else
                {
                    // A normal packet carries enabled 1 or 0 in byte 5 and the mode in byte 6.
                    if (CurLedActiced)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 1;
                    else
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = CurLedMode;
                    // Brushes are WPF dispatcher objects, so the color is read on the UI thread
                    // via Invoke. If CurLedColor is null, bytes 7 to 9 keep whatever that slot
                    // held before.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (CurLedColor != null)
                        {
                            // The color is saved into the slot matching the mode just stored in
                            // led; mode 3 saves none but still sends bytes 7 to 9.
                            switch ((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].mode)
                            {
                                case MT_MODE_CMD.NORMALLY:
                                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].normally.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].normally.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].normally.b = CurLedColor.Color.B;
                                    break;
                                case MT_MODE_CMD.BREATH:
                                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].breath.r = CurLedColor.Color.R;
                                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].breath.g = CurLedColor.Color.G;
                                    NavigationViewModel.Instance.mixTop.led[curLedCol, curLedRow].breath.b = CurLedColor.Color.B;
                                    break;
                            }
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = CurLedColor.Color.R;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = CurLedColor.Color.G;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = CurLedColor.Color.B;
                        }
                    });
                }
                // The buffer is a 512-slot ring: writeAddr 511 becomes 512, then 0, so the next
                // packet reuses slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
