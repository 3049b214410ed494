/*
 * Keeps a lighting editor in step with a stored keyboard configuration and with a connected
 * device: a grid of key buttons (17 columns by 6 rows) plus one whole-board button shows each
 * key's lock state, mode and custom colour from NavigationViewModel.Instance.mixEnter.
 * LoadedCmd_Execute collects the buttons and reloads them, KeyCmd_Execute makes one button the
 * current selection, and PageCmd_Execute turns string commands into lock, reset, mode saves,
 * sub-page navigation, export and import. Changes are written to the shared store first and then
 * queued as frames in the send ring of the connection at conn_index: bytes 0 and 1 are 8 and 9,
 * byte 2 is the operation, and the write slot wraps modulo 512. Methods that queue a frame lower
 * MainWindowViewModel.Instance.EnabledLevel and leave it lowered; within this class it is raised
 * again only on import paths that queue nothing.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// Most members read the selection through the static Instance rather than through this, so
    /// IsCustomRGB, CustomColor and the saves all follow the shared instance's curKey.
    /// </summary>
    public class MixEnterViewModel : ViewModelBase
    {
        /// <summary>
        /// Raises the change notification for a named property. The setters below pass their names
        /// as string literals, so renaming a property also means changing its literal.
        /// </summary>
        public void DispatchedProperty(string name) => OnPropertyChanged(name);

        /// <summary>
        /// Created on first read of Instance. The setter can replace it, and the constructor is
        /// public, so other instances can also exist.
        /// </summary>
        private static MixEnterViewModel instance;

        /// <summary>
        /// 获取MixEnterViewModel的实例，如果实例为null，则申请一个新的MixEnterViewModel实例
        /// </summary>
        public static MixEnterViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MixEnterViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        public MixEnterViewModel()
        {
            // Only these three commands are created here; PageCmd and the loaded and unloaded
            // handlers come from the base class and are overridden below.
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            RecUpDown = new RelayCommand(RecUpDown_Execute);
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }

        private RelayCommand recUpDown;
        public RelayCommand RecUpDown
        {
            get { return recUpDown; }
            set { recUpDown = value; }
        }

        /// <summary>
        /// 区域鼠标悬浮时触发
        /// </summary>
        /// <param name="parameter"></param>
        public void RecUpDown_Execute(object parameter)
        {
            // Reacts only in whole-board mode. The parameter "Over" shows the tip and any other
            // value hides it; a null parameter throws on ToString.
            if (NavigationViewModel.Instance.MixEnterEntire)
            {
                if (parameter.ToString() == "Over")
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
        /// 点击某键盘快捷键时触发
        /// </summary>
        /// <param name="parameter"></param>
        public void KeyUpDown_Execute(object parameter)
        {
            // The parameter is a comma-separated list. With a hook it must be "state,row,col", for
            // example "1,3,5" gives state 1, row 3 and column 5. Convert.ToByte throws on text
            // that is not a number from 0 to 255.
            Hook hook = null;
            /* 当hook不为空，而且是在打击型程序页面时进入的逻辑 */
            if (ME_CustomViewModel.Instance.hook != null)
            {
                hook = ME_CustomViewModel.Instance.hook;
            }
            string[] keys = (parameter.ToString()).Split(',');
            if (hook != null) // 宏程序页
            {
                byte state = Convert.ToByte(keys[0]);
                byte row = Convert.ToByte(keys[1]);
                byte col = Convert.ToByte(keys[2]);
                // The entry is filled in place at the current write index; type is always 0 here
                // and the delay is the hook timer's reading, cast to ushort.
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = (ushort)hook.progTim.GetDelay();
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
                // The write index moves on and wraps, so after slot MAX_PROG_STEP - 1 the next
                // entry goes to slot 0.
                hook.clickKeyboardFIFO.writeAddr++;
                hook.clickKeyboardFIFO.writeAddr %= (hook.MAX_PROG_STEP);
            }
            else if (CurPage == new Uri("UserPages/Outer/EC1XU/ME_CustomPage.xaml", UriKind.Relative))
            {
                // Reached only without a hook and when CurPage equals the custom page address;
                // Uri's == compares the values, so a new Uri instance still matches.
                if (keys[0] == "Over")
                {
                    ME_CustomViewModel.Instance.IsTipShow = true;
                }
                else
                {
                    ME_CustomViewModel.Instance.IsTipShow = false;
                }
            }
        }


        /// <summary>
        /// 全局动态速度
        /// </summary>
        public ushort MixEnterArgbSpeed
        {
            // Stored in the shared device configuration, not in this view model. The setter raises
            // no change notification; it only increments newTaskID, and only when the value really
            // changes, so writing the same speed twice counts once.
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
        /// 全局扩散速度
        /// </summary>
        public ushort MixEnterSpreadSpeed
        {
            // Same pattern as MixEnterArgbSpeed: newTaskID goes up once for each real change of
            // the spread speed.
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

        /// <summary>
        /// 键盘选择框的近似定位
        /// </summary>
        public Thickness SelectorLocation
        {
            get { return selectorLocation; }
            set
            {
                // The setter always notifies, even when the value is unchanged.
                selectorLocation = value;
                DispatchedProperty("SelectorLocation");
            }
        }

        /// <summary>
        /// 键盘选择框的显示
        /// </summary>
        public Visibility SelectorVisible
        {
            get { return selectorVisible; }
            set
            {
                selectorVisible = value;
                DispatchedProperty("SelectorVisible");
            }
        }

        /// <summary>
        /// 休闲颜色是否自定义
        /// </summary>
        public byte IsCustomRGB
        {
            // The bool on the selected key is exposed as 0 or 1. The setter treats any nonzero
            // byte as true, so 2 reads back as 1. With no key selected, curKey is null and both
            // accessors throw.
            get { return Convert.ToByte((Instance.curKey).IsCustomRGB); }
            set { (Instance.curKey).IsCustomRGB = Convert.ToBoolean(value); }
        }

        /// <summary>
        /// 休闲颜色自定义的颜色
        /// </summary>
        public SolidColorBrush CustomColor
        {
            // Passes the selected key's brush straight through; a write changes the button itself.
            get { return (Instance.curKey).CustomColor; }
            set { (Instance.curKey).CustomColor = value; }
        }

        /// <summary>
        /// 是否选中区域
        /// </summary>
        public bool IsEntireSelected
        {
            get { return entireSelected; }
            set
            {
                // True while the whole-board button is the selection; KeyCmd_Execute sets it on
                // every selection change.
                entireSelected = value;
                DispatchedProperty("IsEntireSelected");
            }
        }

        /// <summary>
        /// Shown and hidden by RecUpDown_Execute when the pointer enters or leaves the area in
        /// whole-board mode.
        /// </summary>
        public bool IsEntireTipShow
        {
            get { return entireShow; }
            set
            {
                entireShow = value;
                DispatchedProperty("IsEntireTipShow");
            }
        }

        /// <summary>
        /// Fn键的左侧边距，用于修改左下角格子的颜色
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                // With FnCtrlSwap set, Fn takes the margin that Ctrl has otherwise and the
                // reverse, so the two keys trade places; both sit at the same top offset. Neither
                // property raises a change notification.
                if (NavigationViewModel.Instance.FnCtrlSwap)
                {
                    return new Thickness(513, 237, 0, 0);
                }
                else
                {
                    return new Thickness(566, 237, 0, 0);
                }
            }
        }

        /// <summary>
        /// Ctrl键的左侧边距
        /// </summary>
        public Thickness CtrlMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnCtrlSwap)
                {
                    return new Thickness(566, 237, 0, 0);
                }
                else
                {
                    return new Thickness(513, 237, 0, 0);
                }
            }
        }

        /// <summary>
        /// 当键盘加载时
        /// </summary>
        /// <param name="parameter">参数</param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // A new array on every load, indexed [column, row]. Every child of the Grid must be a
            // MixEnterButton; any other child makes the as-cast null and the next line throws. A
            // later button with the same column and row overwrites an earlier one, and the last
            // whole-board button found becomes enb.
            meb = new MixEnterButton[17, 6];

            foreach (var item in (parameter as Grid).Children)
            {
                if ((item as MixEnterButton).IsEntireButton == false)
                {
                    meb[((MixEnterButton)item).ColNum, ((MixEnterButton)item).RowNum] = (item as MixEnterButton);
                }
                else
                {
                    enb = (item as MixEnterButton);
                }
            }

            // Without loaded data the buttons keep their XAML defaults.
            if (NavigationViewModel.Instance.mixEnter != null)
            {
                ReloadMixEnter();
            }

            // Parsed case-insensitively, so "open" selects MixEnterPageCmd.OPEN and enables the
            // page.
            PageCmd.Execute("open");
        }

        /// <summary>
        /// 当键盘卸载时
        /// </summary>
        /// <param name="parameter">参数</param>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // The selection is only marked off; curKey and its column and row stay assigned.
            // ProgFlagClear walks meb, so this must run after LoadedCmd_Execute has filled it.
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

        /// <summary>
        /// 指示 PageCmd 可否在当前状态下执行
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool PageCmd_CanExecute(object parameter)
        {
            // PageCmd is never disabled by this view model.
            return true;
        }

        /// <summary>
        /// PageCmd 可以执行函数
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case and throws ArgumentException for a name that is not in
            // MixEnterPageCmd, and the cast throws when the parameter is not a string.
            MixEnterPageCmd pageCmd = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MixEnterPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixEnterPageCmd.LOCK:
                    // The selected key's lock is toggled, then SELECTOR_RETURN runs through the
                    // command, which calls back into this method to hide the selector and deselect
                    // the key.
                    KeyCmdLock(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.SELECTOR_RETURN:
                    SelectorUnshow();
                    if (curKey != null)
                        curKey.IsSelected = false;
                    break;
                case MixEnterPageCmd.RESET:
                    // Reset sends its own frame and refreshes the button, then closes the selector
                    // the same way as LOCK.
                    KeyCmdReset(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.SINGLE:
                    // SINGLE, AREA and PROG only switch the sub page and hide the selector; the
                    // key stays selected so the sub page can work on it.
                    CurPage = new Uri("UserPages/Outer/EC1XU/ME_SinglePage.xaml", UriKind.Relative);
                    SelectorUnshow();
                    break;
                case MixEnterPageCmd.AREA:
                    CurPage = new Uri("UserPages/Outer/EC1XU/ME_AreaPage.xaml", UriKind.Relative);
                    SelectorUnshow();
                    break;
                case MixEnterPageCmd.LAZER:
                    // The chosen mode is stored and sent first; then the button is deselected and
                    // rebuilt from the stored values, so the grid shows what was just saved.
                    // RIPPLE follows the same steps.
                    ME_Save(ME_MODE.LAZER);
                    if (Instance.curKey != null)
                    {
                        Instance.curKey.IsSelected = false;
                        Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                    }
                    SelectorUnshow();
                    break;
                case MixEnterPageCmd.RIPPLE:
                    ME_Save(ME_MODE.RIPPLE);
                    if (Instance.curKey != null)
                    {
                        Instance.curKey.IsSelected = false;
                        Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                    }
                    SelectorUnshow();
                    break;
                case MixEnterPageCmd.PROG:
                    CurPage = new Uri("UserPages/Outer/EC1XU/ME_CustomPage.xaml", UriKind.Relative);
                    SelectorUnshow();
                    break;
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    // Closing a sub page runs the full unload cleanup with a null parameter.
                    UnloadedCmd_Execute(null);
                    break;
                case MixEnterPageCmd.EXPORT:
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = "灵刃配置文件(*.bin)|*.bin";
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        // Writes the configuration memory ME_M1 to the chosen file; nothing
                        // happens when the dialog is cancelled.
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.ME_M1, true, saveFileDialog.FileName);
                    }
                    break;
                case MixEnterPageCmd.IMPORT:
                    // The UI is disabled while the dialog and the load are running. On a cancel, a
                    // failed load or with no device, the level is raised again only while it is negative.
                    MainWindowViewModel.Instance.EnabledLevel--;
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Filter = "灵刃配置文件(*.bin)|*.bin";
                    if (openFileDialog.ShowDialog() == true)
                    {
                        // A failed load leaves the switch at once, skipping the refresh and the
                        // save frame.
                        if (NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.ME_M1, openFileDialog.FileName) == false)
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel++;
                            }
                            break;
                        }
                        // Called with false and no file name once the file has loaded into ME_M1.
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.ME_M1, false, null);
                        // Every button is rebuilt from the newly loaded data before anything goes
                        // to the device.
                        ReloadMixEnter();
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            // Only the save command (operation 5) is queued; EnabledLevel stays
                            // lowered on this path.
                            SendMeSaveData();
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
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 键盘按钮的按下指令
        /// </summary>
        private RelayCommand keyCmd;
        public RelayCommand KeyCmd
        {
            get { return keyCmd; }
            set { keyCmd = value; }
        }

        /// <summary>
        /// 键盘按钮的指令执行事件，按键样式切换
        /// </summary>
        /// <param name="parameter">当前按键</param>
        public void KeyCmd_Execute(object parameter)
        {
            // The parameter must be a MixEnterButton; anything else gives null and the next line
            // throws.
            MixEnterButton currKey = parameter as MixEnterButton;
            // Only a button in the Common style can become the selection.
            if (currKey.CurStyle == MixEnterButtonStyle.Common)
            {
                if (curKey != null)
                {
                    // IsCustomRGB is read from the outgoing key while its binding still holds.
                    // Once ClearBinding removes the binding the property can fall back to another
                    // value, so the captured value is set back as a local value and the outgoing
                    // key keeps its look after the selection moves on.
                    bool curCustomRGB = Convert.ToBoolean(IsCustomRGB);
                    BindingOperations.ClearBinding(curKey, MixEnterButton.IsCustomRGBProperty);
                    curKey.IsCustomRGB = curCustomRGB;
                    BindingOperations.ClearBinding(curKey, MixEnterButton.CustomColorProperty);
                    curKey.CustomColor = CustomColor;
                }

                // From here on IsCustomRGB and CustomColor read and write the new key.
                curKey = currKey;

                if (curKey.IsEntireButton == true)
                {
                    // The pair 255,255 marks the whole-board button. The rest of the class checks
                    // for it before indexing the 17x6 arrays.
                    curKeyRowNum = 255;
                    curKeyColNum = 255;
                    IsEntireSelected = true;
                }
                else
                {
                    // For example, a key at column 3, row 2 gives curKeyColNum 3 and curKeyRowNum
                    // 2, the index order used by meb and by the key store.
                    curKeyRowNum = curKey.RowNum;
                    curKeyColNum = curKey.ColNum;
                    IsEntireSelected = false;
                }

                SelectorShow();
            }
        }

        /// <summary>
        /// 选择器显示
        /// </summary>
        private void SelectorShow()
        {
            // The setter always notifies, so the check keeps a repeat call from raising a second
            // notification.
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        /// <summary>
        /// 选择器不显示
        /// </summary>
        private void SelectorUnshow()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 按键按下效果清除
        /// </summary>
        public void KeyDownClear()
        {
            // Positions in the grid with no button stay null in meb and are skipped.
            for (int i = 0; i < 17; i++)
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

        /// <summary>
        /// 重新配置所有键
        /// </summary>
        private void ReloadMixEnter()
        {
            // Rebuilds all 102 grid positions, then the whole-board button through the 255,255
            // pair.
            for (int i = 0; i < 17; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    ReloadKey(i, j);
                }
            }
            ReloadKey(255, 255);
        }

        /// <summary>
        /// 重新配置一个键
        /// </summary>
        /// <param name="curCol">列</param>
        /// <param name="curRow">行</param>
        public void ReloadKey(int curCol, int curRow)
        {
            // The whole-board pair reads the entire... fields and updates enb. Any other column or
            // row must lie within 0 to 16 and 0 to 5, otherwise indexing meb throws.
            if (curCol == 255 && curRow == 255)
            {
                if (enb != null)
                {
                    if (NavigationViewModel.Instance.mixEnter != null)
                    {
                        // Only 1 and 0 change the flag; any other stored byte leaves the button's
                        // flag as it was. The same rule holds for locked and isCustomRGB below.
                        if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 1)
                        {
                            enb.IsCustomRGB = true;
                        }
                        else if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 0)
                        {
                            enb.IsCustomRGB = false;
                        }
                        // The colour and mode are always copied; the mode byte is cast straight to
                        // the button's enum.
                        enb.CustomColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixEnter.entireR, NavigationViewModel.Instance.mixEnter.entireG, NavigationViewModel.Instance.mixEnter.entireB));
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
                        meb[curCol, curRow].CustomColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b));
                        meb[curCol, curRow].Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode;
                    }
                }
            }
        }

        /// <summary>
        /// 按键锁死，如果UI上没有体现出来的话，可以刷新本页面
        /// </summary>
        /// <param name="a">键盘列</param>
        /// <param name="b">键盘行</param>
        private void KeyCmdLock(byte a, byte b)
        {
            // Without a connection nothing changes, neither the store nor the button. A lock value
            // other than 0 or 1 is not toggled but is still sent.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                if (NavigationViewModel.Instance.mixEnter.key[a, b].locked == 1)
                {
                    NavigationViewModel.Instance.mixEnter.key[a, b].locked = 0;
                    meb[a, b].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.mixEnter.key[a, b].locked == 0)
                {
                    NavigationViewModel.Instance.mixEnter.key[a, b].locked = 1;
                    meb[a, b].IsLocked = true;
                }

                // Frame for operation 1 (lock): byte 5 is the column, byte 6 the row and byte 7
                // the new lock value. Bytes 3 and 4 are not written and keep whatever the slot
                // held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = a;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[a, b].locked;
                // The write slot moves on modulo 512, so slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// 按键休闲灯光重置，如果UI上没有体现出来的话，可以刷新本页面
        /// </summary>
        /// <param name="a">键盘列</param>
        /// <param name="b">键盘行</param>
        private void KeyCmdReset(byte a, byte b)
        {
            // Returns before any change when no device is connected, so the store and the button
            // stay as they were.
            if (NavigationViewModel.Instance.conn_index == -1) return;
            MainWindowViewModel.Instance.EnabledLevel--;
            ushort allDuration;

            if (a == 255 && b == 255)
            {
                // The whole-board pair resets only the entire... fields; a single key also loses
                // its lock and gets a new custom program with a roll delay of 200.
                NavigationViewModel.Instance.mixEnter.entireMode = 1;
                NavigationViewModel.Instance.mixEnter.entireCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.entireR = 255;
                NavigationViewModel.Instance.mixEnter.entireG = 0;
                NavigationViewModel.Instance.mixEnter.entireB = 255;
            }
            else
            {
                NavigationViewModel.Instance.mixEnter.key[a, b].mode = 1;
                NavigationViewModel.Instance.mixEnter.key[a, b].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[a, b].isCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.key[a, b].r = 255;
                NavigationViewModel.Instance.mixEnter.key[a, b].g = 0;
                NavigationViewModel.Instance.mixEnter.key[a, b].b = 255;
                NavigationViewModel.Instance.mixEnter.key[a, b].custom = new ME_Custom();
                NavigationViewModel.Instance.mixEnter.key[a, b].custom.rollDelay = 200;
            }

            // Counted after the reset, because a reset key is in mode 1 and its custom steps no
            // longer count. For example, with two mode-5 keys of 10 and 20 steps, resetting the
            // second gives 10.
            allDuration = GetAllStep();

            // The total is sent low byte first: 300 gives byte 3 = 44 and byte 4 = 1.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allDuration;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allDuration >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            // Operation 2 is reset. Unlike lock, this frame carries no byte 7.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 2;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = a;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = b;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            // Refreshes only the button that was reset, from the values just written.
            ReloadKey(a, b);
        }

        /// <summary>
        /// 获取休闲灯光下的总步数
        /// </summary>
        public ushort GetAllStep()
        {
            // Only keys in mode 5 add their custom step counts. The compound assignment casts each
            // sum back to ushort, so past 65535 it wraps unless the build checks for overflow.
            ushort allStep = 0;
            for (int j = 0; j < 6; j++)
            {
                for (int i = 0; i < 17; i++)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[i, j].mode == 5)
                    {
                        allStep += NavigationViewModel.Instance.mixEnter.key[i, j].custom.step;
                    }
                }
            }
            // The total is also stored in the shared configuration as a side effect, so any call
            // refreshes allStep.
            NavigationViewModel.Instance.mixEnter.allStep = allStep;
            return allStep;
        }

        /// <summary>
        /// 进度标识，效果清除
        /// </summary>
        public void ProgFlagClear()
        {
            // Hides the progress markers on every button; null positions are skipped.
            for (int i = 0; i < 17; i++)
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
        /// 进度标识，效果初始化
        /// </summary>
        public void ProgFlagInit(ME_Custom mecKey)
        {
            // The program's first step entries name one key each through its col and row arrays.
            // Each must lie within 0 to 16 and 0 to 5, otherwise indexing meb throws; a key named
            // twice is simply marked twice.
            for (int i = 0; i < mecKey.step; i++)
            {
                int colIndex = mecKey.col[i];
                int rowIndex = mecKey.row[i];
                if (meb[colIndex, rowIndex] != null)
                {
                    meb[colIndex, rowIndex].ProgFlagVisible = true;
                }
            }
        }

        /// <summary>
        /// Indexed [column, row] and filled by LoadedCmd_Execute; null where the grid has no
        /// button. enb holds the whole-board button.
        /// </summary>
        public MixEnterButton[,] meb;
        public MixEnterButton enb;

        /* ========================================================================================== */

        /// <summary>
        /// 键盘选择框的位置
        /// </summary>
        private Thickness selectorLocation;
        /// <summary>
        /// 选择器是否显示
        /// </summary>
        private Visibility selectorVisible = Visibility.Hidden;
        /// <summary>
        /// The selected button; its column and row are both 255 when the whole-board button is
        /// selected.
        /// </summary>
        public MixEnterButton curKey;
        public byte curKeyRowNum;
        public byte curKeyColNum;
        private bool entireSelected = false;
        private bool entireShow = false;


        /// <summary>
        /// 下发
        /// </summary>
        /// <param name="mode">灯光效果</param>
        /// <param name="phy_row">物理行</param>
        /// <param name="phy_col">物理列</param>
        /// <param name="prog_cmd">命令类型</param>
        /// <param name="is_custom_rgb">是否自定义RGB</param>
        /// <param name="r">自定义R</param>
        /// <param name="g">自定义G</param>
        /// <param name="b">自定义B</param>
        public void SendMEData(ME_MODE mode,
            byte phy_row, byte phy_col,
            PROG_CMD prog_cmd,
            byte is_custom_rgb,
            byte r, byte g, byte b)
        {
            // The caller must make sure conn_index is not -1; ME_Save is the caller here and
            // checks it. The total step count is recomputed for each frame.
            ushort allDuration = Instance.GetAllStep();

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allDuration;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allDuration >> 8);

            // The pair 255,255 means the whole board. For that case bytes 5 and 6 carry 255 and
            // byte 7 is left as it is in the slot. The key array is only indexed for a real key,
            // because 255 would be out of range for a 17x6 array.
            if (!(phy_col == 255 && phy_row == 255))
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            }
            // Bytes 8 to 12 carry the mode, the custom-colour flag and the red, green and blue
            // values.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = is_custom_rgb;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = r;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = g;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = b;

            // Advances the ring slot modulo 512, as the other frame writers do.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// 灵刃保存
        /// </summary>
        /// <param name="mode"></param>
        public void ME_Save(ME_MODE mode)
        {
            // Nothing is stored or sent without a connection. Whether the whole board or one key
            // is saved follows NavigationViewModel.MixEnterEntire, not the 255,255 selection.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                if (NavigationViewModel.Instance.MixEnterEntire == true) /* 如果是整个键盘 */
                {
                    NavigationViewModel.Instance.mixEnter.entireMode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.entireCustomRGB = this.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.entireR = this.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.entireG = this.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.entireB = this.CustomColor.Color.B;
                }
                else
                {
                    // The selected key's slot in the store receives the mode and the colour taken
                    // from the selected button through IsCustomRGB and CustomColor.
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].mode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].isCustomRGB = this.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].r = this.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].g = this.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].b = this.CustomColor.Color.B;
                }

                // Row comes before column here, matching the order of SendMEData's parameters.
                SendMEData(mode,
                    Instance.curKeyRowNum, Instance.curKeyColNum,
                    PROG_CMD.PROG_SINGE_SET,
                    this.IsCustomRGB,
                    this.CustomColor.Color.R,
                    this.CustomColor.Color.G,
                    this.CustomColor.Color.B);
            }
        }

        /// <summary>
        /// 下发保存命令
        /// </summary>
        private void SendMeSaveData()
        {
            // Operation 5 writes only bytes 0 to 2; the rest of the slot keeps its earlier
            // contents.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 5;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }


}
