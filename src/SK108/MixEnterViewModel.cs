/*
 * Backs the mix-enter lighting editor: a grid of up to 21 columns by 6 rows of MixEnterButton
 * controls plus one whole-board button. On load the buttons are indexed into meb and enb, and each
 * is redrawn from NavigationViewModel.Instance.mixEnter. A click makes a button curKey and shows
 * the selector; page commands then switch sub-pages or lock, reset or save that key. Lock, reset
 * and save each change mixEnter first, then write one report into the connected device's send
 * buffer and advance its write index modulo 512. The pair 255,255 stands for the whole-board
 * button.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK108
{
    public class MixEnterViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on first read of Instance and replaceable through the setter; ME_SingleViewModel
        /// and the methods here reach the shared state through it.
        /// </summary>
        static MixEnterViewModel _instance;
        public static MixEnterViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MixEnterViewModel();
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Starts hidden; SelectorShow and SelectorHidden change it only when needed.
        /// </summary>
        Visibility _selectorVisible = Visibility.Hidden;

        /// <summary>
        /// Two fixed positions that FnMargin and AltMargin hand out in an order set by the ROM
        /// version.
        /// </summary>
        Thickness _fnMargin = new Thickness(481, 182, 0, 0);
        Thickness _altMargin = new Thickness(528, 182, 0, 0);

        /// <summary>
        /// Each command just forwards its parameter to the matching _Execute method below.
        /// </summary>
        public MixEnterViewModel()
        {
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            RecUpDown = new RelayCommand(RecUpDown_Execute);
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }
        RelayCommand _recupdn;
        public RelayCommand RecUpDown
        {
            get { return _recupdn; }
            set { _recupdn = value; }
        }
        /// <summary>
        /// Acts only while NavigationViewModel.Instance.MixEnterEntire is set: a parameter whose
        /// text is "3" shows the whole-board tip and any other text hides it; otherwise the tip
        /// keeps its current state. The parameter must not be null, since ToString is called on it.
        /// </summary>
        public void RecUpDown_Execute(object parameter)
        {
            if (NavigationViewModel.Instance.MixEnterEntire)
            {
                if (parameter.ToString() == "3")
                {
                    IsEntireTipShow = true;
                }
                else
                {
                    IsEntireTipShow = false;
                }
            }
        }
        RelayCommand _keyupdn;
        public RelayCommand KeyUpDown
        {
            get { return _keyupdn; }
            set { _keyupdn = value; }
        }
        /// <summary>
        /// The parameter's text is split on commas into state, row and column, in that order; for
        /// example "1,2,5" gives state 1, row 2, column 5. When ME_CustomViewModel.Instance holds a
        /// hook, the event is appended to that hook's click FIFO. Otherwise, and only while the
        /// custom-program page is shown, a state of "3" shows its tip and any other state hides it.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            Hook targetHook = null;
            if (ME_CustomViewModel.Instance.hook != null)
            {
                targetHook = ME_CustomViewModel.Instance.hook;
            }
            string[] lightenDatas = parameter.ToString().Split(',');
            if (targetHook != null)
            {
                // Each field must be a whole number from 0 to 255, and there must be at least
                // three fields, or Convert.ToByte or the array index throws.
                byte state = Convert.ToByte(lightenDatas[0]);
                byte row = Convert.ToByte(lightenDatas[1]);
                byte col = Convert.ToByte(lightenDatas[2]);

                ////编程区正在进行联动
                targetHook.clickKeyboardFIFO.data[targetHook.clickKeyboardFIFO.writeAddr].type = (byte)KeyMsgType.NORMAL;
                // Each entry records the hook's program-timer delay at the moment of the event,
                // cast to ushort.
                targetHook.clickKeyboardFIFO.data[targetHook.clickKeyboardFIFO.writeAddr].delay = (ushort)targetHook.progTim.GetDelay();
                targetHook.clickKeyboardFIFO.data[targetHook.clickKeyboardFIFO.writeAddr].state = state;
                targetHook.clickKeyboardFIFO.data[targetHook.clickKeyboardFIFO.writeAddr].row = row;
                targetHook.clickKeyboardFIFO.data[targetHook.clickKeyboardFIFO.writeAddr].col = col;
                // The write index wraps at MAX_PROG_STEP, so the FIFO is circular: index
                // MAX_PROG_STEP - 1 steps back to 0, and the oldest entries are overwritten in
                // order.
                targetHook.clickKeyboardFIFO.writeAddr++;
                targetHook.clickKeyboardFIFO.writeAddr %= targetHook.MAX_PROG_STEP;
            }
            else
            {
                // Uri equality on relative URIs compares their text, so this matches the value the
                // PROG page command assigns.
                if (CurPage == new Uri("ME/ME_Custom.xaml", UriKind.Relative))
                {
                    if (lightenDatas[0] == "3")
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
        //当前按键ARGB自动变化速度
        public UInt16 MixEnterArgbSpeed
        {
            // Read and written straight through the device config. Only a changed value is stored
            // and bumps newTaskID, so setting the same speed again does nothing.
            get
            {
                return NavigationViewModel.Instance.devCfg.meArgbSpeed;
            }
            set
            {
                if (NavigationViewModel.Instance.devCfg.meArgbSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meArgbSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        //酷彩按键扩散速度
        public UInt16 MixEnterSpreadSpeed
        {
            // Same rule as MixEnterArgbSpeed: only a changed spread speed is stored and bumps
            // newTaskID.
            get
            {
                return NavigationViewModel.Instance.devCfg.meSpreadSpeed;
            }
            set
            {
                if (NavigationViewModel.Instance.devCfg.meSpreadSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meSpreadSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        Thickness _selectorlocation = new Thickness();
        /// <summary>
        /// Raises change notification on every set, even when the value is unchanged.
        /// </summary>
        public Thickness SelectorLocation
        {
            set
            {
                _selectorlocation = value;
                OnPropertyChanged("SelectorLocation");
            }
            get
            {
                return _selectorlocation;
            }
        }
        public Visibility SelectorVisible
        {
            set
            {
                _selectorVisible = value;
                OnPropertyChanged("SelectorVisible");
            }
            get
            {
                return _selectorVisible;
            }
        }
        /// <summary>
        /// Presents the current key's bool flag as a byte, 1 for true and 0 for false, to match the
        /// byte fields in mixEnter; setting any non-zero byte makes it true. Both accessors go
        /// through Instance.curKey, so a key must have been picked first.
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
        /// <summary>
        /// Reads and writes the brush on Instance.curKey; ME_Save takes the R, G and B bytes it
        /// stores and sends from this brush's Color.
        /// </summary>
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
        bool _issentireselected = false;
        /// <summary>
        /// Set by KeyCmd_Execute: true when the picked button is the whole-board button, false for
        /// a grid key.
        /// </summary>
        public bool IsEntireSelected
        {
            get { return _issentireselected; }
            set
            {
                _issentireselected = value;
                OnPropertyChanged("IsEntireSelected");
            }
        }
        bool _isentireTipShow = false;
        /// <summary>
        /// Set by RecUpDown_Execute while whole-board mode is on.
        /// </summary>
        public bool IsEntireTipShow
        {
            get { return _isentireTipShow; }
            set
            {
                _isentireTipShow = value;
                OnPropertyChanged("IsEntireTipShow");
            }
        }
        /// <summary>
        /// Re-evaluated on every read, with no change notification. When the last character of
        /// RomVer is "3", Fn gets the first stored position and Alt the second; for any other last
        /// character they swap, so FnMargin and AltMargin always differ. RomVer must be non-empty,
        /// since Substring(Length - 1, 1) throws on an empty string.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "3")
                {
                    return _fnMargin;
                }
                else
                {
                    return _altMargin;
                }
            }
        }
        /// <summary>
        /// Mirror of FnMargin: returns whichever of the two positions FnMargin does not.
        /// </summary>
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "3")
                {
                    return _altMargin;
                }
                else
                {
                    return _fnMargin;
                }
            }
        }

        //按键实体
        public MixEnterButton[,] meb;
        /// <summary>
        /// The whole-board button, found at load; it has no slot in meb.
        /// </summary>
        public MixEnterButton enb;
        /// <summary>
        /// The last Common-style button clicked. It stays set after deselection and unload, so
        /// later saves still target it.
        /// </summary>
        public MixEnterButton curKey;
        /// <summary>
        /// Grid coordinates of curKey, or 255 for both when curKey is the whole-board button.
        /// </summary>
        public byte curKeyRowNum;
        public byte curKeyColNum;

        public override void LoadedCmd_Execute(object parameter)
        {
            // A new 21 by 6 array is built on each load, indexed [column, row]. Slots that no
            // child fills stay null, and the loops and ReloadKey skip them.
            meb = new MixEnterButton[21, 6];
            // Every child of the Grid parameter is cast to MixEnterButton, so any other child type
            // throws. If two buttons share a column and row, the later one stays in meb; if there
            // is more than one whole-board button, the last one wins.
            foreach (MixEnterButton item in ((Grid)parameter).Children)
            {
                if (!item.IsEntireButton)
                {
                    meb[item.ColNum, item.RowNum] = item;
                }
                else
                {
                    enb = item;
                }
            }

            // With no stored config loaded, the buttons keep whatever state they already have.
            if (NavigationViewModel.Instance.mixEnter != null)
            {
                ReloadAllKey();
            }
            //加载页面
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Clears the visible editing state: deselects curKey, drops the sub-page, hides the
        /// selector and hides every program marker. curKey and its coordinates are kept. meb must
        /// already exist, so this has to follow LoadedCmd_Execute; SUB_CLOSE_OVER also calls it
        /// with a null parameter.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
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
            //清除报点信号
            ProgFlagClear();
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MixEnterPageCmd member, in any letter case,
            // or the cast or Enum.Parse throws. CLOSE and SUB_CLOSE do nothing.
            MixEnterPageCmd result = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (string)parameter, true);
            switch (result)
            {
                case MixEnterPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixEnterPageCmd.CLOSE:
                    break;
                case MixEnterPageCmd.LOCK:
                    // LOCK and RESET act on curKey's stored coordinates, then reuse
                    // SELECTOR_RETURN to hide the selector and deselect the key.
                    Lock(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute(MixEnterPageCmd.SELECTOR_RETURN.ToString());
                    break;
                case MixEnterPageCmd.SELECTOR_RETURN:
                    //隐藏选择框
                    SelectorHidden();
                    //取消当前按键选择
                    if (curKey != null)
                        curKey.IsSelected = false;
                    break;
                case MixEnterPageCmd.RESET:
                    Reset(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute(MixEnterPageCmd.SELECTOR_RETURN.ToString());
                    break;
                case MixEnterPageCmd.SUB_CLOSE:
                    break;
                //关闭功能区
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    // Reuses the unload routine to clear the selection, sub-page, selector and
                    // program markers.
                    UnloadedCmd_Execute(null);
                    break;
                //跳转单键
                case MixEnterPageCmd.SINGLE:
                    // SINGLE, AREA and PROG only switch the sub-page and hide the selector; curKey
                    // stays selected so the sub-page can act on it.
                    CurPage = new Uri("ME/ME_Single.xaml", UriKind.Relative);

                    //隐藏选择框
                    SelectorHidden();
                    break;
                //跳转区域
                case MixEnterPageCmd.AREA:
                    CurPage = new Uri("ME/ME_Area.xaml", UriKind.Relative);

                    //隐藏选择框
                    SelectorHidden();
                    break;
                //跳转聚光灯设置
                case MixEnterPageCmd.LAZER:
                    // LAZER and RIPPLE save straight away with no sub-page, then deselect and
                    // redraw the key from the config just written, as ME_SingleViewModel's SAVE
                    // does for single mode.
                    ME_Save(MixEnterButton.ME_MODE.LAZER);
                    if (Instance.curKey != null)
                    {
                        Instance.curKey.IsSelected = false;
                        Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                    }

                    //隐藏选择框
                    SelectorHidden();
                    break;
                //水波模式
                case MixEnterPageCmd.RIPPLE:
                    ME_Save(MixEnterButton.ME_MODE.RIPPLE);
                    if (Instance.curKey != null)
                    {
                        Instance.curKey.IsSelected = false;
                        Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                    }

                    //隐藏选择框
                    SelectorHidden();
                    break;
                //跳转编程
                case MixEnterPageCmd.PROG:
                    CurPage = new Uri("ME/ME_Custom.xaml", UriKind.Relative);

                    //隐藏选择框
                    SelectorHidden();
                    break;
                default:
                    break;
            }
        }
        RelayCommand _keyCmd;
        public RelayCommand KeyCmd
        {
            get { return _keyCmd; }
            set { _keyCmd = value; }
        }
        /// <summary>
        /// Only Common-style buttons can be picked; any other style ignores the click.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            //设置当前按键
            if ((parameter as MixEnterButton).CurStyle == MixEnterButtonStyle.Common)
            {
                // Before curKey moves, the old button's custom-RGB flag and colour are read, their
                // bindings are cleared, and the values are set back as plain local values. The old
                // button therefore keeps what it showed instead of following its former bindings.
                // The reads go through the IsCustomRGB and CustomColor properties, which still
                // point at the old curKey because it is replaced only below.
                if (curKey != null)
                {
                    var isCustomRGB = Convert.ToBoolean(IsCustomRGB);
                    var customColor = CustomColor;
                    BindingOperations.ClearBinding(curKey, MixEnterButton.IsCustomRGBProperty);
                    curKey.IsCustomRGB = isCustomRGB;

                    BindingOperations.ClearBinding(curKey, MixEnterButton.CustomColorProperty);
                    curKey.CustomColor = customColor;
                }

                curKey = (parameter as MixEnterButton);
                if (curKey.IsEntireButton)
                {
                    // The whole-board button has no grid slot, so 255 in both coordinates marks
                    // it; ReloadKey, Reset and ME_Save test for that pair.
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


                //显示选择框   
                SelectorShow();
            }
        }
        /// <summary>
        /// Assigns only on a change, so no extra notification is raised.
        /// </summary>
        void SelectorShow()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        /// <summary>
        /// Hides the selector only when it is Visible; in any other state it is left alone.
        /// </summary>
        void SelectorHidden()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Clears the pressed flag on every grid button; the whole-board button is not in meb and
        /// is left as is.
        /// </summary>
        public void KeyDownClear()
        {
            for (int j = 0; j < 21; j++)    //清空
            {
                for (int i = 0; i < 6; i++)
                {
                    if (meb[j, i] != null)
                        meb[j, i].IsKeyDown = false;
                }
            }
        }
        //加载信号量
        void ReloadAllKey()
        {
            // Visits all 126 grid slots, then the pair 255,255 so that enb is refreshed too.
            for (int j = 0; j < 21; j++)
            {
                for (int i = 0; i < 6; i++)
                {
                    ReloadKey(j, i);
                }
            }
            ReloadKey(255, 255);
        }
        //加载单键信号量
        public void ReloadKey(int curCol, int curRow)
        {
            // Copies the stored config for one slot onto its button, and does nothing when the
            // button slot is empty or mixEnter is null. Flag bytes map 1 to true and 0 to false;
            // any other value leaves the button's flag unchanged. Example: key[3,2] with locked 1
            // and isCustomRGB 0 leaves meb[3,2] locked and not custom RGB.
            if (curCol == 255 && curRow == 255)
            {
                if (enb != null)
                {
                    if (NavigationViewModel.Instance.mixEnter != null)
                    {
                        if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 1)
                            enb.IsCustomRGB = true;
                        else if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 0)
                            enb.IsCustomRGB = false;
                        // A new brush is built from the stored bytes on each reload, and the
                        // stored mode byte is cast straight to ME_MODE.
                        enb.CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.entireR, NavigationViewModel.Instance.mixEnter.entireG, NavigationViewModel.Instance.mixEnter.entireB));
                        enb.Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.entireMode;
                    }
                }
            }
            else
            {
                if (meb[curCol, curRow] != null)
                {
                    if (NavigationViewModel.Instance.mixEnter != null)
                    {
                        if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 1)
                            meb[curCol, curRow].IsLocked = true;
                        else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 0)
                            meb[curCol, curRow].IsLocked = false;
                        if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 1)
                            meb[curCol, curRow].IsCustomRGB = true;
                        else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 0)
                            meb[curCol, curRow].IsCustomRGB = false;
                        meb[curCol, curRow].CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b));
                        meb[curCol, curRow].Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode;
                    }
                }
            }
        }
        //切换锁住状态
        void Lock(byte curCol, byte curRow)
        {
            // Needs a connection (conn_index not -1). Flips the stored lock byte between 1 and 0
            // and mirrors it on the button; a byte that is neither keeps its value but is still
            // sent.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Each queued report here first lowers MainWindowViewModel.Instance.EnabledLevel
                // by one.
                MainWindowViewModel.Instance.EnabledLevel--;
                if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 1)
                {
                    NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked = 0;
                    meb[curCol, curRow].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 0)
                {
                    NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked = 1;
                    meb[curCol, curRow].IsLocked = true;
                }
                //改变指定状态
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = HID_BufferSendReportCmdMode.CYG_TRC_SET_KEY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MixEnterSetCmdMode.MIX;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)MixEnterMixSetCmdMode.KEY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = curCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = curRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked;

                // Advance the shared write index and wrap it at 512, so slot 511 is followed by
                // slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Restores a key, or the whole board at 255,255, to single mode with colour 255,0,255,
        /// unlocked, and an empty custom program with rollDelay 200.
        /// </summary>
        void Reset(byte curCol, byte curRow)
        {
            // Returns before changing anything when no device is connected.
            if (NavigationViewModel.Instance.conn_index == -1) return;
            MainWindowViewModel.Instance.EnabledLevel--;
            // For the whole-board pair only the entire* fields change; no key entry is touched.
            if (curCol == 255 && curRow == 255)
            {
                NavigationViewModel.Instance.mixEnter.entireMode = (byte)MixEnterButton.ME_MODE.SINGLE;
                NavigationViewModel.Instance.mixEnter.entireCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.entireR = 255;
                NavigationViewModel.Instance.mixEnter.entireG = 0;
                NavigationViewModel.Instance.mixEnter.entireB = 255;
            }
            else
            {
                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode = (byte)MixEnterButton.ME_MODE.SINGLE;
                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r = 255;
                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g = 0;
                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b = 255;
                // A fresh ME_Custom replaces the key's program before its rollDelay is set.
                // Because the mode is already SINGLE, GetAllStep below leaves this key out of the
                // total.
                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].custom = new ME_Custom();
                NavigationViewModel.Instance.mixEnter.key[curCol, curRow].custom.rollDelay = 200;
            }

            // Sent low byte first in bytes 3 and 4: a total of 300 (0x012C) gives byte 3 = 44
            // (0x2C) and byte 4 = 1.
            UInt16 allStep = GetAllStep();

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);

            // A RESET report carries only the command, sub-command, step total and position; bytes
            // 7 onward are not written.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = HID_BufferSendReportCmdMode.CYG_TRC_SET_KEY;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MixEnterSetCmdMode.MIX;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)MixEnterMixSetCmdMode.RESET;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = curCol;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = curRow;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            //加载单件信号量
            ReloadKey(curCol, curRow);
        }

        /// <summary>
        /// Sums custom.step over every grid key whose mode is CUSTOM, stores the sum in
        /// mixEnter.allStep and returns it; the whole-board fields are not counted. Example: CUSTOM
        /// keys with 10 and 25 steps give 35, and a key with steps in any other mode adds nothing.
        /// In an unchecked context the UInt16 sum wraps past 65535.
        /// </summary>
        public UInt16 GetAllStep()
        {
            UInt16 result = 0;
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 21; j++)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[j, i].mode == (byte)MixEnterButton.ME_MODE.CUSTOM)
                    {
                        result += NavigationViewModel.Instance.mixEnter.key[j, i].custom.step;
                    }
                }
            }
            NavigationViewModel.Instance.mixEnter.allStep = result;
            return result;
        }
        /// <summary>
        /// Hides the program marker on every grid button that exists.
        /// </summary>
        public void ProgFlagClear()
        {
            for (int j = 0; j < 21; j++)    //清空
            {
                for (int i = 0; i < 6; i++)
                {
                    if (meb[j, i] != null)
                        meb[j, i].ProgFlagVisible = false;
                }
            }
        }
        /// <summary>
        /// Shows a marker on the key named by each of the program's first step entries in col and
        /// row; a key used by several steps is simply marked again. Earlier markers are not
        /// cleared, so call ProgFlagClear first to show only this program's keys. A col of 21 or
        /// more, or a row of 6 or more, throws before the null check.
        /// </summary>
        public void ProgFlagInit(ME_Custom mecKey)
        {
            for (int i = 0; i < mecKey.step; i++)
            {
                int col = mecKey.col[i];
                int row = mecKey.row[i];

                if (meb[col, row] != null)
                {
                    meb[col, row].ProgFlagVisible = true;
                }
            }
        }
        //定制保存
        public void ME_Save(MixEnterButton.ME_MODE mode)
        {
            // Needs a connection. The target follows NavigationViewModel.Instance.MixEnterEntire:
            // when it is set, the mode, custom-RGB flag and colour go to the entire* fields;
            // otherwise they go to the key at curKey's coordinates. Either way IsCustomRGB and
            // CustomColor are read from curKey, so a key must have been picked.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                if (NavigationViewModel.Instance.MixEnterEntire)
                {
                    NavigationViewModel.Instance.mixEnter.entireMode = (byte)mode;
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
                // The total is taken after the new mode is stored, so it reflects the config as
                // it is after this save.
                UInt16 allStep = Instance.GetAllStep();
                // Report layout: byte 0 is the command, 1 MIX, 2 KEY, 3 and 4 the step total low
                // byte first, 5 to 7 column, row and lock byte, 8 mode, 9 the custom-RGB flag, and
                // 10 to 12 red, green and blue.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = HID_BufferSendReportCmdMode.CYG_TRC_SET_KEY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MixEnterSetCmdMode.MIX;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)MixEnterMixSetCmdMode.KEY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
                // Position and lock are written only for a grid key; for the whole-board pair
                // 255,255, bytes 5 to 7 are not written.
                if (curKeyColNum != 255 || curKeyRowNum != 255)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = Instance.curKeyColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = Instance.curKeyRowNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].locked;
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = CustomColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = CustomColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = CustomColor.Color.B;

                // Advance and wrap the write index at 512, as Lock and Reset do.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}
