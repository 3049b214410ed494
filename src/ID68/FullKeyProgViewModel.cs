/*
 * View model for the full-key programming page, shared through a lazily created singleton that
 * other view models also read. Loading the page fills a 6×21 grid of key buttons. From then on,
 * each per-key change is written into NavigationViewModel.Instance.fullKeyProg at physical
 * coordinates and mirrored onto the button at the application coordinates that
 * KeyList.PhyToAppIndex gives. When a device is connected, lock, reset and memory-layout changes
 * also queue a record in that connection's 512-slot circular send buffer. The usual order is:
 * LoadedCmd fills the grid, KeyCmd selects a key and stores its physical row and column, then a
 * PageCmd such as LOCK or RESET acts on those stored coordinates.
 */
using System;
using RenraDex.UserControl;
using RenraDex.Helpers;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows.Controls;

namespace RenraDex.Keyboard.ID68
{
    public class FullKeyProgViewModel : ViewModelBase
    {
        private static FullKeyProgViewModel _instance;
        /// <summary>
        /// The getter creates an instance on first use, and the setter can replace it. The
        /// constructor is public, so other instances can exist, but LOCK and RESET read their
        /// coordinates from this shared instance.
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

        // 编程按键数组
        public ProgKeyboardButton[,] pkb;

        // 当前选中的按键
        public ProgKeyboardButton curKey;

        // 当前按键的物理坐标
        public byte curPhyRow;
        /// <summary>
        /// curPhyRow and curPhyCol are set only by KeyCmd_Execute; LOCK and RESET read them as the
        /// physical index into fullKeyProg.key.
        /// </summary>
        public byte curPhyCol;


        // 构造函数
        public FullKeyProgViewModel()
        {
            // Every command is bound here, so a command property is non-null only after
            // construction.
            KeyLayerCmd = new RelayCommand(KeyLayerCmd_Execute);
            MemCmd      = new RelayCommand(MemCmd_Execute);
            KeyCmd      = new RelayCommand(KeyCmd_Execute);
            KeyUpDown   = new RelayCommand(KeyUpDown_Execute);
        }


        #region 属性定义,命令定义和实现

        // 按键上下事件
        private RelayCommand _KeyUpDown;

        // 按键上下事件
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
        /// Records a key event into the first hook found, checked in the order mod mode, prog mode,
        /// then key layer. The parameter must be a comma-separated "state,row,col" string; for
        /// example "1,2,3" stores state 1, row 2, col 3. Nothing happens while no sub page is open.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            if (CurPage != null)
            {
                Hook hkint = null;
                if (ModModeViewModel.Instance.hook != null)
                {
                    hkint = ModModeViewModel.Instance.hook;
                }
                else if (ProgModeViewModel.Instance.hook != null)
                {
                    hkint = ProgModeViewModel.Instance.hook;
                }
                else if (KeyLayerViewModel.Instance.hook != null)
                {
                    hkint = KeyLayerViewModel.Instance.hook;
                }


                // The split is done before the hook check because the tip branch below also reads
                // the first field.
                string[] str = parameter.ToString().Split(new char[] { ',' });

                if (hkint != null)
                {
                    byte state  = Convert.ToByte(str[0]);
                    byte row = Convert.ToByte(str[1]);
                    byte col = Convert.ToByte(str[2]);
                    // Each event is stored as type 0 at writeAddr, with a delay taken from the
                    // hook's program timer, so the delay is measured from the previous event.
                    hkint.clickKeyboardFIFO.data[hkint.clickKeyboardFIFO.writeAddr].type = 0;
                    hkint.clickKeyboardFIFO.data[hkint.clickKeyboardFIFO.writeAddr].delay = hkint.progTim.GetDelay();
                    hkint.clickKeyboardFIFO.data[hkint.clickKeyboardFIFO.writeAddr].state = state;
                    hkint.clickKeyboardFIFO.data[hkint.clickKeyboardFIFO.writeAddr].row = row;
                    hkint.clickKeyboardFIFO.data[hkint.clickKeyboardFIFO.writeAddr].col = col;
                    hkint.clickKeyboardFIFO.writeAddr++;
                    // The FIFO index wraps at MAX_PROG_STEP, so once that many events are queued
                    // it returns to slot 0 and writes over the oldest entry.
                    hkint.clickKeyboardFIFO.writeAddr %= hkint.MAX_PROG_STEP;
                }
                // 当按下Tab以及反引号键时，弹出提示窗口
                else if (CurPage == new Uri("Pages/ID/FullKey/Prog.xaml", UriKind.Relative))
                {
                    // The tip is shown only while the first field equals "232"; any other state
                    // hides it again.
                    if (str[0] == "232")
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

        // 键盘模式
        private KBMode _KeyMode;

        // 键盘模式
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

        // 枚举键盘模式
        public enum KBMode
        {
            Select = 1,
            Record = 2,
        }

        // Fn键微调
        private Thickness _FnMargin = new Thickness(528, 237, 0, 0);

        // Fn键微调
        public Thickness FnMargin
        {
            get
            {
                // When FnAltSwap is true, the Fn and Alt positions are exchanged, so each button
                // is drawn at the other's margin. No change notice is raised here, so a binding
                // sees a new swap value only when it reads the property again.
                if (NavigationViewModel.Instance.FnAltSwap == true)
                {
                    return _AltMargin;
                }
                else
                {
                    return _FnMargin;
                }
            }
        }

        // Alt键微调
        private Thickness _AltMargin = new Thickness(481, 237, 0, 0);

        // Alt键微调
        public Thickness AltMargin
        {
            get
            {
                // This is the mirror of FnMargin, and the two getters must stay swapped in pairs.
                if (NavigationViewModel.Instance.FnAltSwap == true)
                {
                    return _FnMargin;
                }
                else
                {
                    return _AltMargin;
                }
            }
        }


        // 选择器位置
        private Thickness _SelectorLocation;

        // 选择器位置
        public Thickness SelectorLocation
        {
            get
            {
                return _SelectorLocation;
            }
            set
            {
                _SelectorLocation = value;
                // The change notice moves the blinking selector, which KeyCmd_Execute places over
                // the chosen key.
                OnPropertyChanged("SelectorLocation");
            }
        }

        // 选择器可见性
        private Visibility _SelectorVisible = Visibility.Hidden;

        // 选择器可见性
        public Visibility SelectorVisible
        {
            get
            {
                return _SelectorVisible;
            }
            set
            {
                _SelectorVisible = value;
                OnPropertyChanged("SelectorVisible");
            }
        }

        // 按键层可用内存数
        public byte KeyMemNum
        {
            get
            {
                // The value is read through on every get with no notice of its own, so
                // MemCmd_Execute raises "FullKeyProg" after it changes keyMemNum.
                return NavigationViewModel.Instance.devCfg.keyMemNum;
            }
        }

        // 按键层按键文本
        public string[] LayerKeyText
        {
            get
            {
                // Exactly four layer keys are read. Each one that is not yet active shows the
                // placeholder text until the device reports it.
                for (int i = 0; i < 4; i++)
                {
                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                    {
                        int row = NavigationViewModel.Instance.layer_key[i].row + 1;//屏蔽Fn键带来的偏移
                        int col = NavigationViewModel.Instance.layer_key[i].col;
                        _LayerKeyText[i] = KeyList.keyStr[row, col].ToString();
                    }
                    else
                    {
                        _LayerKeyText[i] = "获取中";
                    }
                }
                // The same array instance is returned each time, with its contents rewritten on
                // every read.
                return _LayerKeyText;
            }
        }
        private string[] _LayerKeyText = new string[4];

        // 按键层是否选中
        public bool IsLayerKeyChecked
        {
            get
            {
                // This always reports false, whatever the layer keys hold.
                return false;
            }
        }


        // LoadedCmd命令
        public override void LoadedCmd_Execute(object parameter)
        {
            // The button grid is rebuilt on every load. Every child of the Grid must be a
            // ProgKeyboardButton, or the foreach cast throws. Its AppRow must lie in 0..5 and its
            // AppCol in 0..20. Cells with no button stay null, which is why the later loops check
            // for null.
            pkb = new ProgKeyboardButton[6, 21];
            foreach (ProgKeyboardButton pkgbt in (parameter as Grid).Children)
            {
                pkb[pkgbt.AppRow, pkgbt.AppCol] = pkgbt;
            }


            // 重新加载keyProg
            if (NavigationViewModel.Instance.fullKeyProg != null)
            {
                // The page is reloaded only when a memory image already exists; otherwise the
                // buttons keep their defaults.
                ReloadEntirePage();
            }

            // 加载编程页
            PageCmd.Execute("OPEN");
        }

        // UnloadedCmd命令
        public override void UnloadedCmd_Execute(object parameter)
        {
            // 调用OpenPage或者PageCmd会导致多调用一次
            if (CurPage != null)
            {
                // Clearing CurPage makes KeyCmd_Execute accept key clicks again, and it stops
                // KeyUpDown_Execute from recording.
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

            // ProgFlagClear walks pkb, so this requires that LoadedCmd has run at least once.
            ProgFlagClear();
            OnPropertyChanged("FullKeyProg");
        }

        // 页面命令是否可执行
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        // 页面命令
        public override void PageCmd_Execute(object parameter)
        {
            // 枚举对象，用式样进行case，免去了复杂的判定
            FullKeyProgPageCmd pageCmd = (FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true);
            // The string is parsed case-insensitively. A value that names no member of
            // FullKeyProgPageCmd throws before the switch is reached.
            switch (pageCmd)
            {
                // 打开页
                case FullKeyProgPageCmd.OPEN:
                    IsEnabled = true;
                    break;

                // 切换锁定状态
                case FullKeyProgPageCmd.LOCK:
                    // LOCK and RESET act on the key last selected through KeyCmd. Afterwards they
                    // send SELECTOR_RETURN themselves, so the selector closes whether or not a
                    // device was connected.
                    LockButton(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;

                // 隐藏选择器并取消选中
                case FullKeyProgPageCmd.SELECTOR_RETURN:
                    SelectorHide();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;

                // 重置按键
                case FullKeyProgPageCmd.RESET:
                    ResetKey(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;

                // 打开Mod编程子页
                case FullKeyProgPageCmd.MOD:
                    // Opening a sub page sets CurPage, which blocks KeyCmd_Execute and turns on
                    // event recording in KeyUpDown_Execute. The selector is hidden, but the key
                    // stays selected so the sub page can work on it.
                    CurPage = new Uri("Pages/ID/FullKey/Mod.xaml", UriKind.Relative);
                    SelectorHide();
                    break;

                // 打开Prog编程子页
                case FullKeyProgPageCmd.PROG:
                    CurPage = new Uri("Pages/ID/FullKey/Prog.xaml", UriKind.Relative);
                    SelectorHide();
                    break;

                // 打开Media编程子页
                case FullKeyProgPageCmd.MEDIA:
                    CurPage = new Uri("Pages/ID/FullKey/Media.xaml", UriKind.Relative);
                    SelectorHide();
                    break;
                    
                    
                // 关闭子页
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    // Closing a sub page runs the same teardown as unloading the page.
                    UnloadedCmd_Execute(null);
                    break;

                // 导出按键数据
                case FullKeyProgPageCmd.EXPORT:
                    SaveFileDialog fileOut = new SaveFileDialog();
                    fileOut.Filter = "所有文件(*.*)|*.*";
                    if (fileOut.ShowDialog() == true)
                    {
                        // The active memory, chosen by keyMemNum, is written to the chosen file.
                        // Cancelling the dialog writes nothing.
                        NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, true, fileOut.FileName);
                    }
                    break;

                // 导入按键数据
                case FullKeyProgPageCmd.IMPORT:
                    // The enabled level is lowered before the dialog opens; on a successful import
                    // with a device it is left lowered, and only when nothing was imported or sent is
                    // it raised again, and then only if it is below zero.
                    MainWindowViewModel.Instance.EnabledLevel--;
                    OpenFileDialog fileIn = new OpenFileDialog();
                    fileIn.Filter = "所有文件(*.*)|*.*";
                    if (fileIn.ShowDialog() == true)
                    {
                        if (NavigationViewModel.Instance.BinFileToMem((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, fileIn.FileName) == true)
                        {
                            // After a successful load, the memory is also passed to MemToBinFile
                            // with false and no file name. The whole page is then redrawn from the
                            // new data.
                            NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, false, null);
                            ReloadEntirePage();
                            if (NavigationViewModel.Instance.conn_index != -1)
                            {
                                // When connected, a memory-layout command is queued for the
                                // device, and the enabled level is left lowered.
                                UpdateSendBuf();
                            }
                            else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel++;
                            }
                            // This break leaves the switch, so the restore step below runs only
                            // when the dialog was cancelled or the load failed.
                            break;
                        }
                    }
                    // 未导入时恢复可用等级
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        MainWindowViewModel.Instance.EnabledLevel++;
                    }
                    break;
            }
            
            return;
        }

        /**
        * 按键命令
        */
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
        /// The click is ignored while a sub page is open. It is acted on only when the button's
        /// CurStyle is 0 and the button already reports itself as selected.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            // 防止与子页冲突
            if (CurPage == null)
            {
                // 按键能编程且已经选中
                if ((int)(parameter as ProgKeyboardButton).CurStyle == 0 && (parameter as ProgKeyboardButton).IsSelected == true)
                {
                    // 获取按下的键
                    curKey = parameter as ProgKeyboardButton;

                    // 映射到物理坐标
                    curPhyRow = curKey.PhyRow;
                    // The physical coordinates are stored for the later LOCK and RESET commands.
                    curPhyCol = curKey.PhyCol;

                    // 闪烁选择器定位
                    SelectorLocation = new Thickness(
                        curKey.Margin.Left + (curKey.Width / 2) + 50 - 95,
                        curKey.Margin.Top + (curKey.Height / 2) + 28 - 95,
                        0, 0);

                    // 闪烁选择器可见
                    SelectorShow();
                }
            }
            
        }

        /**
        * 按键层切换命令
        */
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
        public void KeyLayerCmd_Execute(object parameter)
        {
            SelectorHide();

            if (curKey != null)
            {
                curKey.IsSelected = false;
            }

            // The parameter must convert to an int. Its value is stored before the page changes,
            // so the key-layer sub page can read which layer key was chosen.
            cur_layer_key_index = Convert.ToInt32(parameter);
            CurPage = new Uri("Pages/ID/FullKey/KeyLayer.xaml", UriKind.Relative);
        }
        /// <summary>
        /// The value is −1 until a layer key has been chosen.
        /// </summary>
        public int cur_layer_key_index = -1;


        /**
        * 内存切换命令
        */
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
        public void MemCmd_Execute(object parameter)
        {
            CurPage = null;
            SelectorHide();
            // KeySelectedClear is skipped before the page has loaded, because pkb is still null
            // then.
            if (pkb != null) KeySelectedClear();

            // 使用查表法，进行接口优化
            switch (parameter.ToString())
            {
                // 内存1编程
                case ("效果模式"):
                // Only memories 0 and 1 swap fullKeyProg to their own image and redraw the page.
                // Cases "2" and "3" change keyMemNum alone and leave the current image and buttons
                // as they are.
                case ("0"):                    
                    NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                    ReloadEntirePage();
                    break;

                // 内存2编程
                case ("常规模式"):
                case ("1"):
                    NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                    ReloadEntirePage();
                    break;

                // 内存3编程
                case ("CmdLYH"):
                case ("2"):
                    NavigationViewModel.Instance.devCfg.keyMemNum = 2;
                    break;

                // 内存4编程
                case ("涂鸦模式"):
                case ("3"):
                    NavigationViewModel.Instance.devCfg.keyMemNum = 3;
                    break;
            }

            // 长参数时只增加任务号
            if (parameter.ToString().Length>1)
            {
                NavigationViewModel.Instance.newTaskID++;
                return;
            }
            OnPropertyChanged("FullKeyProg");
        }

        #endregion

        // 按下按键后，闪烁选择器可见
        private void SelectorShow()
        {
            // The visibility is set only when it actually changes, which avoids extra change
            // notices.
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        // 按下切换模式键后，闪烁选择器不可见
        private void SelectorHide()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        // 锁定按键
        private void LockButton(byte row, byte col)
        {
            // Without a connection (conn_index −1), nothing is changed, neither the model nor the
            // button.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // The enabled level is lowered here and not raised again in this method.
                MainWindowViewModel.Instance.EnabledLevel--;
                byte toRow = row;
                byte toCol = col;
                // fullKeyProg.key is indexed by physical coordinates, and pkb by the converted
                // application coordinates. The two must not be mixed.
                KeyList.PhyToAppIndex(ref toRow, ref toCol);
                // 翻转锁定标志
                if (NavigationViewModel.Instance.fullKeyProg.key[row, col].locked == 1)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[row, col].locked = 0;
                    pkb[toRow, toCol].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[row, col].locked == 0)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[row, col].locked = 1;
                    pkb[toRow, toCol].IsLocked = true;
                }
                // 更新发送数组
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x01;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = row;
                // Byte 8 carries the lock flag in its upper nibble, so locked 1 is sent as 0x10
                // and locked 0 as 0x00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[row, col].locked << 4);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The index wraps at 512, so after slot 511 the next record goes to slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        
        // 初始化mod
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            // 初始化mod
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0;
            byte appRow = phyRow;
            byte appCol = phyCol;
            // The default mod target is the key's own button. Its application row and column are
            // stored, so pkb must be loaded and must hold a button at this cell.
            KeyList.PhyToAppIndex(ref appRow, ref appCol);

            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyCol = pkb[appRow, appCol].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyRow = pkb[appRow, appCol].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseButton = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseWheel = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseX = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseY = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.type = 0;
        }

        // 初始化prog
        public void Key_ProgReset(byte phyRow, byte phyCol)
        {
            // A reset program has no steps and null arrays, with roll delay 30. ProgFlagInit reads
            // these arrays up to step, so a step of 0 keeps it from touching them.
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

        // 初始化media
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            // The media slot resets to index 1 with data 0.
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0;
        }

        // 初始化按键
        public void ResetKey(byte phyRow, byte phyCol)
        {
            // The reset runs only while connected, and, like LockButton, it lowers the enabled
            // level without raising it.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // 初始化
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                Key_ModReset(phyRow, phyCol);
                Key_ProgReset(phyRow, phyCol);
                Key_MediaReset(phyRow, phyCol);

                // 更新所有步数
                ushort allStep = UpdateAllStep();

                // 更新发送数组
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(allStep >> 8);


                // The header matches LockButton's, except that byte 2 is 0x02. No byte 8 is
                // written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x02;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                // The button is refreshed last, after the model and the send buffer have both been
                // updated.
                ReloadKey(phyRow, phyCol);
            }
        }

        // 更新相加总步数，返回各键宏步数之和，key的step要在此函数执行前被设置
        public ushort UpdateAllStep()
        {
            // The sum covers only the 5×15 physical keys whose mode is 1. The addition is on
            // ushort, so in an unchecked context a total above 65535 wraps modulo 65536.
            ushort allStep = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 15; j++)
                {
                    if (NavigationViewModel.Instance.fullKeyProg.key[i, j].mode == 1)
                    {
                         allStep += NavigationViewModel.Instance.fullKeyProg.key[i, j].prog.step;
                    }
                }                
            }
            // The total is also stored on the memory image, not just returned.
            NavigationViewModel.Instance.fullKeyProg.allStep = allStep;
            return allStep;
        }

        // 重载整个页面的按键
        private void ReloadEntirePage()
        {
            // The loop walks physical coordinates. ReloadKey converts each one and skips keys that
            // have no button.
            for (byte row = 0; row < 5; row++)
            {
                for (byte col = 0; col < 15; col++)
                {
                    ReloadKey(row, col);
                }
            }
        }


        // 按键选择清除
        public void KeySelectedClear()
        {
            // All three clear helpers walk the whole 6×21 grid and skip empty cells. They throw if
            // pkb has not been built yet.
            for (int i = 0; i < pkb.GetLength(0); i++)
            {
                for (int j = 0; j < pkb.GetLength(1); j++)
                {
                    if (pkb[i, j] != null)
                    {
                        pkb[i, j].IsSelected = false;
                    }
                }
            }
        }

        // 按键闪烁清除
        public void KeyDownClear()
        {
            for (int i = 0; i < pkb.GetLength(0); i++)
            {
                for (int j = 0; j < pkb.GetLength(1); j++)
                {
                    if (pkb[i, j] != null)
                    {
                        pkb[i, j].IsKeyDown = false;
                    }
                }
            }
        }
        
        // 编程标志清除
        public void ProgFlagClear()
        {
            for (int i = 0; i < pkb.GetLength(0); i++)
            {
                for (int j = 0; j < pkb.GetLength(1); j++)
                {
                    if (pkb[i, j] != null)
                    {
                        pkb[i, j].ProgFlagVisible = false;
                    }
                }
            }
        }

        // 编程标志初始化
        public void ProgFlagInit(ProgKey progKey)
        {
            // 相关联的按键，编程标志需置1
            for (int j = 0; j < progKey.step; j++)
            {
                // Stored step coordinates index pkb directly with no PhyToAppIndex conversion, so
                // they are taken as application coordinates, which are the same ones Key_ModReset
                // stores. Only steps of type 0 set a flag. The arrays must hold at least step
                // entries.
                byte col = progKey.keyCol[j];
                byte row = progKey.keyRow[j];
                if (progKey.type[j] == 0)
                {
                    if (pkb[row, col] != null)
                    {
                        pkb[row, col].ProgFlagVisible = true;
                    }
                }
            }
        }

        // 重载单个键
        public void ReloadKey(byte phyRow, byte phyCol)
        {
            byte appRow = phyRow;
            byte appCol = phyCol;
            KeyList.PhyToAppIndex(ref appRow, ref appCol);
            if (pkb != null)
            {
                if (pkb[appRow, appCol] != null)
                {
                    // Nothing is drawn until a memory image exists.
                    if (NavigationViewModel.Instance.fullKeyProg != null
                        )
                    {
                        // 加载Locked子卡
                        if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                        {
                            pkb[appRow, appCol].IsLocked = true;
                        }
                        else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                        {
                            pkb[appRow, appCol].IsLocked = false;
                        }

                        // 加载相应选择的子卡
                        switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode)
                        {
                            // 恢复子卡状态
                            // mod子卡
                            case 0:
                                switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                                {
                                    // 禁用
                                    case 0:
                                        pkb[appRow, appCol].Mode = ProgMode.Normal;
                                        break;
                                    // 变换
                                    case 1:
                                        pkb[appRow, appCol].Mode = ProgMode.Change;
                                        break;
                                    // 热键
                                    case 2:
                                        pkb[appRow, appCol].Mode = ProgMode.Hot;
                                        break;
                                }
                                break;
                            // prog子卡
                            case 1:
                                pkb[appRow, appCol].Mode = ProgMode.Prog;
                                break;
                            // media子卡
                            case 2:
                                pkb[appRow, appCol].Mode = ProgMode.Media;
                                break;
                        }
                    }
                }
            }
        }


        // 发送内存布局命令
        private void UpdateSendBuf()
        {
            // This queues a single record: bytes 0–2 hold 0x08, 0x03, 0x05 and byte 3 holds the
            // current keyMemNum. The caller must have checked that conn_index is not −1, because
            // the index is used directly.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
             [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
             [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x05;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
             [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = NavigationViewModel.Instance.devCfg.keyMemNum;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            // The record advances the same 512-slot ring as the lock and reset records, so all
            // three kinds are queued in call order.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
