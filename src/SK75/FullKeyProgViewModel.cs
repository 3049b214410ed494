/*
 * Drives a keyboard key-programming screen. Button references go into a 6x20 grid by app row and
 * column; per-key settings live in NavigationViewModel.Instance.fullKeyProg by physical row and
 * column, and KeyList.PhyToAppIndex converts between the two. Clicking a selected key opens a
 * selector popup, whose page commands lock or reset that key, open a sub-page, or export and
 * import a memory file. Changes meant for the device are written as rows into the current
 * connection's sendBuf ring of 512 rows, and only when conn_index is not -1. LoadedCmd_Execute
 * must run first, because most helpers index pkb.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RenraDex.UserControl;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// 编程界面的VM基类
    /// </summary>
    public class FullKeyProgViewModel : ViewModelBase
    {
        #region 成员

        /// <summary>
        /// 编程键盘当前的工作模式
        /// </summary>
        public enum KBMode
        {
            /// <summary>
            /// Stored through KeyMode only; no code here reads it back to change behaviour.
            /// </summary>
            Select = 1, //选择键位
            Record = 2, //宏编程模式
        }

        /// <summary>
        /// Backing field for the lazily created singleton; the public setter can replace it, and
        /// the public constructor can still make other instances.
        /// </summary>
        private static FullKeyProgViewModel instance;
        private RelayCommand keyUpDown; //普通键事件
        private KBMode kbMode; //编程界面的工作模式
        /// <summary>
        /// Margin of the selector popup, computed in KeyCmd_Execute from the clicked key's margin
        /// and size.
        /// </summary>
        private Thickness m_selectorLocation = new Thickness(0, 0, 0, 0);
        /// <summary>
        /// Filled only by LoadedCmd_Execute; a slot that no button claims stays null, which is why
        /// every loop over it checks each entry for null.
        /// </summary>
        public ProgKeyboardButton[,] pkb; //该键盘所有键位的引用
        public ProgKeyboardButton curKey = null;
        /// <summary>
        /// Physical coordinates of the key picked in KeyCmd_Execute; they stay at 255 until a key
        /// is picked, and the LOCK and RESET page commands consume them.
        /// </summary>
        public byte curPhyRow = 255, curPhyCol = 255;
        private RelayCommand keyCmd;
        private RelayCommand memCmd;
        private RelayCommand keyLayerCmd;
        /// <summary>
        /// Fixed margins for the Fn and Ctrl key images; FnMargin and CtrlMargin hand them out
        /// swapped when FnCtrlSwap is true.
        /// </summary>
        private Thickness FnPosition = new Thickness(513, 237, 0, 0);
        private Thickness CtrlPosition = new Thickness(566, 237, 0, 0);
        private Visibility m_selectorVisible = Visibility.Hidden;

        /// <summary>
        /// Set from the KeyLayerCmd_Execute parameter just before the layer sub-page opens.
        /// </summary>
        public int cur_layer_key_index = -1;    // 当前用于子编辑的图层按键index, -1无效

        /// <summary>
        /// One slot per layer_key entry, 0 to 3; the LayerKeyText getter refills and returns this
        /// same array each time.
        /// </summary>
        private string[] layerKeyText = new string[4]{ "" , "", "", ""};    // 动态绑定的图层按键值
        #endregion

        #region 单例
        /// <summary>
        /// Creates the instance on first read; later reads return the stored object until the
        /// setter replaces it.
        /// </summary>
        public static FullKeyProgViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FullKeyProgViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        #endregion

        #region 构造
        /// <summary>
        /// Binds the four commands to their handlers; PageCmd and the loaded and unloaded commands
        /// come from ViewModelBase.
        /// </summary>
        public FullKeyProgViewModel()
        {
            KeyLayerCmd = new RelayCommand(KeyLayerCmd_Execute);
            MemCmd = new RelayCommand(MemCmd_Execute);
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }
        #endregion

        #region BaseCommand
        /// <summary>
        /// 界面加载，收集所有键位的引用
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Built fresh on each load, so buttons from an earlier load are dropped.
            pkb = new ProgKeyboardButton[6, 20];
            // The typed foreach casts every Grid child, so a child that is not a
            // ProgKeyboardButton throws InvalidCastException.
            foreach (ProgKeyboardButton button in (parameter as Grid).Children)
            {
                // Two buttons with the same AppRow and AppCol leave only the later one in the
                // grid.
                pkb[button.AppRow, button.AppCol] = button;
            }
            // Button states are synced from the settings only when a configuration is already
            // present; otherwise the buttons keep their XAML defaults.
            if (NavigationViewModel.Instance.fullKeyProg != null)
            {
                EditKeyAllCopy();
            }
            // OPEN only sets IsEnabled, see PageCmd_Execute.
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// 界面卸载，复位子页面与选择状态
        /// </summary>
        /// <param name="parameter"></param>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Clearing CurPage closes any sub-page, and with it the sub-page checks in
            // KeyCmd_Execute and KeyUpDown_Execute.
            if (CurPage != null)
            {
                CurPage = null;
            }
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
            // Indexes pkb, so this expects LoadedCmd_Execute to have run before any unload or
            // SUB_CLOSE_OVER.
            ProgFlagClear();
            // Makes the binding re-read LayerKeyText, whose getter rebuilds the texts from
            // layer_key.
            RaisePropertyChanged("LayerKeyText");
        }

        /// <summary>
        /// Page commands are never disabled here; a bad command name surfaces as an exception in
        /// PageCmd_Execute instead.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// 重写基类的PageCmd处理函数
        /// 需要新增命令请在基类增加
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "open" and "OPEN" both give OPEN. A name not in
            // FullKeyProgPageCmd throws ArgumentException, and a parameter that is not a string
            // fails the cast.
            FullKeyProgPageCmd cmd = (FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case FullKeyProgPageCmd.OPEN: //初始化命令执行   
                    IsEnabled = true;                    
                    break;

                case FullKeyProgPageCmd.LOCK:   // 按键锁定命令
                    // Reads the picked key's coordinates through Instance and toggles its lock.
                    KeyLock(Instance.curPhyRow, Instance.curPhyCol);
                    // Reuses SELECTOR_RETURN so the popup closes and the key is deselected after
                    // the lock.
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;

                // Hides the popup and deselects the key, which ends the current pick.
                case FullKeyProgPageCmd.SELECTOR_RETURN: //弹出的按键选择界面，要有一个选项 "<-"
                    SelectorHide();
                    if (null != curKey)
                    {
                        curKey.IsSelected = false;
                    }
                    break;

                case FullKeyProgPageCmd.RESET:  // 按键恢复默认命令
                    // Reset follows the same flow as LOCK: act on the picked key, then close the
                    // popup through SELECTOR_RETURN.
                    ResetKey(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                // Setting CurPage opens the sub-page. While it is non-null, KeyCmd_Execute no
                // longer opens the selector and KeyUpDown_Execute starts handling key events.
                case FullKeyProgPageCmd.MOD: //切换到组合键页
                    CurPage = new Uri("Keyboard/SK75/FnMod.xaml", UriKind.Relative);
                    SelectorHide();
                    break;
                case FullKeyProgPageCmd.PROG://切换到普通编程键页
                    CurPage = new Uri("Keyboard/SK75/FnProg.xaml", UriKind.Relative);
                    SelectorHide();
                    break;

                case FullKeyProgPageCmd.MEDIA://切换到多媒体编程页
                    CurPage = new Uri("Keyboard/SK75/FnMedia.xaml", UriKind.Relative);
                    SelectorHide();
                    break;

                // Reuses the unload reset so closing a sub-page clears the page, selection, popup
                // and program flags in one step.
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    UnloadedCmd_Execute(null);
                    break;

                case FullKeyProgPageCmd.EXPORT: // 导出
                    {
                        // Exports the memory slot chosen by devCfg.keyMemNum to the picked file;
                        // nothing happens if the dialog is cancelled.
                        Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                        saveFileDialog.Filter = "驱点自定义配置|*.ccf|All files(*.*)|*.*";
                        if (saveFileDialog.ShowDialog() == true)
                        {
                            NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM)(NavigationViewModel.Instance.devCfg.keyMemNum), true, saveFileDialog.FileName);
                        }
                    }
                    break;
                case FullKeyProgPageCmd.IMPORT: // 导入
                    {
                        // EnabledLevel is lowered before the dialog opens. Each exit path either
                        // raises it again or hands on to LoadDataToFIFO, which raises it when
                        // there is no connection.
                        MainWindowViewModel.Instance.EnabledLevel--;
                        Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                        openFileDialog.Filter = "驱点自定义配置|*.ccf|All files(*.*)|*.*";
                        if (openFileDialog.ShowDialog() == true)
                        {
                            // BinFileToMem reports success as a bool; on false the level is
                            // restored and the handler stops before anything is copied or sent.
                            bool result = NavigationViewModel.Instance.BinFileToMem((NavigationViewModel.MEM_NUM)(NavigationViewModel.Instance.devCfg.keyMemNum), openFileDialog.FileName);
                            if (!result)
                            {
                                // Raised only while below zero, so this path never pushes the
                                // level above zero.
                                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                {
                                    MainWindowViewModel.Instance.EnabledLevel++;
                                }                            
                                return;
                            }
                            // Called with false and no file name, unlike the export call, after
                            // the file has been loaded into memory.
                            NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM)(NavigationViewModel.Instance.devCfg.keyMemNum), false, null);
                            // Pushes the newly loaded settings onto every button before the device
                            // is told to switch.
                            EditKeyAllCopy();//复制数据到缓冲界面
                            // Like KeyLock and ResetKey, this queue write sends nothing while
                            // conn_index is -1.
                            LoadDataToFIFO();//Download
                        }
                        else
                        {
                            // Cancelling the dialog restores the level lowered at the start of
                            // IMPORT.
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel++;
                            }
                        }
                    }
                    break;
            }
        }
        #endregion

        #region EventHandle
        public RelayCommand KeyUpDown
        {
            get
            {
                return keyUpDown;
            }
            set
            {
                keyUpDown = value;
            }
        }
        /// <summary>
        /// Acts only while a sub-page is open. The parameter is "state,row,col". Key events go to
        /// the first non-null hook among the mod, prog and layer view models, checked in that
        /// order. When none has a hook and the macro page is open, the event only shows or hides a
        /// tip.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            if (CurPage != null)
            {
                Hook hook = null;
                if (ModModeViewModel.Instance.hook != null)
                {
                    hook = ModModeViewModel.Instance.hook;
                }
                else if (ProgModeViewModel.Instance.hook != null)
                {
                    hook = ProgModeViewModel.Instance.hook;
                }
                else if (KeyLayerViewModel.Instance.hook != null)
                {
                    hook = KeyLayerViewModel.Instance.hook;
                }

                // For "1,2,3" the state is 1, the row 2 and the column 3. Convert.ToByte throws on
                // text that is not a number or is above 255.
                string[] paras = parameter.ToString().Split(',');
                if (hook != null)
                {
                    byte pressOrUp = Convert.ToByte(paras[0]);
                    // A state of 0xff is not recorded; row and column are not even parsed then.
                    if (pressOrUp != 0xff)
                    {
                        byte row = Convert.ToByte(paras[1]);
                        byte col = Convert.ToByte(paras[2]);
                        // Each recorded entry gets type 0, the elapsed delay from progTim, the
                        // press state and the key position, all in the slot at writeAddr.
                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = pressOrUp;
                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
                        // Advances and wraps the write position; at MAX_PROG_STEP - 1 the next
                        // entry goes to slot 0.
                        hook.clickKeyboardFIFO.writeAddr++;
                        hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                    }
                }
                else
                {
                    // Uri overloads ==, so a fresh Uri with the same relative path compares equal
                    // to CurPage.
                    if (CurPage == new Uri("Keyboard/SK75/FnProg.xaml", UriKind.Relative))
                    {
                        // Only "1" shows the tip; any other state hides it.
                        if (paras[0] == "1")
                        {
                            ProgModeViewModel.Instance.IsTipShow = true;
                        }
                        else
                        {
                            ProgModeViewModel.Instance.IsTipShow = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Plain storage with no change notification, so bindings will not see updates.
        /// </summary>
        public KBMode KeyMode
        {
            get
            {
                return kbMode;
            }
            set
            {
                kbMode = value;
            }
        }
        /// <summary>
        /// When FnCtrlSwap is true the Fn image sits where Ctrl normally is; CtrlMargin mirrors
        /// this.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnCtrlSwap == true)
                {
                    return CtrlPosition;
                }
                else
                {
                    return FnPosition;
                }
            }
        }
        public Thickness CtrlMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnCtrlSwap == true)
                {
                    return FnPosition;
                }
                else
                {
                    return CtrlPosition;
                }
            }

        }
        /// <summary>
        /// Raises change notification so the popup moves as soon as KeyCmd_Execute sets a new
        /// margin.
        /// </summary>
        public Thickness SelectorLocation
        {
            get
            {
                return m_selectorLocation;
            }
            set
            {
                m_selectorLocation = value;
                RaisePropertyChanged("SelectorLocation");
            }
        }

        /// <summary>
        /// Kept in step with SelectorShow and SelectorHide, which set it only when it actually
        /// changes.
        /// </summary>
        public Visibility SelectorVisible
        {
            get { return m_selectorVisible; }
            set
            {
                m_selectorVisible = value;
                RaisePropertyChanged("SelectorVisible");
            }
        }
        /// <summary>
        /// Has no backing field and reads devCfg directly, so MemCmd_Execute must raise the change
        /// itself.
        /// </summary>
        public byte KeyMemNum
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.keyMemNum;
            }
        }
        /// <summary>
        /// Rebuilt on every read. An active entry uses its stored row and col directly as
        /// KeyList.keyStr indices: layer_key[1] active at row 2, col 3 gives keyStr[2,3] in slot 1.
        /// An is_actived value other than 1 gives an empty string.
        /// </summary>
        public string[] LayerKeyText
        {
            get {
                for (int i=0; i<4; i++) {
                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1) {
                        int row = NavigationViewModel.Instance.layer_key[i].row;
                        int col = NavigationViewModel.Instance.layer_key[i].col;
                        layerKeyText[i] = KeyList.keyStr[row, col].ToString();
                    } else {
                        layerKeyText[i] = "";
                    }
                }
                return layerKeyText;
            }
        }
        /// <summary>
        /// Always false; nothing here sets it.
        /// </summary>
        public bool IsLayerKeyChecked
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region CommandHandle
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
        public RelayCommand MemCmd
        {
            get
            {
                return memCmd;
            }
            set
            {
                memCmd = value;
            }
        }
        public RelayCommand KeyLayerCmd
        {
            get
            {
                return keyLayerCmd;
            }
            set
            {
                keyLayerCmd = value;
            }
        }

        /// <summary>
        /// Opens the selector for a clicked key. The parameter must be the ProgKeyboardButton
        /// itself, and nothing happens while a sub-page is open.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage == null)
            {
                // The selector opens only when no sub-page is shown and the clicked key is a
                // selected Normal-style key.
                if ((parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal && (parameter as ProgKeyboardButton).IsSelected == true)
                {
                    // The picked key and its physical coordinates are stored here for the LOCK and
                    // RESET commands.
                    curKey = (parameter as ProgKeyboardButton);
                    curPhyRow = curKey.PhyRow;
                    curPhyCol = curKey.PhyCol;
                    // Centres the popup on the key with fixed offsets. A key at Left 100, Top 200,
                    // 40 by 40, gives 100 + 20 + 50 - 95 = 75 and 200 + 20 + 28 - 95 = 153.
                    SelectorLocation = new Thickness(curKey.Margin.Left + curKey.Width / 2 + 50 - 95, curKey.Margin.Top + curKey.Height / 2 + 28 - 95, 0, 0);
                    SelectorShow();
                }
            }
        }
        /// <summary>
        /// Closes the selector and any pick, stores which layer key is being edited, then opens the
        /// layer sub-page.
        /// </summary>
        public void KeyLayerCmd_Execute(object parameter)
        {
            SelectorHide();
            if(curKey != null) {
                curKey.IsSelected = false;
            }

            // The parameter, such as "2", becomes the index into layer_key; text that is not a
            // number throws FormatException.
            cur_layer_key_index = Convert.ToInt32(parameter);

            CurPage = new Uri("Keyboard/SK75/FnKeyLayer.xaml", UriKind.Relative);
        }
        /// <summary>
        /// Switches the active memory slot. The parameter is "0" to "3" or "KeyGroup0" to
        /// "KeyGroup3", and the two forms get different follow-up at the end.
        /// </summary>
        public void MemCmd_Execute(object parameter)
        {
            CurPage = null;//防止子页面在Memory changed下收到command，导致禁用成功但模式未切
            SelectorHide();
            // pkb is null until the page has loaded, and a memory switch can arrive before then.
            if (pkb != null) KeySelectedClear();
            switch (parameter.ToString())
            {
                case "0":
                case "KeyGroup0":
                    // Slots 0 and 1 swap fullKeyProg to their own settings object and redraw every
                    // key; slots 2 and 3 only change the number and leave fullKeyProg as it was.
                    NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                    EditKeyAllCopy();
                    break;
                case "1":
                case "KeyGroup1":                    
                    NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                    EditKeyAllCopy();
                    break;
                case "2":
                case "KeyGroup2":                    
                    NavigationViewModel.Instance.devCfg.keyMemNum = 2;                   
                    break;
                case "3":
                case "KeyGroup3":                    
                    NavigationViewModel.Instance.devCfg.keyMemNum = 3;
                    break;
            }
            // A longer parameter, as in "KeyGroup2", takes the first branch. A single digit only
            // raises KeyMemNum. An unknown long value still bumps the task ID even though no slot
            // changed.
            if (parameter.ToString().Length > 1)
            {
                NavigationViewModel.Instance.newTaskID++;//模式切换不需要重新读取设备，但需要其他界面反映最新状态，因此附加设备读取周期
                //这里event1不一定刷完了，因此userModeChanged会丢失，丢失概率最低10%，但对最终交互状态没有影响
            }
            else
            {
                RaisePropertyChanged("KeyMemNum");                
            }
        }
        #endregion
        #region 辅助方法

        /// <summary>
        /// 显示按键选择列表
        /// </summary>
        void SelectorShow()
        {
            // Sets the property only on a change, so no change notification is raised while the
            // popup is already shown.
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        /// <summary>
        /// 隐藏按键选择列表
        /// </summary>
        void SelectorHide()
        {
            // Hides the popup only when it is visible, which avoids extra notifications.
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 按键锁定 由上位机完成状态切换
        /// </summary>
        void KeyLock(byte curPhyRow, byte curPhyCol)
        {
            // Toggles the lock of one key and queues it for the device. Locked 1 becomes 0 and 0
            // becomes 1; any other value is left as is but still sent. Without a connection
            // nothing changes.
            if (NavigationViewModel.Instance.conn_index != (-1))
            {
                // Lowered here but not raised again in this class.
                MainWindowViewModel.Instance.EnabledLevel--;
                //按键需要通过PhyToAppIndex 转换为application index
                byte appRow = curPhyRow, appCol = curPhyCol;
                // Settings are indexed by physical position and buttons by app position, so the
                // pair is converted in place before pkb is touched.
                KeyList.PhyToAppIndex(ref appRow, ref appCol);
                if (NavigationViewModel.Instance.fullKeyProg.key[curPhyRow, curPhyCol].locked == 1)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[curPhyRow, curPhyCol].locked = 0;
                    pkb[appRow, appCol].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[curPhyRow, curPhyCol].locked == 0)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[curPhyRow, curPhyCol].locked = 1;
                    pkb[appRow, appCol].IsLocked = true;
                }
                //通知发送线程
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                 data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                // Bytes 0 to 2 carry fixed command values, byte 6 the physical row, byte 7 the
                // physical column, and byte 8 the lock state shifted left four bits: locked 1
                // gives 0x10.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x01;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = curPhyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = curPhyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[curPhyRow, curPhyCol].locked << 4);
                //连接上为下一位准备数据
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Wraps the ring position, so after slot 511 the next row goes to slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// 特殊按键 | 恢复组合按键默认值
        /// </summary>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            // Clears the combination settings and points the combination key back at the key
            // itself, using the button's own AppRow and AppCol. pkb must hold a button at the
            // converted position.
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0;
            byte appRow = phyRow, appCol = phyCol;
            KeyList.PhyToAppIndex(ref appRow, ref appCol);
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyCol = pkb[appRow, appCol].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyRow = pkb[appRow, appCol].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseButton = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseWheel = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseX = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseY = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.type = 0;
        }

        /// <summary>
        /// 特殊按键 | 恢复编程按键默认值
        /// </summary>
        public void Key_ProgReset(byte phyRow, byte phyCol)
        {
            // Empties the macro. With step at 0, loops such as ProgFlagInit never touch the arrays
            // nulled below; rollDelay goes back to 0x1e.
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.isRoll = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.rollDelay = 0x1e;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.step = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.isComboMode = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.interval = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.keyCol = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.keyRow = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.mouseButton = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.status = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.type = null;
        }

        /// <summary>
        /// 特殊按键 | 恢复多媒体按键默认值
        /// </summary>
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            // Puts the media settings back to index 1 with data 0.
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0;
        }

        /// <summary>
        /// 按键恢复默认出厂值
        /// </summary>
        public void ResetKey(byte phyRow, byte phyCol)
        {
            // Puts one key back to defaults and tells the device. It only runs with a connection,
            // lowering EnabledLevel like KeyLock does.
            if (NavigationViewModel.Instance.conn_index != (-1))
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode = 0;//Key Mode = Normal
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                Key_ModReset(phyRow, phyCol);//clear 组合
                Key_ProgReset(phyRow, phyCol);//clear 宏
                Key_MediaReset(phyRow, phyCol);//clear 媒体
                // Recomputed after the macro is cleared, so the reset key's steps no longer count
                // toward the total sent below.
                ushort totalStep = UpdateAllStep();
                // Bytes 4 and 5 hold the total step count, low byte first: 300 = 0x012C gives
                // 0x2C, then 0x01. Bytes 0 to 2, 6 and 7 follow the same layout as KeyLock.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x04] = (byte)totalStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x05] = (byte)(totalStep >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x02;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // Redraws only this key's button from the cleared settings.
                ReloadKey(phyRow, phyCol);
            }
        }
        /// <summary>
        /// Adds up macro steps over the 6x15 physical grid, counting only keys whose mode is 1. The
        /// result is also stored in allStep. The compound += narrows to ushort, so a sum past 65535
        /// wraps in an unchecked context.
        /// </summary>
        public ushort UpdateAllStep()
        {
            ushort step = 0;
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 15; j++)
                {
                    if (NavigationViewModel.Instance.fullKeyProg.key[i, j].mode == 1)
                    {
                        step += NavigationViewModel.Instance.fullKeyProg.key[i, j].prog.step;//所有应用键位 宏步数和
                    }
                }
            }
            NavigationViewModel.Instance.fullKeyProg.allStep = step;
            return step;
        }
        /// <summary>
        /// 缓冲Memory设置
        /// </summary>
        void EditKeyAllCopy()
        {
            // Calls ReloadKey for every physical position in the 6x15 grid; ReloadKey skips any
            // position without a button.
            for (byte i = 0; i < 6; i++)
            {
                for (byte j = 0; j < 15; j++)
                {
                    ReloadKey(i, j);
                }
            }            
        }

        /// <summary>
        /// 清除编程界面的所有物理按键的选择状态
        /// </summary>
        public void KeySelectedClear()
        {
            // Loops over the 6x20 app grid; pkb itself must not be null, so callers check it first
            // when the page may not be loaded.
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 20; j++)
                {
                    if (pkb[i, j] != null)
                    {
                        pkb[i, j].IsSelected = false;
                    }
                }
            }
        }
        /// <summary>
        /// 清除编程界面的所有物理按键的按下状态
        /// </summary>
        public void KeyDownClear()
        {
            // Same walk as KeySelectedClear, resetting the pressed look instead of selection.
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 20; j++)
                {
                    if (pkb[i, j] != null)
                    {
                        pkb[i, j].IsKeyDown = false;
                    }
                }
            }
        }
        /// <summary>
        /// 清除编程界面的队列运行按键闪烁标记
        /// </summary>
        public void ProgFlagClear()
        {
            // Same walk again, clearing the markers set by ProgFlagInit.
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 20; j++)
                {
                    if (pkb[i, j] != null)
                    {
                        pkb[i, j].ProgFlagVisible = false;
                    }
                }
            }
        }
        /// <summary>
        /// Marks the keys used by a macro. It only sets flags and never clears them, so pair it
        /// with ProgFlagClear. Steps 2 with keyRow {1,3}, keyCol {4,5} and type {0,1} flag pkb[1,4]
        /// only, since only type 0 steps are key steps.
        /// </summary>
        public void ProgFlagInit(ProgKey progKey)
        {
            for (int i = 0; i < progKey.step; i++)
            {
                // keyRow and keyCol are used directly as pkb indices without PhyToAppIndex.
                int col = progKey.keyCol[i];
                int row = progKey.keyRow[i];
                if (progKey.type[i] == 0 && pkb[row, col] != null)
                {
                    pkb[row, col].ProgFlagVisible = true;
                }
            }
        }
        
        /// <summary>
        /// 刷新按键显示模式
        /// </summary>
        /// <param name="phyRow">物理坐标Y</param>
        /// <param name="phyCol">物理坐标X</param>
        public void ReloadKey(byte phyRow, byte phyCol)
        {
            // Converts to app coordinates and updates the button only when the grid, the button
            // and the settings all exist.
            byte appRow = phyRow, appCol = phyCol;
            KeyList.PhyToAppIndex(ref appRow, ref appCol);
            if (null != pkb && null != pkb[appRow, appCol] && null != NavigationViewModel.Instance.fullKeyProg)
            {
                //锁定
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    pkb[appRow, appCol].IsLocked = true;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    pkb[appRow, appCol].IsLocked = false;
                }
                // Mode 0 maps the combination mode 0, 1 or 2 to Normal, Change or Hot; mode 1
                // gives Prog and mode 2 gives Media. Any other value leaves Mode unchanged.
                switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode)
                {
                    case 0:
                        switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                        {
                            case 0:
                                pkb[appRow, appCol].Mode = ProgMode.Normal;
                                break;
                            case 1:
                                pkb[appRow, appCol].Mode = ProgMode.Change;
                                break;
                            case 2:
                                pkb[appRow, appCol].Mode = ProgMode.Hot;
                                break;
                        }
                        break;
                    case 1:
                        pkb[appRow, appCol].Mode = ProgMode.Prog;
                        break;
                    case 2:
                        pkb[appRow, appCol].Mode = ProgMode.Media;
                        break;
                }
            }
        }

        /// <summary>
        /// 通知设备切换到当前Memory
        /// </summary>
        void LoadDataToFIFO()
        {
            // With no connection, this raises EnabledLevel (only if it is below zero) to end the
            // import's disabled state, then sends nothing.
            if (NavigationViewModel.Instance.conn_index == -1)
            {
                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
                return;
            }
            // Queues one row with fixed command values in bytes 0 to 2 and the current memory
            // number in byte 3, then advances the ring like the other writers.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x05;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = NavigationViewModel.Instance.devCfg.keyMemNum;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        #endregion
    }
}
