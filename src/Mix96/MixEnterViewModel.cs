/*
 * Runs a keyboard lighting page: it gathers the page's key buttons into an 18-by-6 array plus one
 * whole-board button, and shows the shared per-key settings held in
 * NavigationViewModel.Instance.mixEnter on those buttons. Clicking a key selects it and records
 * its column and row, or 0xFF, 0xFF for the whole-board button. The LOCK, RESET, LAZER and RIPPLE
 * commands then work on that recorded position. Each edit is written to mixEnter first, then
 * queued as one fixed-layout row in the connected device's send ring (512 rows, writeAddr wraps),
 * and the affected buttons are reloaded from mixEnter. The lock, reset, save and import paths
 * lower MainWindowViewModel's EnabledLevel before they queue anything.
 */
using System;
using System.Windows;
using RenraDex.UserControl;
using RenraDex.Helpers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.Win32;
using static RenraDex.Keyboard.Mix96.ME_CustomViewModel;
using static RenraDex.Keyboard.Mix96.NavigationViewModel;
using static RenraDex.MainWindowViewModel;

namespace RenraDex.Keyboard.Mix96
{
    public class MixEnterViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the shared instance; the Instance getter creates it on first read, and
        /// the setter can replace it.
        /// </summary>
        private static MixEnterViewModel currInstance;
        public static MixEnterViewModel Instance
        {
            get
            {
                if (currInstance == null)
                {
                    // The assignment expression yields the new object, so the first caller gets
                    // the same instance that later callers will see.
                    return currInstance = new MixEnterViewModel();
                }
                else
                {
                    return currInstance;
                }
            }
            set { currInstance = value; }
        }

        /// <summary>
        /// Public, so an object built directly is a separate instance from the one Instance returns
        /// unless it is stored through the Instance setter.
        /// </summary>
        public MixEnterViewModel()
        {
            this.KeyCmd = new RelayCommand(KeyCmd_Execute);
            this.RecUpDown = new RelayCommand(RecUpDown_Execute);
            this.KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }

        /// <summary>
        /// Indexed [column, row] with 18 columns and 6 rows, rebuilt by LoadedCmd_Execute;
        /// positions with no button stay null, and every loop over it checks for that.
        /// </summary>
        public MixEnterButton[,] meb;
        /// <summary>
        /// Holds the one child with IsEntireButton set; ReloadKey fills it when called with 0xFF,
        /// 0xFF.
        /// </summary>
        public MixEnterButton enb;//entire button
        /// <summary>
        /// The last Common-style button clicked; IsCustomRGB and CustomColor read and write through
        /// it, so those properties need a key to be selected.
        /// </summary>
        public MixEnterButton curKey;
        /// <summary>
        /// Set together with curKeyColNum when a key is clicked; both are 0xFF when the whole-board
        /// button is selected.
        /// </summary>
        public byte curKeyRowNum;
        public byte curKeyColNum;

    #region Key Tips
        private RelayCommand recUpDown;
        public RelayCommand RecUpDown
        {
            get { return recUpDown; }
            set { recUpDown = value; }
        }
        public void RecUpDown_Execute(object parameter)
        {
            // When MixEnterEntire is off the tip state is left as it is; when it is on, the string
            // "entireBtnTip" shows the tip and any other value hides it.
            if (NavigationViewModel.Instance.MixEnterEntire == true)
            {
                if (parameter.ToString() == "entireBtnTip")
                {
                    IsEntireTipShow = true;
                }
                else
                {
                    IsEntireTipShow = false;
                }
            }
        }

        private RelayCommand keyUpDown;
        public RelayCommand KeyUpDown
        {
            get { return keyUpDown; }
            set { keyUpDown = value; }
        }
        /// <summary>
        /// The parameter is a comma-separated string. With a recording hook it holds
        /// "state,row,col": for example "1,3,7" gives state 1, row 3, column 7. Without a hook only
        /// its first field is read, as a tip name. Convert.ToByte throws on text that is not a
        /// number or is above 255.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            Hook hook = null;
            if (ME_CustomViewModel.Instance.hook != null)
            {
                hook = ME_CustomViewModel.Instance.hook;
            }

            // The split happens before the hook test because both branches read curArray[0].
            string curParam = parameter.ToString();
            string[] curArray = curParam.Split(',');
            if (hook != null)
            {
                byte state = Convert.ToByte(curArray[0]);
                byte RowNum = Convert.ToByte(curArray[1]);
                byte ColNum = Convert.ToByte(curArray[2]);
                // Each recorded step is type 0 with the time since the previous step from progTim,
                // stored at the FIFO's current write slot.
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = (ushort)hook.progTim.GetDelay();
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = RowNum;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = ColNum;
                hook.clickKeyboardFIFO.writeAddr++;
                // The write index wraps, so with MAX_PROG_STEP steps the slot after MAX_PROG_STEP
                // - 1 is 0.
                hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                // Returns so that a recorded press does not also change the tip on the custom
                // page.
                return;
            }
            // Uri equality compares the relative paths, so this branch runs only while the
            // ME_Custom sub-page is shown.
            if (CurPage == new Uri("UserControl/Mix96/ME_Custom.xaml", UriKind.Relative))
            {
                if (curArray[0] == "entireBtnTip")
                {
                    ME_CustomViewModel.Instance.IsTipShow = true;
                }
                else
                {
                    ME_CustomViewModel.Instance.IsTipShow = false;
                }
                return;
            }
        }
    #endregion

        /// <summary>
        /// Reads and writes devCfg directly. Setting the same value does nothing, and a new value
        /// bumps newTaskID once. No change notification is raised.
        /// </summary>
        public ushort MixEnterArgbSpeed
        {
            get { return NavigationViewModel.Instance.devCfg.meArgbSpeed; }
            set
            {
                if (NavigationViewModel.Instance.devCfg.meArgbSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meArgbSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        
        /// <summary>
        /// Works like MixEnterArgbSpeed, but on meSpreadSpeed.
        /// </summary>
        public ushort MixEnterSpreadSpeed
        {
            get { return NavigationViewModel.Instance.devCfg.meSpreadSpeed; }
            set
            {
                if (NavigationViewModel.Instance.devCfg.meSpreadSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meSpreadSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }

        private Thickness selectorLocation;
        public Thickness SelectorLocation
        {
            get { return selectorLocation; }
            set { selectorLocation = value; OnPropertyChanged("SelectorLocation"); }
        }

        /// <summary>
        /// Starts hidden; SelectorOpen and SelectorClose change it only when the value actually
        /// differs.
        /// </summary>
        private Visibility selectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get { return selectorVisible; }
            set { selectorVisible = value; OnPropertyChanged("SelectorVisible"); }
        }

        /// <summary>
        /// Shows curKey's flag as the byte 0 or 1, the form mixEnter stores. A written 2 is any
        /// non-zero byte, so it becomes true and reads back as 1.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return Convert.ToByte(Instance.curKey.IsCustomRGB); }
            set { Instance.curKey.IsCustomRGB = Convert.ToBoolean(value); }
        }
        /// <summary>
        /// Passes curKey's brush straight through; ME_Save copies its R, G and B bytes into
        /// mixEnter.
        /// </summary>
        public SolidColorBrush CustomColor
        {
            get { return Instance.curKey.CustomColor; }
            set { Instance.curKey.CustomColor = value; }
        }

        /// <summary>
        /// Set true by KeyCmd_Execute when the whole-board button is chosen and false for any other
        /// key.
        /// </summary>
        private bool isEntireSelected = false;
        public bool IsEntireSelected
        {
            get { return isEntireSelected; }
            set { isEntireSelected = value; OnPropertyChanged("IsEntireSelected"); }
        }

        private bool isEntireTipShow = false;
        public bool IsEntireTipShow
        {
            get { return isEntireTipShow; }
            set
            { isEntireTipShow = value; OnPropertyChanged("IsEntireTipShow"); }
        }

        /// <summary>
        /// Two fixed positions, left 513 and left 566, both at top 237. FnMargin and CtrlMargin
        /// always return opposite ones, so with FnCtrlSwap on Fn sits at 513 and Ctrl at 566, and
        /// with it off they trade places. Neither property raises a change notification.
        /// </summary>
        private Thickness fnMarginR709 = new Thickness(513, 237, 0, 0);
        private Thickness fnMarginR713 = new Thickness(566, 237, 0, 0);
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnCtrlSwap)
                {
                    return fnMarginR709;
                }
                else
                {
                    return fnMarginR713;
                }
            }
        }

        public Thickness CtrlMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnCtrlSwap)
                {
                    return fnMarginR713;
                }
                else
                {
                    return fnMarginR709;
                }
            }
        }

        /// <summary>
        /// The parameter must be the Grid of buttons, and every child must be a MixEnterButton,
        /// since a child of another type becomes null and IsEntireButton is then read from it.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            // A new array on each load, so buttons from an earlier load do not stay in it.
            meb = new MixEnterButton[18, 6];
            foreach (UIElement item in (parameter as Grid).Children)
            {
                MixEnterButton button = item as MixEnterButton;

                if (!button.IsEntireButton)
                {
                    // Column first, then row, matching mixEnter.key. A ColNum of 18 or more, or a
                    // RowNum of 6 or more, throws IndexOutOfRangeException.
                    meb[button.ColNum, button.RowNum] = button;
                }
                else
                {
                    // If several children are whole-board buttons, the last one in Children order
                    // is kept.
                    enb = button;
                }
            }

            // Without loaded settings the buttons keep whatever state the page gave them.
            if (NavigationViewModel.Instance.mixEnter != null)
            {
                ReloadAll();
            }

            PageCmd.Execute("Open");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Also runs through SUB_CLOSE_OVER with a null parameter. ProgFlagClear at the end
            // reads meb, so LoadedCmd_Execute must have run first.
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            if (CurPage != null)
            {
                CurPage = null;
            }
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
            ProgFlagClear();
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse(枚举类型，string值，是否忽略大小写）
            MixEnterPageCmd cmd = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd),
                                                              (string)parameter, true);
            // The parse ignores case, so "Open" matches OPEN; a string that names no member makes
            // Enum.Parse throw ArgumentException.
            switch (cmd)
            {
                case MixEnterPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixEnterPageCmd.LOCK:
                    // Uses the current key's position. With the whole-board button selected this
                    // is 0xFF, 0xFF, which is outside meb, so nothing is locked.
                    CanKeyLocked(curKeyColNum, curKeyRowNum);
                    // Re-enters this method so that locking also hides the selector and deselects
                    // the key.
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.SELECTOR_RETURN:
                    SelectorClose();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;
                case MixEnterPageCmd.RESET:
                    // Restores defaults for the selected key, or for the whole board when the
                    // position is 0xFF, 0xFF, then closes the selector the same way LOCK does.
                    SetFactoryModel(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.SINGLE:
                    // SINGLE and AREA change the sub-page and hide the selector but leave curKey
                    // selected.
                    CurPage = new Uri("UserControl/Mix96/SingleMode.xaml", UriKind.Relative);
                    SelectorClose();
                    break;
                case MixEnterPageCmd.AREA:
                    CurPage = new System.Uri("UserControl/Mix96/AreaMode.xaml", UriKind.Relative);
                    SelectorClose();
                    break;
                case MixEnterPageCmd.LAZER:
                    // Saves the mode, then reloads the selected position from mixEnter so the
                    // button shows the stored values. For the whole board, 0xFF, 0xFF makes
                    // ReloadKey refresh enb.
                    ME_Save(ME_MODE.LAZER);

                    if (Instance.curKey != null)
                    {
                        Instance.curKey.IsSelected = false;
                        Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                    }

                    SelectorClose();
                    break;
                case MixEnterPageCmd.RIPPLE:
                    // Same steps as LAZER, with the RIPPLE mode.
                    ME_Save(ME_MODE.RIPPLE);

                    if (Instance.curKey != null)
                    {
                        Instance.curKey.IsSelected = false;
                        Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                    }

                    SelectorClose();
                    break;
                case MixEnterPageCmd.PROG:
                    CurPage = new Uri("UserControl/Mix96/ME_Custom.xaml", UriKind.Relative);
                    SelectorClose();
                    break;
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    // Reuses the unload cleanup without the page being unloaded.
                    UnloadedCmd_Execute(null);
                    break;
                case MixEnterPageCmd.EXPORT:
                    SaveFileDialog sfd = new SaveFileDialog();
                    sfd.Filter = "Data File|*.data|All Files|*.*";
                    // Cancelling the dialog writes nothing.
                    if (sfd.ShowDialog() == true)
                    {
                        NavigationViewModel.Instance.MemToBinFile(MEM_NUM.ME_M1, true, sfd.FileName);
                    }
                    break;
                case MixEnterPageCmd.IMPORT:
                    // Lowered before the dialog opens. After a successful import with a
                    // connection, the level stays lowered here once the reload command is queued.
                    // Every other outcome raises it again, but only while it is below zero.
                    MainWindowViewModel.Instance.EnabledLevel--;

                    OpenFileDialog ofd = new OpenFileDialog();
                    ofd.Filter = "Data File|*.data|All Files|*.*";
                    if (ofd.ShowDialog() == true)
                    {
                        // Only a true result from BinFileToMem goes on to refresh the buttons from
                        // the loaded settings.
                        if (NavigationViewModel.Instance.BinFileToMem(MEM_NUM.ME_M1, ofd.FileName))
                        {
                            NavigationViewModel.Instance.MemToBinFile(MEM_NUM.ME_M1, false, null);
                            ReloadAll();
                            if (NavigationViewModel.Instance.conn_index != -1)
                            {
                                SendMixEnterReloadCmd();
                            }
                            else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel++;
                            }
                        }
                        else
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel++;
                            }
                        }
                    }
                    else
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel.Instance.EnabledLevel++;
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    #region 00_Button
        private RelayCommand keyCmd;
        public RelayCommand KeyCmd
        {
            get { return keyCmd; }
            set { keyCmd = value; }
        }
        public void KeyCmd_Execute(object parameter)
        {
            // Buttons in any other style ignore the click, so curKey and the selector stay as they
            // are.
            if ((parameter as MixEnterButton).CurStyle == MixEnterButtonStyle.Common)
            {
                if (curKey != null)
                {
                    // The value is read before ClearBinding, because clearing a binding returns
                    // the property to its unbound value. Reading first lets the previous key keep
                    // the value it showed.
                    bool curCustomRGB = Convert.ToBoolean(IsCustomRGB);
                    BindingOperations.ClearBinding(curKey, MixEnterButton.IsCustomRGBProperty);
                    curKey.IsCustomRGB = curCustomRGB;
                    BindingOperations.ClearBinding(curKey, MixEnterButton.CustomColorProperty);
                    curKey.CustomColor = CustomColor;
                }

                curKey = parameter as MixEnterButton;

                // The 0xFF, 0xFF pair is the whole-board marker that ReloadKey, CanKeyLocked,
                // SetFactoryModel and SendMEData test for.
                if (curKey.IsEntireButton)
                {
                    curKeyRowNum = 0xFF;
                    curKeyColNum = 0xFF;
                    IsEntireSelected = true;
                }
                else
                {
                    curKeyRowNum = curKey.RowNum;
                    curKeyColNum = curKey.ColNum;
                    IsEntireSelected = false;
                }
                // Runs on every Common click, including a click on the key that is already
                // selected.
                SelectorOpen();
            }
        }

        private void SelectorOpen()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        private void SelectorClose()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Clears the pressed state of every placed button; meb must already be filled by
        /// LoadedCmd_Execute.
        /// </summary>
        public void KeyDownClear()
        {
            for (int i = 0; i < 18; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    if (meb[i, j] != null)
                    {
                        meb[i, j].IsKeyDown = false;
                    }
                }
            }
        }
    #endregion
        
        /// <summary>
        /// Refreshes all 108 grid positions, skipping empty ones inside ReloadKey, then the
        /// whole-board button.
        /// </summary>
        private void ReloadAll()
        {
            for (int i = 0; i < 18; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    ReloadKey(i, j);
                }
            }
            ReloadKey(0xFF, 0xFF);
        }

        public void ReloadKey(int curCol, int curRow)
        {
            // Both values must be 0xFF to reach enb; any other pair indexes meb and mixEnter.key
            // directly, so it must lie within 18 by 6.
            if (curCol == 0xFF && curRow == 0xFF)
            {
                if ((enb != null) && (NavigationViewModel.Instance.mixEnter != null))
                {
                    // A stored flag of 1 sets true and 0 sets false; any other byte leaves the
                    // button's current flag unchanged.
                    if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 1)
                    {
                        enb.IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 0)
                    {
                        enb.IsCustomRGB = false;
                    }

                    enb.CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.entireR,
                                                                        NavigationViewModel.Instance.mixEnter.entireG,
                                                                        NavigationViewModel.Instance.mixEnter.entireB));
                    enb.Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.entireMode;
                }
                // enb.IsLocked永远为false，所以不判断加载。
            }
            else
            {
                if ((meb[curCol, curRow] != null) && (NavigationViewModel.Instance.mixEnter != null))
                {
                    // The same 0/1 rule applies to both locked and isCustomRGB; other values leave
                    // the button as it was.
                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 1)
                    {
                        meb[curCol, curRow].IsLocked = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 0)
                    {
                        meb[curCol, curRow].IsLocked = false;
                    }

                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 1)
                    {
                        meb[curCol, curRow].IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 0)
                    {
                        meb[curCol, curRow].IsCustomRGB = false;
                    }

                    // Color.FromRgb gives full opacity, so the factory values 255, 0, 255 show as
                    // opaque magenta.
                    meb[curCol, curRow].CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r,NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g,NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b));

                    meb[curCol, curRow].Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode;
                }
            }
        }

        /// <summary>
        /// Toggles the lock between 0 and 1 in memory and on the button, then queues
        /// CMD_SET_KEY_LOCK with the new value. With no connection (conn_index -1) or the whole
        /// board (0xFF, 0xFF) selected nothing changes.
        /// </summary>
        private void CanKeyLocked(byte colNum, byte rowNum)
        {
            if (NavigationViewModel.Instance.conn_index != -1 && (colNum != 0xFF || rowNum != 0xFF))
            {
                // Lowered only after the connection and position checks pass, so an ignored lock
                // leaves the level unchanged.
                MainWindowViewModel.Instance.EnabledLevel--;
                // A stored lock value other than 0 or 1 is left unchanged but is still sent below.
                if (NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].locked == 1)
                {
                    NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].locked = 0;
                    meb[colNum, rowNum].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].locked == 0)
                {
                    NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].locked = 1;
                    meb[colNum, rowNum].IsLocked = true;
                }

                //send lock cmd
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (byte)SEND.SEND_MARK_H] = (byte)MARK.MARK_H;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (byte)SEND.SEND_MARK_L] = (byte)MARK.MARK_L;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (byte)SEND.SEND_CMD] = (byte)CMD.CMD_SET_KEY_LOCK;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (byte)SEND.SEND_PHY_COL_NUM] = colNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (byte)SEND.SEND_PHY_ROW_NUM] = rowNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (byte)SEND.SEND_LOCK] = NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].locked;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Moves to the next of the 512 rows, wrapping from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        private void SetFactoryModel(byte colNum, byte rowNum)
        {
            // Without a connection nothing is reset and the level is not lowered.
            if (NavigationViewModel.Instance.conn_index == -1) return;
            MainWindowViewModel.Instance.EnabledLevel--;
            //设置全局设定
            if (colNum == 0xFF && rowNum == 0xFF)
            {
                // Whole-board defaults: mode 1, custom color off, color 255, 0, 255.
                NavigationViewModel.Instance.mixEnter.entireMode = 1;
                NavigationViewModel.Instance.mixEnter.entireCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.entireR = 255;
                NavigationViewModel.Instance.mixEnter.entireG = 0;
                NavigationViewModel.Instance.mixEnter.entireB = 255;
            }
            else//设置批次
            {
                // A single key gets the same defaults, and is also unlocked and given a new custom
                // program with rollDelay 200.
                NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].mode = 1;
                NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].isCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].r = 255;
                NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].g = 0;
                NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].b = 255;
                NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].custom = new ME_Custom();
                NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].custom.rollDelay = 200;
            }

            // Recounted after the reset, because the key may have been in mode 5, and its steps
            // must then drop out of the total.
            ushort addStep = GetAllStep();

            //send factory cmd
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (byte)SEND.SEND_ALL_STEP_L] = (byte)addStep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (byte)SEND.SEND_ALL_STEP_H] = (byte)(addStep >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (byte)SEND.SEND_MARK_H] = (byte)MARK.MARK_H;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (byte)SEND.SEND_MARK_L] = (byte)MARK.MARK_L;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (byte)SEND.SEND_CMD] = (byte)CMD.CMD_SET_MIX_ENTER_FACTORY;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (byte)SEND.SEND_PHY_COL_NUM] = colNum;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (byte)SEND.SEND_PHY_ROW_NUM] = rowNum;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            // Repaints the reset key, or enb for 0xFF, 0xFF, from the new values.
            ReloadKey(colNum, rowNum);
        }

        /// <summary>
        /// Adds up custom.step for every key in mode 5 and stores the sum in mixEnter.allStep. For
        /// example, two such keys with 10 and 25 steps give 35. A key in mode 5 must have a custom
        /// program. The ushort sum wraps past 65535 without error.
        /// </summary>
        public ushort GetAllStep()
        {
            ushort allStep = 0;
            for (int i = 0; i < 18; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[i, j].mode == 5)
                    {
                        allStep += NavigationViewModel.Instance.mixEnter.key[i, j].custom.step;
                    }
                }
            }
            NavigationViewModel.Instance.mixEnter.allStep = allStep;

            return allStep;
        }

        /// <summary>
        /// Hides the program marker on every placed button; meb must be filled first.
        /// </summary>
        public void ProgFlagClear()
        {
            for (int i = 0; i < 18; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    if (meb[i, j] != null)
                    {
                        meb[i, j].ProgFlagVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Shows a marker on each of the first step positions in mecKey. col[i] indexes meb's first
        /// dimension, so every position must lie within 18 by 6.
        /// </summary>
        public void ProgFlagInit(ME_Custom mecKey)
        {
            for (int i = 0; i < mecKey.step; i++)
            {
                byte col = mecKey.col[i];
                byte row = mecKey.row[i];

                if (meb[col, row] != null)
                {
                    meb[col, row].ProgFlagVisible = true;
                }
            }
        }

        /// <summary>
        /// Writes one row at fixed byte offsets 0 to 12, not through the SEND enum. It indexes
        /// fastConnList with conn_index directly, so callers must first check that conn_index is
        /// not -1, as ME_Save does. The parameters come row before column, but the row stores the
        /// column first, at offset 5.
        /// </summary>
        public void SendMEData(ME_MODE mode,
                               byte phy_row, byte phy_col,
                               PROG_CMD prog_cmd,
                               byte is_custom_rgb,
                               byte r, byte g, byte b)
        {
            // Recomputed on every send, so the total includes any mode change just written to
            // mixEnter.
            ushort allStep = Instance.GetAllStep();

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)MARK.MARK_H;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MARK.MARK_L;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            // Offsets 3 and 4 hold the step total, low byte then high byte.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
            // Bytes 5 and 6 carry the key position, or 0xFF,0xFF for the whole board. Byte 7 is
            // read from key only for a real key, because the 0xFF index would be out of range for
            // key; for the whole board it is 0.
            //send PHY_ROW PHY_COL TYPE
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            if (phy_col != 0xFF || phy_row != 0xFF)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[phy_col,phy_row].locked;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0;
            }
            // Offset 8 holds the mode's numeric value, offset 9 the 0/1 custom-color flag, and
            // offsets 10 to 12 the R, G and B bytes.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = is_custom_rgb;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = r;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = g;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = b;

            // Advances to the next of the 512 rows, wrapping to 0 after 511.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        public void ME_Save(ME_MODE mode)
        {
            // Without a connection nothing is saved, neither to mixEnter nor to the device.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                // MixEnterEntire picks the whole-board fields; otherwise the values go to the key
                // at the recorded position.
                if (NavigationViewModel.Instance.MixEnterEntire)
                {
                    NavigationViewModel.Instance.mixEnter.entireMode = (byte)mode;
                    // IsCustomRGB and CustomColor read through curKey, so a key must be selected
                    // before saving.
                    NavigationViewModel.Instance.mixEnter.entireCustomRGB = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.entireR = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.entireG = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.entireB = CustomColor.Color.B;
                }
                else
                {
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].mode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].isCustomRGB = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].r = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].g = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].b = CustomColor.Color.B;
                }
                // The row is passed before the column to match SendMEData's parameter order.
                SendMEData(mode, Instance.curKeyRowNum, Instance.curKeyColNum, PROG_CMD.PROG_SINGE_SET, IsCustomRGB, CustomColor.Color.R, CustomColor.Color.G, CustomColor.Color.B);
            }
        }

        /// <summary>
        /// Queues a row holding only the two marker bytes and CMD_ME_RELOAD. It uses conn_index
        /// directly, so a connection must exist, as IMPORT checks before calling it.
        /// </summary>
        private void SendMixEnterReloadCmd()
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (byte)SEND.SEND_MARK_H] = (byte)MARK.MARK_H;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (byte)SEND.SEND_MARK_L] = (byte)MARK.MARK_L;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (byte)SEND.SEND_CMD] = (byte)CMD.CMD_ME_RELOAD;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
