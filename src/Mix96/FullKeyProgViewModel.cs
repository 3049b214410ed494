/*
 * Edits the per-key programming of a 6-row keyboard and mirrors it onto on-screen key buttons. The
 * buttons sit in pkb, indexed by app row and column. The stored settings in
 * NavigationViewModel.Instance.fullKeyProg are indexed by physical row and column, so
 * KeyList.PhyToAppIndex converts between the two. LoadedCmd_Execute fills pkb and must run before
 * anything that touches it. KeyCmd_Execute then records the clicked key and places a selector, and
 * the LOCK and RESET page commands act on that key and queue HID command rows for the connected
 * device in a send buffer whose write index wraps at 512. MemCmd_Execute switches memory banks,
 * IMPORT and EXPORT move a bank to and from a .bin file, and KeyUpDown_Execute feeds key events to
 * whichever other view model is recording.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using RenraDex.Helpers;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.Mix96
{
    public class FullKeyProgViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the lazily created shared object; the Instance setter can replace it.
        /// </summary>
        private static FullKeyProgViewModel _instance;

        /// 单件模式
        public static FullKeyProgViewModel Instance
        {
            // Creates the object on first read, so every caller going through Instance shares one
            // set of fields such as pkb and curPhyRow, while the public constructor can still
            // build separate objects.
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

        /// <summary>
        /// Wires each of the four commands declared in this class to its handler before any binding
        /// can invoke it.
        /// </summary>
        public FullKeyProgViewModel()
        {
            KeyLayerCmd = new RelayCommand(KeyLayerCmd_Execute);
            MemCmd = new RelayCommand(MemCmd_Execute);
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }

        private RelayCommand _KeyUpDown;

        public RelayCommand KeyUpDown
        {
            get
            {
                return _KeyUpDown;
            }
            set
            {
                _KeyUpDown = value;
            }
        }

        /// <summary>
        /// The parameter is a comma-separated string "state,row,col", so "1,2,5" gives state 1, row
        /// 2, col 5. Nothing happens while CurPage is null, that is, while no sub page is open.
        /// Convert.ToByte throws on text that is not a whole number from 0 to 255.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            /// 不为全键盘编程下
            if (CurPage != null)
            {
                /// 录制宏模式
                Hook hook = null;
                // The hooks are checked in a fixed order: macro recording first, then full-key
                // programming, then layer-key programming. The first view model with a live hook
                // receives the event and the rest are ignored.
                if (ModModeViewModel.Instance.hook != null)
                {
                    hook = ModModeViewModel.Instance.hook;
                }
                /// 全键编程模式
                else if (ProgModeViewModel.Instance.hook != null)
                {
                    hook = ProgModeViewModel.Instance.hook;
                }
                /// 层键编程模式
                else if (KeyLayerViewModel.Instance.hook != null)
                {
                    hook = KeyLayerViewModel.Instance.hook;
                }
                // parameter.ToString() throws when the parameter is null; Split always yields at
                // least one part, so paras[0] exists even without commas.
                string[] paras = parameter.ToString().Split(',');
                if (hook != null)
                {
                    byte state = Convert.ToByte(paras[0]);
                    byte row = Convert.ToByte(paras[1]);
                    byte col = Convert.ToByte(paras[2]);
                    // Each event fills the FIFO slot at writeAddr with the keyboard click type,
                    // the delay measured by progTim since the previous event, and the state, row
                    // and col taken from the parameter.
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = (byte)Hook.ClickType.KEYBOARD;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
                    // Advances the write index as a ring: if MAX_PROG_STEP were 100, index 99
                    // would move to 0 and the oldest slots would be overwritten.
                    hook.clickKeyboardFIFO.writeAddr++;
                    hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                }
                else if(CurPage == new Uri("Keyboard/Mix96/FullKeyProgPage.xaml", UriKind.Relative))
                {
                    // Uri equality compares values, so the fresh relative Uri above matches the
                    // one PageCmd PROG stores; on that page a state of "1" shows the programming
                    // tip and any other state hides it.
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

        /// <summary>
        /// 键盘的模式
        /// </summary>
        private KBMode _KeyMode;
        /// <summary>
        /// A plain property with no change notification, so bindings see a new value only when they
        /// read it again.
        /// </summary>
        public KBMode KeyMode
        {
            get
            {
                return _KeyMode;
            }
            set
            {
                _KeyMode = value;
            }
        }

        public enum KBMode
        {
            Select = 1,
            Record = 2,
        }

        // 这个组件
        private Thickness _SelectorLocation;
        /// <summary>
        /// Raises PropertyChanged on every set, even for an equal value; KeyCmd_Execute computes
        /// the value from the selected button's margin and size.
        /// </summary>
        public Thickness SelectorLocation
        {
            get
            {
                return _SelectorLocation;
            }
            set
            {
                _SelectorLocation = value;
                RaisePropertyChanged("SelectorLocation");
            }
        }

        /// <summary>
        /// 选中键状态
        /// </summary>
        private Visibility _SelectorVisible = Visibility.Hidden;
        /// <summary>
        /// Starts Hidden; SetSelectedBoxVisiable and SetSelectedBoxHidden assign it only when the
        /// value actually changes, which avoids redundant notifications.
        /// </summary>
        public Visibility SelectorVisible
        {
            get
            {
                return _SelectorVisible;
            }
            set
            {
                _SelectorVisible = value;
                RaisePropertyChanged("SelectorVisible");
            }
        }

        /// <summary>
        /// The Fn and Ctrl positions swap while NavigationViewModel.Instance.FnCtrlSwap is set:
        /// FnMargin then returns the Ctrl position (513, 237) and CtrlMargin returns the Fn
        /// position (566, 237).
        /// </summary>
        private Thickness _FnMargin = new Thickness(566, 237, 0, 0);

        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnCtrlSwap)
                {
                    return _CtrlMargin;
                }
                else
                {
                    return _FnMargin;
                }
            }
        }

        private Thickness _CtrlMargin = new Thickness(513, 237, 0, 0);
        public Thickness CtrlMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnCtrlSwap)
                {
                    return _FnMargin;
                }
                else
                {
                    return _CtrlMargin;
                }
            }
        }

        /// <summary>
        /// App-side button grid of 6 rows by 19 columns, indexed by each button's AppRow and
        /// AppCol. It stays null until LoadedCmd_Execute runs, and slots without a button stay
        /// null, which is why the loops below test each slot.
        /// </summary>
        public ProgKeyboardButton[,] pkb;

        /// <summary>
        /// The last key accepted by KeyCmd_Execute; curPhyRow and curPhyCol keep its physical
        /// coordinates, which index fullKeyProg.key and go into the device commands.
        /// </summary>
        public ProgKeyboardButton curKey = null;
        public byte curPhyRow;
        public byte curPhyCol;

        /// <summary>
        /// Index of the layer key chosen through KeyLayerCmd; it stays -1 until that command runs.
        /// </summary>
        public int cur_layer_key_index = -1;
        /// <summary>
        /// 为KeySystemPage中的显示层键功能
        /// </summary>
        private string[] _LayerKeyText = new string[4];

        /// <summary>
        /// Reads devCfg.keyMemNum directly with no backing field, so MemCmd_Execute raises the
        /// KeyMemNum notification itself after changing the value.
        /// </summary>
        public byte KeyMemNum
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.keyMemNum;
            }
        }
        
        /// <summary>
        /// Rebuilds all four entries on each read and returns the same array. An active layer key
        /// shows the label from KeyList.keyStr at its row and col, and an inactive one shows "--".
        /// UnloadedCmd_Execute raises LayerKeyText so bindings read it again.
        /// </summary>
        public string[] LayerKeyText
        {
            get
            {
                for (int i = 0; i < 4; ++i)
                {
                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                    {
                        int row = NavigationViewModel.Instance.layer_key[i].row;
                        int col = NavigationViewModel.Instance.layer_key[i].col;
                        _LayerKeyText[i] = KeyList.keyStr[row, col].ToString();
                    }
                    else
                    {
                        _LayerKeyText[i] = "--";
                    }
                }
                return _LayerKeyText;
            }
        }

        /// <summary>
        /// Always false; nothing in this class changes it.
        /// </summary>
        public bool IsLayerKeyChecked
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Expects a Grid whose children are all ProgKeyboardButton; the foreach casts each child
        /// and throws InvalidCastException on any other element. If two buttons share AppRow and
        /// AppCol, only the later one stays in pkb. Stored programming is shown only when
        /// fullKeyProg is already set, and the page is then enabled through PageCmd OPEN.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            pkb = new ProgKeyboardButton[6, 19];
            Grid g = parameter as Grid;
            foreach (ProgKeyboardButton bt_g in g.Children)
            {
                pkb[bt_g.AppRow, bt_g.AppCol] = bt_g;
            }
            if (NavigationViewModel.Instance.fullKeyProg != null)
            {
                ReloadKeys();
            }
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Closes any sub page, deselects the current key and hides the selector. ProgFlagClear
        /// dereferences pkb, so this requires LoadedCmd_Execute to have run first.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (CurPage != null)
            {
                CurPage = null;
            }

            /// 取消选中按键并隐藏选中矩形框
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }

            ProgFlagClear();
            RaisePropertyChanged("LayerKeyText");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case, so "open" and "OPEN" both work. A string that names no
            // FullKeyProgPageCmd member throws ArgumentException, and a non-string parameter
            // throws InvalidCastException at the cast.
            FullKeyProgPageCmd pageCmd = (FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (String)parameter, true);
            switch (pageCmd)
            {
                case FullKeyProgPageCmd.OPEN:
                    this.IsEnabled = true;
                    break;
                case FullKeyProgPageCmd.LOCK:
                    // Lock and reset act on the physical coordinates stored by KeyCmd_Execute.
                    // They then close the selector.
                    LockCurKey(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case FullKeyProgPageCmd.SELECTOR_RETURN:
                    SetSelectedBoxHidden();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;
                case FullKeyProgPageCmd.RESET:
                    ResetKey(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                // Each sub page opens by setting CurPage. While it is non-null, KeyCmd_Execute
                // ignores key clicks and KeyUpDown_Execute starts handling events.
                case FullKeyProgPageCmd.MOD:
                    CurPage = new Uri("Keyboard/Mix96/FullKeyProgModPage.xaml", UriKind.Relative);
                    SetSelectedBoxHidden();
                    break;
                case FullKeyProgPageCmd.PROG:
                    CurPage = new Uri("Keyboard/Mix96/FullKeyProgPage.xaml", UriKind.Relative);
                    SetSelectedBoxHidden();
                    break;
                case FullKeyProgPageCmd.MEDIA:
                    CurPage = new Uri("Keyboard/Mix96/FullKeyProgMediaPage.xaml", UriKind.Relative);
                    SetSelectedBoxHidden();
                    break;
                // Reuses the unload path, so closing a sub page leaves the same state as leaving
                // the page.
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    UnloadedCmd_Execute(null);
                    break;
                case FullKeyProgPageCmd.EXPORT:
                {
                    // Writes the bank selected by devCfg.keyMemNum to the chosen file; any dialog
                    // result other than true writes nothing.
                    SaveFileDialog sfd = new SaveFileDialog();
                    sfd.Filter = "BIN文件(*.bin)|*.bin";
                    bool? t = sfd.ShowDialog();
                    if (t == true)
                    {
                        // 导出
                        NavigationViewModel.MEM_NUM mem_num = (NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum;
                        NavigationViewModel.Instance.MemToBinFile(mem_num, true, sfd.FileName);
                    }
                } break;                        
                case FullKeyProgPageCmd.IMPORT:
                {
                    // EnabledLevel is lowered before the dialog. It is raised again on cancel, on
                    // a failed load, and on a successful load with no device connected. Each raise
                    // happens only while the level is below zero, so these steps never lift it
                    // above zero. After a successful load with a device connected,
                    // SentIapCmdProcess queues its row and this method leaves the level lowered.
                    MainWindowViewModel.Instance.EnabledLevel--;
                    OpenFileDialog ofd = new OpenFileDialog();
                    ofd.Filter = "BIN文件(*.bin)|*.bin";
                    bool? t = ofd.ShowDialog();
                    if (t == true)
                    {
                        bool is_succ = NavigationViewModel.Instance.BinFileToMem((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, ofd.FileName);
                        if (is_succ)
                        {
                            // After a successful load the bank goes to MemToBinFile with false and
                            // no file name, then every button is refreshed from the loaded data
                            // before the device command is queued.
                            NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, false, null);
                            ReloadKeys();
                            if (NavigationViewModel.Instance.conn_index != -1)
                            {
                                SentIapCmdProcess();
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
                        // 未导入
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel.Instance.EnabledLevel++;
                        }
                    }
                }                    
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 按键事件
        /// </summary>
        private RelayCommand _KeyCmd;
        public RelayCommand KeyCmd
        {
            get
            {
                return _KeyCmd;
            }
            set
            {
                _KeyCmd = value;
            }
        }

        /// <summary>
        /// 内存切换按钮事件
        /// </summary>
        private RelayCommand _MemCmd;
        public RelayCommand MemCmd
        {
            get
            {
                return _MemCmd;
            }
            set
            {
                _MemCmd = value;
            }
        }

        /// <summary>
        /// 层键切换按钮事件
        /// </summary>
        private RelayCommand _KeyLayerCmd;
        public RelayCommand KeyLayerCmd
        {
            get
            {
                return _KeyLayerCmd;
            }
            set
            {
                _KeyLayerCmd = value;
            }
        }

        public void KeyCmd_Execute(object parameter)
        {           
            // A key only becomes current when no sub page is open, it has the Normal style, and
            // its IsSelected is already true by the time the command runs.
            if (CurPage == null &&
                (parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal &&
                (parameter as ProgKeyboardButton).IsSelected)
            {
                // These three fields are the whole selection state; the LOCK and RESET page
                // commands read curPhyRow and curPhyCol later.
                curKey = parameter as ProgKeyboardButton;
                curPhyRow = curKey.PhyRow;
                curPhyCol = curKey.PhyCol;
                // The selector is placed relative to the key centre. For a key with margin left
                // 100, top 200 and size 40 by 40, the location is (100 + 20 + 50 - 95, 200 + 20 +
                // 28 - 95) = (75, 153).
                SelectorLocation = new Thickness(curKey.Margin.Left + curKey.Width / 2 + 50 - 95, curKey.Margin.Top + curKey.Height / 2 + 28 - 95, 0, 0);
                SetSelectedBoxVisiable();
            }
        }
        /// <summary>
        /// Hides the selector and deselects the current key before opening the layer page. The
        /// parameter goes through Convert.ToInt32, so "2" selects layer key index 2 and non-numeric
        /// text throws.
        /// </summary>
        public void KeyLayerCmd_Execute(object parameter)
        {
            SetSelectedBoxHidden();
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            cur_layer_key_index = Convert.ToInt32(parameter);
                        
            CurPage = new Uri("Keyboard/Mix96/FullKeyProgLayerPage.xaml", UriKind.Relative);
        }
        
        /// <summary>
        /// Accepts "keyN" or "N" for banks 0 to 3. Banks 0 and 1 also point fullKeyProg at
        /// fullKeyProgM1 or fullKeyProgM2 and refresh every button; banks 2 and 3 only change
        /// keyMemNum. Any other value changes no bank but still closes the sub page and clears the
        /// selection.
        /// </summary>
        public void MemCmd_Execute(object parameter)
        {
            CurPage = null;
            SetSelectedBoxHidden();
            // Clearing selections needs pkb, which exists only after the page has loaded.
            if (pkb != null) KeySelectedClear();
            string para = parameter.ToString();
            switch (para)
            {
                case "key0":
                case "0":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                    ReloadKeys();
                    break;
                case "key1":
                case "1":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                    ReloadKeys();
                    break;
                case "key2":
                case "2":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 2;
                    break;
                case "key3":
                case "3":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 3;
                    break;
                default: break;
            }
            // The length of the parameter picks the follow-up. Longer text such as "key1"
            // increments newTaskID, while a single character such as "1" raises the KeyMemNum
            // notification instead.
            if (parameter.ToString().Length > 1)
            {
                NavigationViewModel.Instance.newTaskID++;
            }
            else
            {
                RaisePropertyChanged("KeyMemNum");
            }
        }

        private void SetSelectedBoxVisiable()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        private void SetSelectedBoxHidden()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 锁定和解锁键
        /// </summary>
        private void LockCurKey(byte phyRow, byte phyCol)
        {
            // Acts only while a device is connected, that is, while conn_index is not -1. The
            // stored lock state of the physical key toggles between Locked and UnLocked, and the
            // matching button follows. Any other stored value is left as it is, yet the command
            // row is still queued. EnabledLevel is lowered here and not raised again in this
            // method.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                byte appRow__ = phyRow;
                byte appCol__ = phyCol;
                // fullKeyProg.key uses physical coordinates and pkb uses app coordinates, so the
                // button is found through copies of the pair converted by PhyToAppIndex.
                KeyList.PhyToAppIndex(ref appRow__, ref appCol__);

                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == (byte)FullKeyProg.LockState.UnLocked)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = (byte)FullKeyProg.LockState.Locked;
                    pkb[appRow__, appCol__].IsLocked = true;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == (byte)FullKeyProg.LockState.Locked)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = (byte)FullKeyProg.LockState.UnLocked;
                    pkb[appRow__, appCol__].IsLocked = false;
                }
                // 发送指令
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x01;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked << 4);
                // The send buffer is used as a ring of 512 rows, so writeAddr 511 advances to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Restores a key's mod settings to a plain mapping: mode and type 0, no mouse action, and
        /// keyRow and keyCol set to the app coordinates of that key's own button. Those coordinates
        /// are read from pkb, so the page must be loaded and the slot must hold a button.
        /// </summary>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0;
            byte appRow__ = phyRow;
            byte appCol__ = phyCol;
            KeyList.PhyToAppIndex(ref appRow__, ref appCol__);
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyCol = pkb[appRow__, appCol__].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyRow = pkb[appRow__, appCol__].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseButton = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseWheel = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseX = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseY = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.type = 0;
        }

        /// <summary>
        /// Clears the macro: step 0, rollDelay 30 and every step array set to null. With step at 0,
        /// ProgFlagInit never indexes those null arrays for this key.
        /// </summary>
        public void Key_ProgReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.isRoll = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.rollDelay = 30;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.step = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.interval = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.keyCol = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.keyRow = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.mouseButton = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.status = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.type = null;
        }

        /// <summary>
        /// Media settings return to index 1 with data 0.
        /// </summary>
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0;
        }

        /// <summary>
        /// 编程重置按键
        /// </summary>
        /// <param name="phyRow"></param>
        /// <param name="phyCol"></param>
        public void ResetKey(byte phyRow, byte phyCol)
        {
            // Also needs a connected device and lowers EnabledLevel without raising it. Order
            // matters: Key_ProgReset sets this key's step to 0 before UpdateAllStep runs, so the
            // total sent to the device no longer counts its macro. ReloadKey then refreshes the
            // button from the reset data.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;

                Key_ModReset(phyRow, phyCol);
                Key_ProgReset(phyRow, phyCol);
                Key_MediaReset(phyRow, phyCol);

                ushort all_step = UpdateAllStep();
                // The total goes out low byte first in bytes 4 and 5, so a total of 300 is sent as
                // 44 (300 & 0xFF) and 1 (300 >> 8). Byte 2 is 0x02 for this command, and bytes 6
                // and 7 hold the physical row and column as in LockCurKey.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)all_step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(all_step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x02;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                ReloadKey(phyRow, phyCol);
            }
        }

        /// <summary>
        /// Adds prog.step over the 6 by 18 physical keys whose mode is PROG, stores the sum in
        /// fullKeyProg.allStep and returns it; two macro keys with 10 and 25 steps give 35. In C#'s
        /// default unchecked arithmetic, a sum above 65535 wraps around.
        /// </summary>
        public ushort UpdateAllStep()
        {
            ushort all_step = 0;
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 18; j++)
                {
                    if (NavigationViewModel.Instance.fullKeyProg.key[i, j].mode == (byte)KEY_MODE.PROG)
                    {
                        all_step += NavigationViewModel.Instance.fullKeyProg.key[i, j].prog.step;
                    }
                }
            }
            NavigationViewModel.Instance.fullKeyProg.allStep = all_step;
            return all_step;
        }

        /// <summary>
        /// JSON转换成指令后，启动IAP过程
        /// </summary>
        private void SentIapCmdProcess()
        {
            // Queues a single row with 0x08, 0x03 and 0x05 in bytes 0 to 2 and the current bank
            // number in byte 3. It indexes fastConnList with conn_index, so the IMPORT case calls
            // it only when conn_index is not -1.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x05;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = NavigationViewModel.Instance.devCfg.keyMemNum;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// 载入键盘编程信息
        /// </summary>
        private void ReloadKeys()
        {
            // 6行数据
            for (byte row = 0; row < 6; row++)
            {
                // 18列数据
                for (byte col = 0; col < 18; col++)
                {
                    // Walks the physical 6 by 18 layout rather than the 19-column app grid.
                    // ReloadKey skips positions without a button, and it does nothing while pkb or
                    // fullKeyProg is null.
                    ReloadKey(row, col);
                }
            }
        }
        /// <summary>
        /// This and the two clearing loops below walk the app grid of 6 by 19, skip empty slots,
        /// and require pkb to be set.
        /// </summary>
        public void KeySelectedClear()
        {
            for (int row = 0; row < 6; ++row)
            {
                for (int col = 0; col < 19; ++col)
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
            for (int row = 0; row < 6; ++row)
            {
                for (int col = 0; col < 19; ++col)
                {
                    if (pkb[row, col] != null)
                    {
                        pkb[row, col].IsKeyDown = false;
                    }
                }
            }
        }

        /// <summary>
        /// 清除所有编程步骤按键的标记显示（首先初始化）
        /// </summary>
        public void ProgFlagClear()
        {
            // Run this before ProgFlagInit, which only sets flags and never clears them.
            for (int row = 0; row < 6; row++)
            {
                for (int col = 0; col < 19; col++)
                {  
                    if (pkb[row, col] != null)
                    {  
                        pkb[row, col].ProgFlagVisible = false;
                    }
                }
            }
        }
        /// <summary>
        /// Marks the button of each KEY-type step of a macro. keyRow and keyCol index pkb directly,
        /// so they hold app coordinates, and a value outside 6 by 19 throws
        /// IndexOutOfRangeException. The method dereferences pkb, so it needs the page loaded.
        /// </summary>
        public void ProgFlagInit(ProgKey progKey)
        {
            for (int i = 0; i < progKey.step; ++i)
            {
                int col = progKey.keyCol[i];
                int row = progKey.keyRow[i];
                if ((progKey.type[i] == (byte)KEY_TYPE.KEY) && (pkb[row,col] != null))
                {
                    pkb[row, col].ProgFlagVisible = true;
                }
            }
        }

        /// <summary>
        /// 更新某个键的编程信息
        /// </summary>
        /// <param name="phyRow">键的行号</param>
        /// <param name="phyCol">键的列号</param>
        public void ReloadKey(byte phyRow, byte phyCol)
        {
            // Converts the physical pair to app coordinates and copies the stored state onto that
            // button: first the lock flag, then the button mode from the key mode, with MOD keys
            // split by their mod mode into Normal, Change or Hot. Stored values that match none of
            // the cases leave the button's previous lock flag or mode in place.
            byte appRow_ = phyRow;
            byte appCol_ = phyCol;
            KeyList.PhyToAppIndex(ref appRow_, ref appCol_);
            // This guard lets ReloadKeys and ResetKey call the method before the page loads, and
            // for physical positions that have no button.
            if ((pkb != null) && (pkb[appRow_, appCol_] != null) && (NavigationViewModel.Instance.fullKeyProg != null))
            {
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == (byte)FullKeyProg.LockState.Locked)
                {
                    pkb[appRow_, appCol_].IsLocked = true;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == (byte)FullKeyProg.LockState.UnLocked)
                {
                    pkb[appRow_, appCol_].IsLocked = false;
                }

                switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode)
                {
                    case (byte)KEY_MODE.MOD:
                        switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                        {
                            case (byte)ModMode.Default:
                                pkb[appRow_, appCol_].Mode = ProgMode.Normal;
                                break;
                            case (byte)ModMode.Change:
                                pkb[appRow_, appCol_].Mode = ProgMode.Change;
                                break;
                            case (byte)ModMode.Hot:
                                pkb[appRow_, appCol_].Mode = ProgMode.Hot;
                                break;
                            default:
                                break;
                        }
                        break;
                    case (byte)KEY_MODE.PROG:
                        pkb[appRow_, appCol_].Mode = ProgMode.Prog;
                        break;
                    case (byte)KEY_MODE.MEDIA:
                        pkb[appRow_, appCol_].Mode = ProgMode.Media;
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
