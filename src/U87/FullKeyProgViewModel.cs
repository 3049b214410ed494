/*
 * Backs the full-keyboard programming page: it keeps a grid of on-screen key buttons in line with
 * the key configuration held in NavigationViewModel.Instance.fullKeyProg, and turns clicks into
 * edits of that configuration. LoadedCmd_Execute must run first, since it builds the pkb grid that
 * most helpers index. Physical key positions are mapped to grid positions through
 * KeyList.PhyToAppIndex. Lock and reset edits, and the memory read after an import, are queued as
 * command rows in the connected device's 512-slot sendBuf ring. Key press events are recorded into
 * whichever hook another view model holds, and sub-pages open by setting CurPage.
 */
using RenraDex.UserControl;
using RenraDex.Helpers;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// Page view model reached through the shared Instance. Its own commands are bound in the
    /// constructor, and the page lifecycle runs through the LoadedCmd, UnloadedCmd and PageCmd
    /// overrides.
    /// </summary>
    public class FullKeyProgViewModel : ViewModelBase
    {
        #region 单例模式
        private static FullKeyProgViewModel _instance;
        /// <summary>
        /// Created lazily on first read when nothing has been assigned, and the setter can replace
        /// it. The constructor is public, so other instances can exist, while LOCK and RESET read
        /// curPhyRow and curPhyCol through Instance rather than this.
        /// </summary>
        public static FullKeyProgViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FullKeyProgViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// Binds the four command properties declared in this class to their handlers of the same
        /// name.
        /// </summary>
        public FullKeyProgViewModel()
        {
            KeyLayerCmd     =  new RelayCommand(KeyLayerCmd_Execute);
            MemCmd          =  new RelayCommand(MemCmd_Execute);
            KeyCmd          =  new RelayCommand(KeyCmd_Execute);
            KeyUpDown       =  new RelayCommand(KeyUpDown_Execute);
        }
        #endregion

        /// <summary>
        /// Bound to key press and release events. Its parameter is the text "state,row,col" that
        /// KeyUpDown_Execute reads.
        /// </summary>
        public RelayCommand KeyUpDown { get => _keyUpDown; set => _keyUpDown = value; }
        private RelayCommand _keyUpDown;

        //按键部分
        public void KeyUpDown_Execute(object parameter)
        {
            // Does nothing while no sub-page is open. The hook comes from the first of the mode,
            // programming and layer view models that holds one, checked in that order, so a
            // mode-page hook wins over the others.
            if (CurPage != null)
            {
                Hook hook = null;
                if(ModModeViewModel.Instance.hook!=null)
                {
                    hook = ModModeViewModel.Instance.hook;
                }
                else if(ProgModeViewModel.Instance.hook!=null)
                {
                    hook = ProgModeViewModel.Instance.hook;
                }
                else if (KeyLayerViewModel.Instance.hook != null)
                {
                    hook = KeyLayerViewModel.Instance.hook;
                }

                // The parameter is split before the hook is known, because the page check below
                // also reads its first field.
                string[] para = parameter.ToString().Split(',');
                
                // With a hook, the event is appended to the hook's click FIFO as a type 0 entry
                // stamped with the timer's delay. For "1,3,5", the slot at writeAddr gets state 1,
                // row 3 and col 5. Convert.ToByte throws on fields that are not whole numbers from
                // 0 to 255, and fewer than three fields throw when indexed.
                if (hook != null)
                {                
                    Byte type = 0;
                    Byte state = Convert.ToByte(para[0]);
                    Byte row = Convert.ToByte(para[1]);
                    Byte col = Convert.ToByte(para[2]);
                                        
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = type;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
                    hook.clickKeyboardFIFO.writeAddr++;
                    // Wraps the write index so the FIFO is a ring of MAX_PROG_STEP slots: if that
                    // were 64, index 63 would advance to 64 and become 0.
                    hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;

                }
                else if(CurPage == new Uri("operation/progKeyboard/ProgPage.xaml", UriKind.Relative))
                {
                    // Reached only without any hook, while the programming sub-page is open (Uri
                    // equality compares the relative path). A first field of exactly "Ctrl" shows
                    // the programming tip, and any other first field hides it.
                    if (para[0] == "Ctrl")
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

        #region KBMode
        /// <summary>
        /// The named values start at 1, so the kbMode field's default of 0 matches neither until
        /// KeyMode is assigned.
        /// </summary>
        public enum KBMode
        {
            Select = 1,
            Record = 2
        }

        private KBMode kbMode;
        public KBMode KeyMode
        {
            get => kbMode;
            set => kbMode = value;
        }
        #endregion

        //混动模式的按键位置，由Fn和Ctrl按键持有
        private Thickness fnMargin = new Thickness(566, 237, 0, 0);         //左
        private Thickness ctrlMargin = new Thickness(513, 237, 0, 0);       //右

        /// <summary>
        /// Returns ctrlMargin instead of fnMargin while NavigationViewModel.Instance.FnCtrlSwap is
        /// set. CtrlMargin mirrors this, so the two keys' fixed positions trade places.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                Thickness result;
                if (NavigationViewModel.Instance.FnCtrlSwap)
                {
                    result = ctrlMargin;
                }
                else
                {
                    result = fnMargin;
                }
                return result;
            }
        }
        public Thickness CtrlMargin
        {
            get
            {
                Thickness result;
                if (NavigationViewModel.Instance.FnCtrlSwap)
                {
                    result = fnMargin;
                }
                else
                {
                    result = ctrlMargin;
                }
                return result;
            }
        }
        private Thickness selector_location;
        /// <summary>
        /// The setter raises the change notification by name through SetProperty, as
        /// SelectorVisible does. KeyCmd_Execute computes the value from the selected key's
        /// position.
        /// </summary>
        public Thickness SelectorLocation
        {
            get => selector_location;
            set
            {
                selector_location = value;
                SetProperty("SelectorLocation");
            }
        }

        /// <summary>
        /// Starts hidden. SelectorVisibleYes and SelectorReturn assign only when the state actually
        /// changes, so no notification fires for a no-op.
        /// </summary>
        private Visibility selectorVisible = Visibility.Hidden;

        public Visibility SelectorVisible
        {
            get => selectorVisible;
            set
            {
                selectorVisible = value;
                SetProperty("SelectorVisible");
            }
        }

        //绑定到FullKeyPage.xaml的列表按键模块
        public ProgKeyboardButton[,] pkb;

        //绑定到KeyCmd.Execute方法        
        public ProgKeyboardButton curKey;
        /// <summary>
        /// Physical row and column of the selected key, copied when KeyCmd_Execute selects it and
        /// later used by the LOCK and RESET page commands. They index fullKeyProg.key, whereas pkb
        /// is indexed by app row and column.
        /// </summary>
        public byte curPhyRow;
        public byte curPhyCol;
        
        

        //按键内存数
        public byte KeyMemNum
        {
            get
            {
                // Reads the live device config, so the value follows MemCmd_Execute. Views see a
                // change only when SetProperty("KeyMemNum") is raised, as in MemCmd_Execute and
                // UnloadedCmd_Execute.
                return NavigationViewModel.Instance.devCfg.keyMemNum;
            }
        }


        //-------------------------------layerKey-----------------------------------
        public string[] LayerKeyText
        {
            get
            {
                // Rebuilds the labels of the four layer keys on every read into the same textKey
                // array, so every caller receives one shared array. An active key shows the
                // KeyList.keyStr entry at its stored row and column; any other key shows a fixed
                // placeholder.
                for (int i = 0; i < 4; i++)
                {
                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                    {
                        int row = NavigationViewModel.Instance.layer_key[i].row;
                        int col = NavigationViewModel.Instance.layer_key[i].col;
                        textKey[i] = KeyList.keyStr[row, col].ToString();
                    }
                    else
                        textKey[i] = "无快键";
                }
                return textKey;
            }
        }

        public bool IsLayerKeyChecked
        {
            get
            {
                // Always false; nothing in this class sets a checked state.
                return false;
            }
        }
        /// <summary>
        /// -1 means no layer key slot has been chosen. KeyLayerCmd_Execute sets it from the command
        /// parameter before opening the layer page.
        /// </summary>
        public int cur_layer_key_index = -1;        
        private string[] textKey = new string[4];
        #region 按键命令
        private RelayCommand keyCmd;

        #region 页面导航命令

        public RelayCommand KeyCmd
        {
            get => keyCmd;
            set => keyCmd = value;
        }

        private RelayCommand memCmd;
        public RelayCommand MemCmd
        {
            get => memCmd;
            set => memCmd = value;
        }

        private RelayCommand keyLayerCmd;
        public RelayCommand KeyLayerCmd
        {
            get => keyLayerCmd;
            set => keyLayerCmd = value;
        }

        #endregion

        public override void LoadedCmd_Execute(object parameter)
        {
            // The button grid is 6 rows by 21 app columns, wider than the 6 by 17 physical key
            // table walked by ReloadKeyAll. Every child of the Grid passed in is cast to
            // ProgKeyboardButton, so the grid must hold only those. Two buttons with the same
            // AppRow and AppCol leave the later one in the slot.
            pkb = new ProgKeyboardButton[6, 21];
            foreach (ProgKeyboardButton kb in (parameter as Grid).Children)
            {
                pkb[kb.AppRow, kb.AppCol] = kb;
            }
            // Button states are synced only when a key configuration is loaded; the OPEN page
            // command then enables the page.
            if (NavigationViewModel.Instance.fullKeyProg != null)
            {
                ReloadKeyAll();
            }
            PageCmd.Execute(FullKeyProgPageCmd.OPEN.ToString());
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Returns the page to its unselected state: no sub-page, no selected key, hidden
            // selector. ProgFlagClear indexes pkb, so this relies on LoadedCmd_Execute having
            // built it, including when reached through SUB_CLOSE_OVER.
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
            ProgFlagClear();
            SetProperty("KeyMemNum");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter is parsed case-insensitively into FullKeyProgPageCmd. A string that
            // names no member makes Enum.Parse throw.
            FullKeyProgPageCmd cmd = (FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case FullKeyProgPageCmd.OPEN:
                    {
                        IsEnabled = true;
                        break;
                    }
                case FullKeyProgPageCmd.LOCK:
                    {
                        // Toggles the lock of the key last chosen in KeyCmd_Execute. It then goes
                        // back through PageCmd with SELECTOR_RETURN to hide the selector and
                        // deselect the key.
                        KeyLockSingle( Instance.curPhyRow, Instance.curPhyCol);
                        PageCmd.Execute(FullKeyProgPageCmd.SELECTOR_RETURN.ToString());
                        break;
                    }

                case FullKeyProgPageCmd.SELECTOR_RETURN:
                    {
                        SelectorReturn();
                        if(curKey !=null)
                        {
                            curKey.IsSelected = false;
                        }
                        break;
                    }
                case FullKeyProgPageCmd.RESET:
                    {
                        // Clears the chosen key's configuration, which happens only with a device
                        // connected, and then closes the selector the same way LOCK does.
                        ResetKey(Instance.curPhyRow, Instance.curPhyCol);
                        PageCmd.Execute(FullKeyProgPageCmd.SELECTOR_RETURN.ToString());
                        break;
                    }
                case FullKeyProgPageCmd.MOD:
                    {
                        // The three editor pages set CurPage and hide the selector but leave the
                        // key selected, so curPhyRow and curPhyCol still point at the key being
                        // edited.
                        CurPage = new Uri("operation/progKeyboard/ModPage.xaml", UriKind.Relative);
                        SelectorReturn();
                        break;
                    }
                case FullKeyProgPageCmd.PROG:
                    {
                        CurPage = new Uri("operation/progKeyboard/ProgPage.xaml", UriKind.Relative);
                        SelectorReturn();
                        break;
                    }
                case FullKeyProgPageCmd.MEDIA:
                    {
                        CurPage = new Uri("operation/progKeyboard/MediaPage.xaml", UriKind.Relative);
                        SelectorReturn();
                        break;
                    }
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    {
                        // Runs the same cleanup as unloading the page.
                        UnloadedCmd_Execute(null);
                        break;
                    }
                case FullKeyProgPageCmd.EXPORT:
                    {
                        // Exports the memory slot chosen by devCfg.keyMemNum to the selected file.
                        // The true argument is passed only on this export path; the import path
                        // below calls MemToBinFile with false and no file name.
                        SaveFileDialog saveFileDialog = new SaveFileDialog
                        {
                            Filter = "键盘配置文件(*.gkb)|*.gkb"
                        };
                        bool? result = saveFileDialog.ShowDialog();
                        if (result == true)
                        {
                           NavigationViewModel.Instance.MemToBinFile(
                                (NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, true, saveFileDialog.FileName);
                        }
                        break;
                    }
                case FullKeyProgPageCmd.IMPORT:
                    {
                        // Lowers EnabledLevel before the dialog opens. Each path below that ends
                        // the import raises it again, but only while it is below zero. The
                        // exception is when a device is connected: a memory read command is queued
                        // instead, and the level is left lowered here.
                        MainWindowViewModel.Instance.EnabledLevel -= 1;
                        OpenFileDialog fileDialog = new OpenFileDialog
                        {
                            Filter = "键盘配置文件(*.gkb)|*.gkb"
                        };
                        bool? result = fileDialog.ShowDialog();
                        if (result == true)
                        {
                            bool ret = 
                                NavigationViewModel.Instance.BinFileToMem(
                                (NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, fileDialog.FileName);
                            // A failed load returns without reloading the buttons or touching the
                            // device.
                            if (ret==false)
                            {
                                if (MainWindowViewModel.Instance.EnabledLevel<0)
                                {
                                    MainWindowViewModel.Instance.EnabledLevel += 1;
                                }

                                return;
                            }

                            // After a good load, MemToBinFile is called with false and no file
                            // name, the buttons are refreshed from fullKeyProg, and the device is
                            // asked to read the memory slot.
                            NavigationViewModel.Instance.MemToBinFile(
                                (NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, false, null);
                            this.ReloadKeyAll();
                            if (NavigationViewModel.Instance.conn_index != -1)
                            {
                                this.SendHidCmdMemRead();
                            }
                            else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel += 1;
                            }
                        }
                        else
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel += 1;
                            }

                        }
                        break;
                    }
            }
        }
        #endregion

        #region 绑定方法
        /**
         * 作用：单独更改选中的按键位置区域的值来触发PropertyChanged事件，随后刷新视图
         * 本页面调用位置：按键状态改变时
         */
        public void KeyCmd_Execute(object parameter)
        {
            // Acts only when no sub-page is open and the clicked ProgKeyboardButton has the Normal
            // style and is already selected; any other parameter type makes the as cast yield null
            // and the property read throw. The selector is centred on the key, shifted by 50 and
            // 28, and pulled back by 95 on both axes. A key at left 100, top 60, with width and
            // height 40, gives 100+20+50-95 = 75 and 60+20+28-95 = 13.
            if (CurPage == null && (parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal && (parameter as ProgKeyboardButton).IsSelected == true)
            {
                curKey = parameter as ProgKeyboardButton;
                curPhyRow = curKey.PhyRow;
                curPhyCol = curKey.PhyCol;
                SelectorLocation = new Thickness((curKey.Margin.Left + curKey.Width / 2) + 50 - 95, (curKey.Margin.Top + curKey.Height / 2) + 28 - 95, 0, 0);
                SelectorVisibleYes();
            }
        }
        //定义命令，使用右键把当前按键赋值到按键层
        public void KeyLayerCmd_Execute(object parameter)
        {
            // Closes the selector and deselects the current key before opening the layer page, so
            // no selection outlives the switch. The parameter must convert to an int, which
            // becomes cur_layer_key_index.
            SelectorReturn();
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            cur_layer_key_index = Convert.ToInt32(parameter);
            CurPage = new Uri("KeyLayerPage.xaml", UriKind.Relative);
        }

        public void MemCmd_Execute(object parameter)
        {
            // Closes any sub-page, hides the selector and, once the grid exists, deselects every
            // button before switching memory.
            CurPage = null;
            SelectorReturn();
            if (pkb != null) KeySelectedClear();

            // M1 and M2, or their alternative labels, also point fullKeyProg at their stored
            // tables and refresh the buttons. M3 and M4 change only keyMemNum and leave
            // fullKeyProg and the buttons as they were. An unmatched parameter changes nothing
            // here.
            switch (parameter.ToString())
            {
                case "M1":
                case "内存1":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                    ReloadKeyAll();
                    break;
                case "M2":
                case "内存2":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                    ReloadKeyAll();
                    break;
                case "M3":
                case "内存3":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 2;
                    break;
                case "M4":
                case "内存4":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 3;
                    break;
            }
            // Every case label above is longer than one character, so any matched parameter
            // increments newTaskID. Only a one-character parameter takes the else branch and
            // raises the KeyMemNum notification. For "M2", keyMemNum becomes 1, the M2 table is
            // loaded and newTaskID goes up by one.
            if (parameter.ToString().Length > 1)
            {
                NavigationViewModel.Instance.newTaskID++;
            }
            else
            {
                SetProperty("KeyMemNum");
            }
        }
        #endregion

        #region HelperFunc
        private void SelectorVisibleYes()
        {
            // Assigns only on a change, so the setter's notification is not raised needlessly.
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        private void SelectorReturn()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }
        /**
        * 作用：锁定某个按键
        * 参数：按键的物理位置
        * 本页面调用次数：1
        */
        private void KeyLockSingle(byte phyRow, byte phyCol)
        {
            // Nothing happens without a connected device. EnabledLevel is lowered before the
            // command is queued and is not raised again in this method.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel -= 1;
                Byte phyRow1 = phyRow;
                Byte phyCol1 = phyCol;
                // fullKeyProg.key is indexed by physical position and pkb by app position, so the
                // copies are converted while the originals stay physical.
                KeyList.PhyToAppIndex(ref phyRow1, ref phyCol1);

                // Flips the stored lock between 1 and 0 and mirrors it on the button. Any other
                // stored value is left as is, and the button is not touched.
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)           //若按键已锁定
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                    pkb[phyRow1,phyCol1].IsLocked = false;

                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)        //若按键未锁定
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 1;
                    pkb[phyRow1, phyCol1].IsLocked = true;
                }

                // Fills one row of the connection's send ring. Bytes 0 to 2 hold 0x08, 0x03, 0x01;
                // byte 6 holds the physical row and byte 7 the physical column. Byte 8 holds the
                // new lock value shifted into the high nibble, so locked 1 is sent as 0x10 and 0
                // as 0x00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x01;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked << 4);

                // The write index is advanced and wrapped at 512, so slot 511 is followed by slot
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            // Returns the key's remap settings to zero and points its target back at the key's own
            // app row and column, read from its button. For this, pkb must be built and must hold
            // a button at the mapped position.
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0;
            Byte phyRow1 = phyRow;
            Byte phyCol1 = phyCol;
            KeyList.PhyToAppIndex(ref phyRow1, ref phyCol1);
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyCol = pkb[phyRow1, phyCol1].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyRow = pkb[phyRow1, phyCol1].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseButton = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseWheel = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseX = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseY = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.type = 0;
        }
        public void Key_ProgReset(byte phyRow, byte phyCol)
        {
            // Clears the macro: no steps, no combo or roll, and null step arrays. The roll delay
            // returns to 30 rather than zero.
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.isRoll = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.isComboMode = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.rollDelay = 30;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.step = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.interval = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.keyCol = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.keyRow = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.mouseButton = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.status = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.type = null;
        }
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            // Media settings reset to index 1 with zero data.
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0;
        }
        public void ResetKey(byte phyRow, byte phyCol)
        {
            // Acts only with a device connected. The key is set to mode 0 and unlocked, and its
            // remap, macro and media settings are reset before the step total is recomputed, since
            // a cleared macro lowers it.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel -= 1;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;

                Key_ModReset(phyRow, phyCol);
                Key_ProgReset(phyRow, phyCol);
                Key_MediaReset(phyRow, phyCol);
                UInt16 allStep = UpdateAllStep();


                // Bytes 4 and 5 carry the new step total, low byte first: 300 is 0x012C, so byte 4
                // is 0x2C and byte 5 is 0x01. Bytes 0 to 2 are 0x08, 0x03, 0x02, and bytes 6 and 7
                // hold the physical row and column, as in KeyLockSingle.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)allStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(allStep >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x02;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // The button is refreshed afterwards so it shows the Normal mode and unlocked
                // state just stored.
                ReloadKey(phyRow, phyCol);
            }
            
        }
        public UInt16 UpdateAllStep()
        {
            // Adds up the macro step counts of every key in mode 1 over the 6 by 17 physical table
            // and stores the sum in fullKeyProg.allStep. Unless checked arithmetic is enabled, the
            // UInt16 sum wraps past 65535.
            UInt16 stepSum = 0;
            for (int row = 0; row < 6; row++)
            {
                for (int col = 0; col < 17; col++)
                {
                    if (NavigationViewModel.Instance.fullKeyProg.key[row, col].mode == 1)
                    {
                        stepSum += NavigationViewModel.Instance.fullKeyProg.key[row, col].prog.step;
                    }
                }
            }
            NavigationViewModel.Instance.fullKeyProg.allStep = stepSum;
            return stepSum;
        }
        private void ReloadKeyAll()
        {
            // Walks every physical position. ReloadKey itself skips positions with no button, and
            // skips everything before the grid is built.
            for (byte phyRow = 0; phyRow < 6; phyRow++)
            {
                for (byte phyCol = 0; phyCol < 17; phyCol++)
                {
                    ReloadKey(phyRow, phyCol);
                }
            }
        }
        public void KeySelectedClear()
        {
            // The three clear helpers walk the full 6 by 21 app grid and skip empty cells. They
            // need LoadedCmd_Execute to have built pkb.
            for (int row = 0; row < 6; row++)
            {
                for (int col = 0; col < 21; col++)
                {
                    if (pkb[row, col] != null)
                    {
                        pkb[row, col].IsSelected = false;
                    }
                }
            }
        }
        public void KeyDownClear()
        {
            for (int row = 0; row < 6; row++)
            {
                for (int col = 0; col < 21; col++)
                {
                    if (pkb[row, col] != null)
                    {
                        pkb[row, col].IsKeyDown = false;
                    }
                }
            }
        }
        public void ProgFlagClear()
        {
            for (int row = 0; row < 6; row++)
            {
                for (int col = 0; col < 21; col++)
                {
                    if (pkb[row, col] != null)
                    {
                        pkb[row, col].ProgFlagVisible = false;
                    }
                }
            }
        }
        public void ProgFlagInit(ProgKey progKey)
        {
            // Marks every key used by a type 0 step of the macro; steps of other types are
            // skipped. keyRow and keyCol are used directly as pkb indices, so they are app
            // positions, and each array must hold at least step entries.
            for (int i = 0; i < progKey.step; i++)
            {
                int curCol = progKey.keyCol[i];
                int curRow = progKey.keyRow[i];
                if (progKey.type[i] == 0 && pkb[curRow, curCol] != null)
                {
                    pkb[curRow, curCol].ProgFlagVisible = true;
                }
            }
        }
        /**
        * 作用：根据phyRow、phyCol刷新按钮的显示
        */
        public void ReloadKey(byte phyRow, byte phyCol)
        {
            // Works on copies so the physical indices stay available for fullKeyProg.key while the
            // copies become the pkb position.
            Byte phyRow1 = phyRow;
            Byte phyCol1 = phyCol;
            KeyList.PhyToAppIndex(ref phyRow1, ref phyCol1);
            
            // Skips the key when the grid, its button or the key table is missing, so it is safe
            // to call before the page loads.
            if (this.pkb!=null&&pkb[phyRow1, phyCol1] != null&& NavigationViewModel.Instance.fullKeyProg != null)
            {
                // Only the stored values 1 and 0 change the lock display.
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)           //若按键已锁定
                {
                    pkb[phyRow1, phyCol1].IsLocked = true;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)        //若按键未锁定
                {
                    pkb[phyRow1, phyCol1].IsLocked = false;
                }
                // Mode 0 picks the button mode from mod.mode: 0 is Normal, 1 is Change and 2 is
                // Hot. Mode 1 shows Prog and mode 2 shows Media. Any other value leaves the
                // button's mode unchanged.
                switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode)
                {
                    case 0:
                        switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                        {
                            case 0:
                                pkb[phyRow1, phyCol1].Mode = ProgMode.Normal;
                                break;
                            case 1:
                                pkb[phyRow1, phyCol1].Mode = ProgMode.Change;
                                break;
                            case 2:
                                pkb[phyRow1, phyCol1].Mode = ProgMode.Hot;
                                break;
                        }
                        break;
                    case 1:
                        pkb[phyRow1, phyCol1].Mode = ProgMode.Prog;

                        break;
                    case 2:
                        pkb[phyRow1, phyCol1].Mode = ProgMode.Media;
                        break;
                }
            }

        }
        private void SendHidCmdMemRead()
        {
            // Queues a read of the current memory slot: bytes 0 to 2 are 0x08, 0x03, 0x05, and
            // byte 3 is keyMemNum. It indexes fastConnList with conn_index without checking it, so
            // callers must first confirm it is not -1, as the import path does.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x05;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = NavigationViewModel.Instance.devCfg.keyMemNum;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        #endregion
    }
}
