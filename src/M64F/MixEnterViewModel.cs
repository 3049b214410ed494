using System;
using System.Windows.Controls;
using System.Windows.Media;
using RenraDex.UserControl;
using System.Windows.Data;
using Microsoft.Win32;
using System.Windows;
using RenraDex.Keyboard.M64F;

namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// 混光的ViewModel
    /// </summary>
    public class MixEnterViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// 调出单例对象
        /// </summary>
        public static MixEnterViewModel Instance
        {
            get
            {
                // The instance is created on first access. The setter can replace it, and every
                // Instance reference then sees the new object.
                if (MixEnterModel == null)
                {
                    MixEnterModel = new MixEnterViewModel();
                }
                return MixEnterModel;
            }
            set
            {
                MixEnterModel = value;
            }
        }

        private static MixEnterViewModel MixEnterModel = null;

        private Visibility mSelectorVisible = Visibility.Hidden;

        /// <summary>
        /// 选中框可见性
        /// </summary>
        public Visibility SelectorVisible
        {
            get
            {
                return mSelectorVisible;
            }
            set
            {
                mSelectorVisible = value;
                OnPropertyChanged("SelectorVisible");
            }
        }

        private Thickness mSelectorLocation;

        /// <summary>
        /// 选中框坐标值
        /// </summary>
        public Thickness SelectorLocation
        {
            get
            {
                return mSelectorLocation;
            }
            set
            {
                mSelectorLocation = value;
                OnPropertyChanged("SelectorLocation");
            }
        }


        private Helpers.RelayCommand recUpDown;
        public Helpers.RelayCommand RecUpDown
        {
            get
            {
                return recUpDown;
            }
            set
            {
                recUpDown = value;
            }
        }
        public void RecUpDown_Execute(object parameter)
        {
            if (NavigationViewModel.Instance.MixEnterEntire == true)
            {
                // Parameter "2" shows the whole-board tip and any other value hides it. This only
                // applies while MixEnterEntire is set.
                if (parameter.ToString() == "2")
                {
                    IsEntireTipShow = true;
                }
                else
                {
                    IsEntireTipShow = false;
                }
            }
        }

        private Helpers.RelayCommand mKeyUpDown;

        public Helpers.RelayCommand KeyUpDown
        {
            get
            {
                return mKeyUpDown;
            }
            set
            {
                mKeyUpDown = value;
            }
        }
        public void KeyUpDown_Execute(object parameter)
        {

            // A recording hook from the custom page takes priority. While one exists, key presses
            // are recorded instead of updating the tip.
            Hook hook = null;
            if (ME_CustomViewModel.Instance.hook != null)
            {
                hook = ME_CustomViewModel.Instance.hook;
            }
            // The parameter must be "type,row,col", with each part a byte value. Convert.ToByte
            // throws on any part outside 0 to 255.
            string param = parameter.ToString();
            string[] arrayParam = param.Split(',');
            if (hook != null)
            {
                byte type = Convert.ToByte(arrayParam[0]);
                byte tempY = Convert.ToByte(arrayParam[1]);
                byte tempX = Convert.ToByte(arrayParam[2]);
                // Each recorded step is stored with the delay since the previous one, taken from
                // progTim, and with the row and column of the key.
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = (ushort)hook.progTim.GetDelay();
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = type;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = tempY;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = tempX;
                // The recording FIFO is a ring of MAX_PROG_STEP entries. Once full, the oldest
                // entry is overwritten.
                hook.clickKeyboardFIFO.writeAddr++;
                hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
            else
            {
                if (CurPage == new Uri("MixEnter/MixEnter_Custom.xaml", UriKind.Relative))
                {
                    // A type of "2" shows the tip and any other type hides it. This only happens
                    // while the custom page is open.
                    if (arrayParam[0] == "2")
                    {
                        ME_CustomViewModel.Instance.IsTipShow = true;
                    }
                    else
                    {
                        ME_CustomViewModel.Instance.IsTipShow = false;
                    }
                }
            }
        }


        public ushort MixEnterArgbSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.meArgbSpeed;
            }
            set
            {
                // A changed speed is written to devCfg and bumps newTaskID. Setting the same value
                // again does nothing.
                if (NavigationViewModel.Instance.devCfg.meArgbSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meArgbSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        public ushort MixEnterSpreadSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.meSpreadSpeed;
            }
            set
            {
                if (NavigationViewModel.Instance.devCfg.meSpreadSpeed != value)
                {
                    // This works the same way as MixEnterArgbSpeed. Only a real change bumps
                    // newTaskID.
                    NavigationViewModel.Instance.devCfg.meSpreadSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }

        /// <summary>
        /// This converts between the key's bool and the byte form used in the device data and the
        /// send buffer: 1 for custom RGB, 0 for default.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return Convert.ToByte(Instance.curKey.IsCustomRGB);
            }
            set
            {
                Instance.curKey.IsCustomRGB = Convert.ToBoolean(value);
            }
        }

        public SolidColorBrush CustomColor
        {
            get
            {
                return Instance.curKey.CustomColor;
            }

            set
            {
                Instance.curKey.CustomColor = value;
            }
        }


        private bool mIsEntireSelected;
        public bool IsEntireSelected
        {
            get
            {
                return mIsEntireSelected;
            }
            set
            {
                mIsEntireSelected = value;
                OnPropertyChanged("IsEntireSelected");
            }
        }

        private bool mIsEntireTipShow;
        public bool IsEntireTipShow
        {
            get
            {
                return mIsEntireTipShow;
            }
            set
            {
                mIsEntireTipShow = value;
                OnPropertyChanged("IsEntireTipShow");
            }
        }



        private Thickness FnConfigEntire = new Thickness(481, 182, 0, 0);
        private Thickness AltConfigEntire = new Thickness(528, 182, 0, 0);

        public Thickness FnMargin
        {
            get
            {
                // When FnAltSwap is set, Fn and Alt trade positions on the whole-board layout.
                if (NavigationViewModel.Instance.FnAltSwap == true)
                {
                    return FnConfigEntire;
                }
                else
                {
                    return AltConfigEntire;
                }
            }
        }

        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap == true)
                {
                    return AltConfigEntire;
                }
                else
                {
                    return FnConfigEntire;
                }
            }
        }


        #region  --页面字段和属性--
        /// <summary>
        /// 以二维数组的方式保存所有按键
        /// </summary>
        public MixEnterButton[,] meb;
        /// <summary>
        /// 引用【Enter全键】键帽
        /// </summary>
        public MixEnterButton enb;
        /// <summary>
        /// 点击到键盘里面的当前键
        /// </summary>
        public MixEnterButton curKey;
        public byte curKeyRowNum;
        public byte curKeyColNum;

        #endregion


        /// <summary>
        /// 构造函数体
        /// </summary>
        public MixEnterViewModel()
        {
            KeyCmd = new Helpers.RelayCommand(KeyCmd_Execute);

            RecUpDown = new Helpers.RelayCommand(RecUpDown_Execute);

            KeyUpDown = new Helpers.RelayCommand(KeyUpDown_Execute);

        }

        /// <summary>
        /// 页面加载：收集所有键帽
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Keys are stored column-first, as meb[col, row], in a 14 by 5 grid. Every loop and
            // lookup in this class indexes it in that order, and slots with no key cap stay null.
            meb = new MixEnterButton[14, 5];
            foreach (MixEnterButton btn in (parameter as Grid).Children)
            {
                if (btn.IsEntireButton == false)
                {
                    // Grid children are cast straight to MixEnterButton, so the grid passed in
                    // must hold only key caps. The single whole-board cap is kept apart in enb
                    // rather than placed in the grid.
                    meb[btn.ColNum, btn.RowNum] = btn;
                }
                else
                {
                    enb = btn;
                }
            }
            // The UI is only rebuilt from mixEnter when device data is already present. Otherwise
            // the caps keep the values they were created with.
            if (NavigationViewModel.Instance.mixEnter != null)
            {
                ReloadMEUI();
            }
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// 页面卸载
        /// </summary>
        /// <param name="parameter"></param>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // On unload, the selection and the selector are cleared and all programming flags are
            // hidden, so no stale markers remain the next time the page loads.
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            if (CurPage != null)
            {
                CurPage = null;
            }
            HideSelector();
            ProgFlagClear();
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// 执行混光页面命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // The command string is parsed case-insensitively into MixEnterPageCmd. A string that
            // names no member throws from Enum.Parse.
            MixEnterPageCmd cmd = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MixEnterPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixEnterPageCmd.LOCK:
                    // Lock and reset act on the stored current column and row. After running, both
                    // post a follow-up page command through PageCmd.
                    iFlipMELockState(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.SELECTOR_RETURN:
                    HideSelector();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;
                case MixEnterPageCmd.RESET:
                    iResetMEKey(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.SINGLE:
                    CurPage = new Uri("MixEnter/MixEnter_Single.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                case MixEnterPageCmd.AREA:
                    CurPage = new Uri("MixEnter/MixEnter_Area.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                case MixEnterPageCmd.LAZER:
                case MixEnterPageCmd.RIPPLE:
                    // Laser and ripple share one path, and only the saved mode differs. Afterwards
                    // the current key is deselected and redrawn from the saved data.
                    if (cmd == MixEnterPageCmd.LAZER)
                    {
                        ME_Save(MixEnterButton.ME_MODE.LAZER);
                    }
                    else
                    {
                        ME_Save(MixEnterButton.ME_MODE.RIPPLE);
                    }
                    if (Instance.curKey != null)
                    {
                        Instance.curKey.IsSelected = false;
                        Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                    }
                    HideSelector();
                    break;
                case MixEnterPageCmd.PROG:
                    CurPage = new Uri("MixEnter/MixEnter_Custom.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    // Closing a sub page runs the same cleanup as unloading this page.
                    UnloadedCmd_Execute(null);
                    break;
                case MixEnterPageCmd.EXPORT:
                    {
                        SaveFileDialog saveDialog = new SaveFileDialog();
                        saveDialog.Filter = "UNREADABLE_5";
                        if (saveDialog.ShowDialog() == true)
                        {
                            // The true flag together with a file name writes the ME_M1 memory
                            // block to the chosen file.
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.ME_M1, true, saveDialog.FileName);
                        }
                    }
                    break;
                case MixEnterPageCmd.IMPORT:
                    {
                        // EnabledLevel is lowered before the dialog opens. On every path that does
                        // not succeed, it is raised again, but only while it is below zero, so it
                        // never goes above its level before the import.
                        MainWindowViewModel.Instance.EnabledLevel -= 1;
                        OpenFileDialog openDialog = new OpenFileDialog();
                        openDialog.Filter = "UNREADABLE_5";
                        if (openDialog.ShowDialog() == true)
                        {
                            // On a successful import, the loaded memory is written out again, the
                            // caps are redrawn, and then, if a device is connected, a reset command
                            // is queued so that the device reloads its settings.
                            if (NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.ME_M1, openDialog.FileName))
                            {
                                NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.ME_M1, false, null);
                                ReloadMEUI();
                                if (NavigationViewModel.Instance.conn_index != -1)
                                {
                                    WriteNavigationMixEnter();
                                }
                                else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                {
                                    MainWindowViewModel.Instance.EnabledLevel += 1;
                                }
                            }
                            else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel += 1;
                            }
                        }
                        else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel.Instance.EnabledLevel += 1;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        private Helpers.RelayCommand iKeyCmd;
        /// <summary>
        /// 键帽单击事件
        /// </summary>
        public Helpers.RelayCommand KeyCmd
        {
            get
            {
                return iKeyCmd;
            }
            set
            {
                iKeyCmd = value;
            }
        }
        /// <summary>
        /// 执行键帽单击事件
        /// </summary>
        /// <param name="parameter"></param>
        public void KeyCmd_Execute(Object parameter)
        {
            if ((parameter as MixEnterButton).CurStyle == MixEnterButtonStyle.Common)
            {
                // Before the selection moves, the bindings on the old key are cleared and its
                // current values are written back as local values. This lets the old key keep its
                // colour and custom flag once IsCustomRGB and CustomColor start pointing at the
                // new key.
                if (curKey != null)
                {
                    var isCustomRGB = Convert.ToBoolean(IsCustomRGB);
                    var customColor = CustomColor;
                    BindingOperations.ClearBinding(this.curKey, MixEnterButton.IsCustomRGBProperty);
                    curKey.IsCustomRGB = isCustomRGB;
                    BindingOperations.ClearBinding(this.curKey, MixEnterButton.CustomColorProperty);
                    curKey.CustomColor = customColor;
                }

                this.curKey = parameter as MixEnterButton;
                if (curKey.IsEntireButton == true)
                {
                    // Row and column 255 are the sentinel for the whole-board cap. ReloadKey,
                    // iResetMEKey and SendMEData all test for 255,255 before they index the grid.
                    curKeyRowNum = 255;
                    curKeyColNum = 255;
                    IsEntireSelected = true;
                }
                else
                {
                    curKeyRowNum = curKey.RowNum;
                    curKeyColNum = curKey.ColNum;
                    IsEntireSelected = false;
                }

                ShowSelector();
            }
        }


        /// <summary>
        /// 选择框的显示状态
        /// </summary>
        void ShowSelector()
        {
            // The selector only changes when its visibility actually differs, which avoids change
            // notifications that would have no effect.
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        void HideSelector()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }


        /// <summary>
        /// 清除所有按键按下状态
        /// </summary>
        public void KeyDownClear()
        {
            // This clears the pressed state on every cap in the grid. Empty slots are skipped, and
            // the whole-board cap is not touched.
            for (int i = 0; i < 14; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    if (meb[i, j] != null)
                    {
                        meb[i, j].IsKeyDown = false;
                    }
                }
            }
        }

        /// <summary>
        /// 重新绘制混光页面
        /// </summary>
        void ReloadMEUI()
        {
            for (int i = 0; i < 14; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    ReloadKey(i, j);

                }
            }
            // The whole-board cap is redrawn last, through the 255,255 sentinel.
            ReloadKey(255, 255);
        }

        /// <summary>
        /// 重新绘制一个按键
        /// </summary>
        /// <param name="curCol"></param>
        /// <param name="curRow"></param>
        public void ReloadKey(int curCol, int curRow)
        {
            if (curCol == 255 && curRow == 255)
            {
                if (enb != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 1)
                    {
                        enb.IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 0)
                    {
                        enb.IsCustomRGB = false;
                    }
                    enb.CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.entireR, NavigationViewModel.Instance.mixEnter.entireG, NavigationViewModel.Instance.mixEnter.entireB));
                    enb.Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.entireMode;
                }
            }
            else
            {
                if (meb[curCol, curRow] != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    // Only 0 and 1 update IsLocked and IsCustomRGB. Other stored values leave the
                    // cap's previous state in place.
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
                    // The stored bytes are rebuilt into a new brush on each redraw.
                    meb[curCol, curRow].CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b));
                    // The stored mode byte is cast straight to ME_MODE, with no range check.
                    meb[curCol, curRow].Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode;
                }
            }
        }

        /// <summary>
        /// 翻转按键的锁定状态
        /// </summary>
        void iFlipMELockState(byte x, byte y)
        {
            // Nothing is changed or sent while no device is connected, which is marked by a
            // conn_index of -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel -= 1;    //1
                // Only stored values 0 and 1 are flipped. Any other value leaves the lock state
                // and the cap unchanged, but the record below is still queued.
                if (NavigationViewModel.Instance.mixEnter.key[x, y].locked == 1)
                {
                    NavigationViewModel.Instance.mixEnter.key[x, y].locked = 0;
                    meb[x, y].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.mixEnter.key[x, y].locked == 0)
                {
                    NavigationViewModel.Instance.mixEnter.key[x, y].locked = 1;
                    meb[x, y].IsLocked = true;
                }

                //当按下某个键帽需要锁定或解锁时，发送数据
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;     //8 表示发送给混光（是对客户机发信息）
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9; //9 表示自定义
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1; //1 表示按键锁定（cmd_0）
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = x;    //按键的逻辑列
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = y;    //按键的逻辑行
                // The new lock state is sent after the flip, so the device receives the value it
                // should now hold.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[x, y].locked;    //按键的锁定状态
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// 恢复按键默认
        /// </summary>
        void iResetMEKey(byte curX, byte curY)
        {
            if (NavigationViewModel.Instance.conn_index == -1) return;
            // EnabledLevel is lowered once for each command queued here. With a connection, reset
            // queues exactly one record.
            MainWindowViewModel.Instance.EnabledLevel -= 1;
            ushort allStep;
            if (curX == 255 && curY == 255)
            {
                // Defaults for the whole board are mode 1, custom RGB off, and the colour R 255, G
                // 0, B 255.
                NavigationViewModel.Instance.mixEnter.entireMode = 1;
                NavigationViewModel.Instance.mixEnter.entireCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.entireR = 255;
                NavigationViewModel.Instance.mixEnter.entireG = 0;
                NavigationViewModel.Instance.mixEnter.entireB = 255;
            }
            else
            {
                NavigationViewModel.Instance.mixEnter.key[curX, curY].mode = 1;
                NavigationViewModel.Instance.mixEnter.key[curX, curY].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[curX, curY].isCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.key[curX, curY].r = 255;
                NavigationViewModel.Instance.mixEnter.key[curX, curY].g = 0;
                NavigationViewModel.Instance.mixEnter.key[curX, curY].b = 255;
                // The key's custom sequence is replaced with a new ME_Custom, so any recorded
                // steps are dropped. The roll delay is then set to 200, and the step total sent
                // below is computed without them.
                NavigationViewModel.Instance.mixEnter.key[curX, curY].custom = new ME_Custom();
                NavigationViewModel.Instance.mixEnter.key[curX, curY].custom.rollDelay = 200;
            }
            allStep = GetAllStep();
            // The step total is packed little-endian in the same way as in SendMEData, with the
            // low byte in 3 and the high byte in 4.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;       //低字节
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);       //高字节
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;    //8 表示发送给混光（是对客户机发信息），这个命令不存进文件
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;    //9 表示自定义
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 2;    //2 表示按键的单刷和默认（cmd_0）
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = curX;    //按键的逻辑列
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = curY;    //按键的逻辑行
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            // The cap is redrawn from the data that was just reset, so the UI matches what was
            // sent.
            ReloadKey(curX, curY);
        }

        /// <summary>
        /// 获取所有按键步数总和
        /// </summary>
        public ushort GetAllStep()
        {
            // Only keys in mode 5 add their custom step count. The sum is held in a ushort, so a
            // total above 65535 wraps around.
            ushort temp = 0;

            for (int j = 0; j < 5; j++)
            {
                for (int i = 0; i < 14; i++)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[i, j].mode == 5)
                    {
                        temp += NavigationViewModel.Instance.mixEnter.key[i, j].custom.step;
                    }
                }
            }

            // The total is cached in mixEnter.allStep as well as returned, so callers and the
            // stored data see the same value.
            NavigationViewModel.Instance.mixEnter.allStep = temp;
            return temp;
        }

        #region  -- 混光页面命令 --
        /// <summary>
        /// 混光界面模式
        /// </summary>
        public enum MixEnterPageCmd
        {
            /// <summary>
            /// 界面开启
            /// </summary>
            OPEN,
            /// <summary>
            /// 锁定
            /// </summary>
            LOCK,
            /// <summary>
            /// 选择框复原
            /// </summary>
            SELECTOR_RETURN,
            /// <summary>
            /// 恢复默认
            /// </summary>
            RESET,
            /// <summary>
            /// 单刷
            /// </summary>
            SINGLE,
            /// <summary>
            /// 区域
            /// </summary>
            AREA,
            /// <summary>
            /// 激光
            /// </summary>
            LAZER,
            /// <summary>
            /// 波纹
            /// </summary>
            RIPPLE,
            /// <summary>
            /// 编程
            /// </summary>
            PROG,
            /// <summary>
            /// 关闭子界面
            /// </summary>
            SUB_CLOSE,
            /// <summary>
            /// 子界面关闭完成
            /// </summary>
            SUB_CLOSE_OVER,
            /// <summary>
            /// 导出
            /// </summary>
            EXPORT,
            /// <summary>
            /// 导入
            /// </summary>
            IMPORT,
        }
        #endregion

        /// <summary>
        /// 清除编程标志
        /// </summary>
        public void ProgFlagClear()
        {
            for (int i = 0; i < 14; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    if (meb[i, j] != null)
                    {
                        meb[i, j].ProgFlagVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// 初始化编程标志
        /// </summary>
        public void ProgFlagInit(ME_Custom mecKey)
        {
            // Only the first step entries of col and row are used. Each pair marks one cap, and
            // empty grid slots are skipped.
            for (int k = 0; k < mecKey.step; k++)
            {
                // Recorded entries are read as column then row, which matches the meb[col, row]
                // order.
                int x = mecKey.col[k];
                int y = mecKey.row[k];
                if (meb[x, y] != null)
                {
                    meb[x, y].ProgFlagVisible = true;
                }
            }
        }


        /// <summary>
        /// The member order matters here. SendMEData casts these values to a byte for the command
        /// field, so PROG_SINGE_SET is sent as 0.
        /// </summary>
        public enum PROG_CMD
        {
            /// <summary>
            /// 单刷
            /// </summary>
            PROG_SINGE_SET,
            /// <summary>
            /// 全键写入
            /// </summary>
            PROG_ALL_SET,
            /// <summary>
            /// 解锁按键
            /// </summary>
            PROG_UNLOCK,
            /// <summary>
            /// 锁定按键
            /// </summary>
            PROG_LOCK,
        }


        /// <summary>
        /// 发送指定ME按键的所有数据（单刷 自定义 锁定）
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="phy_row"></param>
        /// <param name="phy_col"></param>
        /// <param name="prog_cmd"></param>
        /// <param name="is_custom_rgb"></param>
        /// <param name="r"></param>
        /// <param name="g"></param>
        /// <param name="b"></param>
        public void SendMEData(MixEnterButton.ME_MODE mode, byte phy_row, byte phy_col,
            PROG_CMD prog_cmd, byte is_custom_rgb, byte r, byte g, byte b)
        {
            ushort allStep;

            #region -- 编程命令 --
            // GetAllStep is called here so that allStep in mixEnter is refreshed before the total
            // is packed into the record.
            allStep = Instance.GetAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;                  //8 表示发送给混光（是对客户机发信息）
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;                  //9 表示自定义
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;    //编程命令
            // The total step count goes out little-endian, in two bytes. For example, 300 steps is
            // sent as 0x2C in byte 3 and 0x01 in byte 4.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;      //低字节
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);               //高字节
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;         //按键的物理列
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;         //按键的物理行

            // Byte 7, the lock state, is only filled in for a single key. With the 255,255
            // sentinel, reading mixEnter.key[255, 255] would fall outside the key array.
            if (!(phy_col == 255 && phy_row == 255))
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked;   //按键的锁定状态
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)mode;    //当前按键的模式
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = is_custom_rgb;  //判断该模式参数下的 RGB 是自定义还是默认
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = r;   //当前RGB（红）
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = g; //当前RGB（绿）
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = b;  //当前RGB（蓝）
            // sendBuf is a 512-entry ring. writeAddr moves on one record per command and wraps
            // from 511 back to 0. Each record's bytes must be written before this increment.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            #endregion
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        /// <param name="mode"></param>
        public void ME_Save(MixEnterButton.ME_MODE mode)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // One EnabledLevel step is taken for the single command queued by this save.
                MainWindowViewModel.Instance.EnabledLevel -= 1;    //1

                // Whether the whole board or a single key is saved depends on MixEnterEntire in
                // NavigationViewModel, not on IsEntireSelected in this class.
                if (NavigationViewModel.Instance.MixEnterEntire == true)    //--选中了Enter全键--
                {
                    #region --保存配置到数组--  
                    NavigationViewModel.Instance.mixEnter.entireMode = (byte)mode;//定值验证
                    NavigationViewModel.Instance.mixEnter.entireCustomRGB = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.entireR = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.entireG = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.entireB = CustomColor.Color.B;
                    #endregion

                    #region  --编程数据--
                    // For the whole board, curKeyRowNum and curKeyColNum hold the 255,255 sentinel
                    // set in KeyCmd_Execute, so SendMEData leaves out the lock byte.
                    SendMEData(mode, Instance.curKeyRowNum, Instance.curKeyColNum, PROG_CMD.PROG_SINGE_SET, IsCustomRGB, CustomColor.Color.R, CustomColor.Color.G, CustomColor.Color.B);
                    #endregion
                }
                else//--没有选中Enter全键--
                {
                    #region --保存配置到数组--  
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].mode = (byte)mode;    //定值验证
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].isCustomRGB = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].r = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].g = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].b = CustomColor.Color.B;
                    #endregion

                    #region  --编程数据--
                    SendMEData(mode, Instance.curKeyRowNum, Instance.curKeyColNum, PROG_CMD.PROG_SINGE_SET, IsCustomRGB, CustomColor.Color.R, CustomColor.Color.G, CustomColor.Color.B);
                    #endregion
                }
            }
        }

        /// <summary>
        /// 重置文件，发送指令到客户机的mixEnter.bin
        /// </summary>
        void WriteNavigationMixEnter()
        {
            // Command 5 carries no key or step data, so only bytes 0 to 2 are set.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;   //8表示发送给混光（是对客户机发信息）
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;   //9 表示自定义
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 5;   //5 表示需要复位

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

        }
    }


}
