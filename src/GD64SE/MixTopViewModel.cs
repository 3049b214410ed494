/*
 * Edits the LEDs of a 5-row by 14-column grid of key buttons and writes each change as a record
 * for a connected HID device. LoadedCmd_Execute fills mtkb from a Grid's buttons and from the
 * shared NavigationViewModel.Instance.mixTop.led model. KeyCmd_Execute then selects a key and
 * shows the selector, and PageCmd_Execute applies a mode and may bind the chosen button to the
 * CurLed properties. Those setters push each value to the key, the row or the whole grid chosen by
 * MixTopRegion, and bump newTaskID. PageThread_Proc writes one record for the selected key into
 * the send ring buffer, and UnloadedCmd_Execute copies every button's state back into the model.
 */
using System;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

using RenraDex.UserControl;
using Helpers;

namespace RenraDex.Keyboard.GD64SE
{

    public class MixTopViewModel : ViewModelBase
    {
        static MixTopViewModel instance;
        /// <summary>
        /// Lazily created singleton through which other view models, such as MT_NormallyViewModel,
        /// reach this one; the setter can replace the instance.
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

        /// <summary>
        /// Buttons indexed [row, col], 5 by 14, rebuilt by LoadedCmd_Execute; the region loops test
        /// each slot for null because a position may hold no key. The model array led uses the
        /// opposite order, [col, row].
        /// </summary>
        public MixTopKeyboardButton[,]  mtkb;
        /// <summary>
        /// Button chosen by KeyCmd_Execute; it is null when nothing is selected, as after
        /// SELECTOR_RETURN or CurLed_ClearBinding.
        /// </summary>
        public MixTopKeyboardButton     curLed;
        byte    colNum;     // 当前操作的键位的列数
        byte    rowNum;     // 当前操作的键位的行数

        /// <summary>
        /// Created here so KeyCmd is non-null from construction; its setter can still replace it.
        /// </summary>
        public MixTopViewModel()
        {
            // 初始化执行命令对象
            KeyCmd = new RelayCommand(KeyCmd_Execute);
        }

        /// <summary>
        /// 功能键灯组显示的位置
        /// </summary>
        Thickness   fnMargin = new Thickness(481, 182, 0, 0);
        Thickness   altMargin = new Thickness(528, 182, 0, 0);
        /// <summary>
        /// Picks between the two fixed positions by the last character of RomVer. When it is "C",
        /// Fn sits at (481,182) and Alt at (528,182); any other ending swaps them. RomVer must be
        /// non-empty, because Substring(Length-1, 1) needs one character.
        /// </summary>
        public Thickness FnMargin
        {
            get 
            {
                if(NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length-1,1) == "C")
                    return fnMargin;
                else
                    return altMargin;
            }
        }
        /// <summary>
        /// Mirror of FnMargin, so the two groups always take opposite positions.
        /// </summary>
        public Thickness AltMargin
        {
            get 
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "C")
                    return altMargin;
                else
                    return fnMargin;
            }
        }


        /// <summary>
        /// Reads and writes the speed directly in the shared device config. Only a real change
        /// bumps NavigationViewModel.Instance.newTaskID, which is the navigation view model's
        /// counter and not this class's newTaskID. No PropertyChanged is raised.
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
        /// Starts Hidden, so no selector shows until a key is picked.
        /// </summary>
        Visibility selectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get
            {
                return selectorVisible;
            }
            set
            {
                selectorVisible = value;
                OnPropertyChanged("SelectorVisible");
            }
        }

        bool curLedActiced;
        /// <summary>
        /// Setting this fans the value out by MixTopRegion. Region 1 sets only mtkb[rowNum,
        /// colNum], which must be non-null; region 2 sets every key in row rowNum across columns 0
        /// to 13; region 5 sets every key in the grid. Any other region updates no button. Every
        /// set, even of an unchanged value, raises PropertyChanged and bumps newTaskID.
        /// </summary>
        public bool CurLedActiced
        {
            get
            {
                return curLedActiced;
            }
            set
            {
                curLedActiced = value;
                switch (mixTopRegion)
                {
                    case 1:
                        mtkb[rowNum, colNum].IsActived = value;
                        break;
                    case 2:
                        for (uint j = 0; j < 14; j++)
                        {
                            if(mtkb[rowNum, j] != null)
                                mtkb[rowNum, j].IsActived = value;
                        }
                        break;
                    case 5:
                        for (uint j = 0; j < 14; j++)
                        {
                            for (uint i = 0; i < 5; i++)
                            {
                                if (mtkb[i, j] != null)
                                    mtkb[i, j].IsActived = value;
                            }
                        }
                        break;
                            
                }

                OnPropertyChanged("CurLedActiced");
                newTaskID++;
            }
        }

        byte curLedMode;
        /// <summary>
        /// Uses the same region fan-out as CurLedActiced but raises no PropertyChanged, so the
        /// region's buttons get the value from the assignments here. Example: with region 2 and
        /// rowNum 3, every non-null mtkb[3, 0..13] takes the new mode.
        /// </summary>
        public byte CurLedMode
        {
            get
            {
                return curLedMode;
            }
            set
            {
                curLedMode = value;
                switch (mixTopRegion)
                {
                    case 1:
                        mtkb[rowNum, colNum].Mode = value;
                        break;
                    case 2:
                        for (uint j = 0; j < 14; j++)
                        {
                            if (mtkb[rowNum, j] != null)
                                mtkb[rowNum, j].Mode = value;
                        }
                        break;
                    case 5:
                        for (uint j = 0; j < 14; j++)
                        {
                            for (uint i = 0; i < 5; i++)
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

        SolidColorBrush curLedColor;
        /// <summary>
        /// Unlike the other CurLed setters, this one does nothing when given the same brush
        /// instance. The test compares references, so a different brush of the same color still
        /// counts as a change and is pushed to the region.
        /// </summary>
        public SolidColorBrush CurLedColor
        {
            get
            {
                return curLedColor;
            }
            set
            {
                if (curLedColor != value)
                {
                    curLedColor = value;
                    switch (mixTopRegion)
                    {
                        case 1:
                            mtkb[rowNum, colNum].LedColor = value;
                            break;
                        case 2:
                            for (uint j = 0; j < 14; j++)
                            {
                                if (mtkb[rowNum, j] != null)
                                    mtkb[rowNum, j].LedColor = value;
                            }
                            break;
                        case 5:
                            for (uint j = 0; j < 14; j++)
                            {
                                for (uint i = 0; i < 5; i++)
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

        byte mixTopRegion = 1;
        /// <summary>
        /// Zero is ignored, so the region keeps its last nonzero value. The code here acts on 1, 2
        /// and 5, and LoadedCmd_Execute sets the region back to 1 on each load.
        /// </summary>
        public byte MixTopRegion
        {
            get
            {
                return mixTopRegion;
            }
            set
            {
                if (value != 0)
                {
                    if (mixTopRegion != value)
                    {
                        mixTopRegion = value;
                        OnPropertyChanged("MixTopRegion");
                    }
                }
            }
        }
        bool curLedReset;
        /// <summary>
        /// Read-once flag: after a set, the getter returns true once and clears the flag, so the
        /// first reader, PageThread_Proc, consumes the reset request. Whatever value it is given,
        /// the setter turns off IsActived on the region's buttons and then bumps newTaskID.
        /// </summary>
        public bool CurLedReset     // 灯效默认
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
                curLedReset = value;
                switch (mixTopRegion)
                {
                    case 1:
                        mtkb[rowNum, colNum].IsActived = false;
                        break;
                    case 2:
                        for (uint j = 0; j < 14; j++)
                        {
                            if (mtkb[rowNum, j] != null)
                                mtkb[rowNum, j].IsActived = false;
                        }
                        break;
                    case 5:
                        for (uint j = 0; j < 14; j++)
                        {
                            for (uint i = 0; i < 5; i++)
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
        /// Copies each value from curLed into the view model first, which also pushes it to the
        /// region's buttons and bumps newTaskID. Only then does it bind that button property
        /// one-way to the view model property, so later edits to CurLedColor, CurLedMode or
        /// CurLedActiced show on the selected key. curLed must be non-null.
        /// </summary>
        void CurLed_Binding()
        {
            CurLedColor = curLed.LedColor;
            curLed.SetBinding(MixTopKeyboardButton.LedColorProperty,
                new Binding()
                {
                    Source = this,
                    Path = new PropertyPath("CurLedColor"),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });

            CurLedMode = curLed.Mode;
            curLed.SetBinding(MixTopKeyboardButton.ModeProperty,
                new Binding()
                {
                    Source = this,
                    Path = new PropertyPath("CurLedMode"),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });

            CurLedActiced = curLed.IsActived;
            curLed.SetBinding(MixTopKeyboardButton.IsActivedProperty,
                new Binding()
                {
                    Source = this,
                    Path = new PropertyPath("CurLedActiced"),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
        }

        /// <summary>
        /// 清除当前键值的属性绑定，此时属性值已固化
        /// </summary>
        public void CurLed_ClearBinding()
        {
            // Does nothing when no key is selected, so both UnloadedCmd_Execute and the sub page's
            // CLOSE can call it in any order.
            if (curLed != null)
            {
                // ClearBinding removes the value the binding supplied, so each property is
                // reassigned from the view model right after it is cleared, keeping the edited
                // value on the button.
                System.Windows.Data.BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.LedColorProperty);
                curLed.LedColor = CurLedColor;

                System.Windows.Data.BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.ModeProperty);
                curLed.Mode = CurLedMode;

                System.Windows.Data.BindingOperations.ClearBinding(curLed, MixTopKeyboardButton.IsActivedProperty);
                curLed.IsActived = CurLedActiced;

                // Unchecks and forgets the button, so the next KeyCmd_Execute starts a fresh
                // selection.
                curLed.IsChecked = false;
                curLed = null;
            }
        }

        /// <summary>
        /// 鼠标相关操作
        /// </summary>
        RelayCommand keyCmd;
        public RelayCommand KeyCmd
        {
            get
            {
                return keyCmd;
            }
            set
            {
                keyCmd = value;
            }
        }
        /// <summary>
        /// parameter must be a MixTopKeyboardButton: the as-cast yields null for anything else, and
        /// reading ColNum would then throw. Clearing CurPage closes any open sub page before the
        /// new key takes over. The rowNum and colNum stored here steer the region loops and
        /// PageThread_Proc.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage != null)
            {
                CurPage = null;
            }

            curLed = parameter as MixTopKeyboardButton;
            colNum = curLed.ColNum;
            rowNum = curLed.RowNum;
            SelectorVisible_Visible();
        }

        #region Load
        /// <summary>
        /// Bindings are cleared first so each button holds its final values before they are read.
        /// Next, mre (which OPEN sets) is reset and oldTaskID is brought level with newTaskID. Only
        /// after that are the buttons copied into the model.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            CurLed_ClearBinding();
            SelectorVisible_Hidden();
            CurPage = null;

            if (tPage != null)
            {
                mre.Reset();
                oldTaskID = newTaskID;
            }

            // Walks every grid position with the indices swapped: mtkb[i, j] is [row, col] while
            // led[j, i] is [col, row]. Example: the key at row 2, column 7 is written to led[7,
            // 2]. The color goes only into the slot for the button's current mode, so the other
            // mode's stored color is kept; modes outside these two cases store no color.
            for (uint j = 0; j < 14; j++)
            {
                for (uint i = 0; i < 5; i++)
                {
                    if (mtkb[i, j] != null)
                    {
                        NavigationViewModel.Instance.mixTop.led[j, i].actived = Convert.ToByte(mtkb[i, j].IsActived);
                        NavigationViewModel.Instance.mixTop.led[j, i].mode = mtkb[i, j].Mode;

                        switch((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[j, i].mode)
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
        /// parameter must be a Grid whose children are all MixTopKeyboardButton, since foreach
        /// casts each one, with RowNum below 5 and ColNum below 14. mtkb keeps the first child at
        /// each position, yet every child, duplicates included, takes its state from the model. The
        /// color comes from the slot matching the stored mode; other modes leave LedColor as it
        /// was.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            mtkb = new MixTopKeyboardButton[5, 14];
       
            foreach (MixTopKeyboardButton child in (parameter as Grid).Children)
            {
                if(mtkb[child.RowNum, child.ColNum] == null)
                    mtkb[child.RowNum, child.ColNum] = child;

                child.IsActived = Convert.ToBoolean(NavigationViewModel.Instance.mixTop.led[child.ColNum, child.RowNum].actived);
                child.Mode = NavigationViewModel.Instance.mixTop.led[child.ColNum, child.RowNum].mode;

                switch ((MT_MODE_CMD)child.Mode)
                {
                    case MT_MODE_CMD.NORMALLY:
                        child.LedColor = new SolidColorBrush(Color.FromRgb(
                                NavigationViewModel.Instance.mixTop.led[child.ColNum, child.RowNum].normally.r,
                                NavigationViewModel.Instance.mixTop.led[child.ColNum, child.RowNum].normally.g,
                                NavigationViewModel.Instance.mixTop.led[child.ColNum, child.RowNum].normally.b));
                        break;
                    case MT_MODE_CMD.BREATH:
                        child.LedColor = new SolidColorBrush(Color.FromRgb(
                                NavigationViewModel.Instance.mixTop.led[child.ColNum, child.RowNum].breath.r,
                                NavigationViewModel.Instance.mixTop.led[child.ColNum, child.RowNum].breath.g,
                                NavigationViewModel.Instance.mixTop.led[child.ColNum, child.RowNum].breath.b));
                        break;
                }
            }
            // Runs OPEN through the command rather than calling PageCmd_Execute directly; OPEN
            // starts the page thread the first time and enables the page.
            MixTopRegion = 1;
            PageCmd.Execute("OPEN");
        }
        #endregion


        #region Command
        /// <summary>
        /// PageCmd is never disabled; names are checked only by Enum.Parse.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        
        public override void PageCmd_Execute(object parameter)
        {
            // Names match regardless of case. A name not in MixTopPageCmd makes Enum.Parse throw,
            // and a non-string parameter fails the cast.
            switch ((MixTopPageCmd)Enum.Parse(typeof(MixTopPageCmd), (string)parameter, true))
            {
                case MixTopPageCmd.OPEN:
                    // The thread is created once, with argument 30, and kept; later OPENs only set
                    // mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    IsEnabled = true;
                    break;
                // NORMALLY and BREATH need a selected key. Each one loads that key's stored color
                // for the mode from led[colNum, rowNum], activates the key, binds it to the CurLed
                // properties, opens the same sub page and hides the selector. Example: BREATH on
                // row 1, column 4 shows led[4, 1].breath on the button.
                case MixTopPageCmd.NORMALLY:
                    curLed.Mode = 1;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[colNum, rowNum].normally.r,
                                                                        NavigationViewModel.Instance.mixTop.led[colNum, rowNum].normally.g,
                                                                        NavigationViewModel.Instance.mixTop.led[colNum, rowNum].normally.b));
                    curLed.IsActived = true;
                    CurLed_Binding();
                    CurPage = new Uri("/RenraDex;component/Keyboard/GD64SE/Mix_Top/Normally/MT_NormallyPage.xaml", UriKind.Relative);
                    SelectorVisible_Hidden();
                    break;
                case MixTopPageCmd.BREATH:
                    curLed.Mode = 2;
                    curLed.LedColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixTop.led[colNum, rowNum].breath.r,
                                                                        NavigationViewModel.Instance.mixTop.led[colNum, rowNum].breath.g,
                                                                        NavigationViewModel.Instance.mixTop.led[colNum, rowNum].breath.b));
                    curLed.IsActived = true;
                    CurLed_Binding();
                    CurPage = new Uri("/RenraDex;component/Keyboard/GD64SE/Mix_Top/Normally/MT_NormallyPage.xaml", UriKind.Relative);
                    SelectorVisible_Hidden();
                    break;
                // Creates no sub page and no binding: mode 3 and the active state are pushed
                // through CurLedMode and CurLedActiced so the region's buttons follow, then the
                // selector is closed by a direct call.
                case MixTopPageCmd.GRADIENT:
                    curLed.Mode = 3;
                    curLed.IsActived = true;

                    CurLedMode = curLed.Mode;
                    CurLedActiced = curLed.IsActived;
                    PageCmd_Execute("SELECTOR_RETURN");
                    break;
                case MixTopPageCmd.RESET:
                    // Set first, so the region's buttons go inactive and the read-once flag waits
                    // for PageThread_Proc; the selector then closes through the command.
                    CurLedReset = true;
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixTopPageCmd.SELECTOR_RETURN:
                    // Hides the selector and deselects the key without touching bindings; GRADIENT
                    // and RESET create none.
                    SelectorVisible_Hidden();
                    if (curLed != null)
                    {
                        curLed.IsChecked = false;
                        curLed = null;
                    }
                    break;
                // Only SUB_CLOSE_OVER clears CurPage; SUB_CLOSE is accepted and does nothing.
                case MixTopPageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    break;
                case MixTopPageCmd.SUB_CLOSE:
                    break;
            }
        }
        #endregion


        /// <summary>
        /// Both helpers assign only on a real change, so the SelectorVisible setter, which notifies
        /// every time, fires no extra PropertyChanged. Hidden only replaces Visible, so a Collapsed
        /// value would stay as it is.
        /// </summary>
        void SelectorVisible_Visible()
        {
            if (SelectorVisible != Visibility.Visible)
                SelectorVisible = Visibility.Visible;
        }
        void SelectorVisible_Hidden()
        {
            if (SelectorVisible == Visibility.Visible)
                SelectorVisible = Visibility.Hidden;
        }

        // 线程函数
        public override void PageThread_Proc()
        {
            // Runs only while a connection exists; a conn_index of -1 skips everything, including
            // advancing the buffer. Builds one record in row writeAddr of sendBuf.data: bytes 0
            // and 1 are 8, followed by the column, the row and MixTopRegion. Only the selected
            // key's model entry is updated here, even when the region spans a row or the whole
            // grid.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.mixTop.led[colNum, rowNum].actived = Convert.ToByte(CurLedActiced);
                NavigationViewModel.Instance.mixTop.led[colNum, rowNum].mode = CurLedMode;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = colNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = rowNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = MixTopRegion;

                // Reading CurLedReset clears it, so a reset goes out in one record only. The
                // selected key's model entry goes back to inactive, mode 1 and color 255,0,255 for
                // both modes, and byte 5 becomes 0xff. Bytes 6 to 9 are not written for this
                // record.
                if (CurLedReset == true)
                {
                    NavigationViewModel.Instance.mixTop.led[colNum, rowNum].actived = 0;
                    NavigationViewModel.Instance.mixTop.led[colNum, rowNum].mode = 0x01;
                    NavigationViewModel.Instance.mixTop.led[colNum, rowNum].normally.r = 255;
                    NavigationViewModel.Instance.mixTop.led[colNum, rowNum].normally.g = 0;
                    NavigationViewModel.Instance.mixTop.led[colNum, rowNum].normally.b = 255;
                    NavigationViewModel.Instance.mixTop.led[colNum, rowNum].breath.r = 255;
                    NavigationViewModel.Instance.mixTop.led[colNum, rowNum].breath.g = 0;
                    NavigationViewModel.Instance.mixTop.led[colNum, rowNum].breath.b = 255;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0xff;
                }
                else
                {
                    // Byte 5 carries the active flag as 1 or 0, and byte 6 carries the mode.
                    if (CurLedActiced == true)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0x01;
                    }
                    else
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 0x00;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = CurLedMode;

                    // CurLedColor is a WPF brush, so its Color is read on the UI thread through
                    // the dispatcher. Invoke waits until the read is done, so bytes 7 to 9 are
                    // filled before writeAddr moves. A null brush leaves those bytes and the model
                    // color unchanged. The color goes into the slot for the mode stored just
                    // above.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (CurLedColor != null)
                        {
                            switch((MT_MODE_CMD)NavigationViewModel.Instance.mixTop.led[colNum, rowNum].mode)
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

                // Moves to the next slot of the 512-row ring; for example, writeAddr 511 becomes
                // 512 and then wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 512;
            }
        }
    }
}
