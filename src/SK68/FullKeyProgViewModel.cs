/*
 * View model for the full-keyboard programming page. It mirrors each key record in
 * NavigationViewModel.Instance.fullKeyProg onto a 6×21 grid of ProgKeyboardButton controls, and it
 * opens sub-pages for modifier, programming, media and key-layer editing. LoadedCmd_Execute must
 * run before any method that walks pkb. Clicking a key stores its physical row and column in
 * curPhyRow/curPhyCol, and the LOCK and RESET page commands later act on that stored key. Those
 * commands edit the shared key record, queue a fixed-layout packet in the connected device's
 * 512-slot send ring, and refresh the matching button. While a recording hook is active, key
 * up/down events are queued into that hook's FIFO.
 */
using RenraDex.UserControl;
using System;
using Helpers;
using System.Windows.Controls.Primitives;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Controls;
using System.Timers;
using System.Windows.Threading;
using System.Windows.Input;
namespace RenraDex.Keyboard.SK68
{
    public class FullKeyProgViewModel : ViewModelBase
    {
        /// <summary>
        /// Plain mode enum with explicit values 1 and 2. Nothing in this class sets or reads it
        /// apart from the KeyMode property.
        /// </summary>
        public enum KBMode
        {
            Select=1,
            Record=2,
            
        }
        /// <summary>
        /// Backing field for the lazy singleton. The first get of Instance creates it, and the
        /// public setter can replace it later.
        /// </summary>
        private static FullKeyProgViewModel _instance = null;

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
        private RelayCommand _keyUpDown;
        /// <summary>
        /// Holds KeyMode; the property does not raise change notification.
        /// </summary>
        private KBMode _keyMode;

        /// <summary>
        /// Wires each command to its handler. KeyUpDown is assigned through its property setter,
        /// which writes _keyUpDown.
        /// </summary>
        public FullKeyProgViewModel()
        {
            KeyLayerCmd = new RelayCommand(new Action<object>(KeyLayerCmd_Execute));
            MemCmd = new RelayCommand(new Action<object>(MemCmd_Execute));
            KeyCmd = new RelayCommand(new Action<object>(KeyCmd_Execute));
            KeyUpDown = new RelayCommand(new Action<object>(KeyUpDown_Execute));
        }
        public KBMode KeyMode
        {
            get
            {
                return _keyMode;
            }
            set
            {
                _keyMode = value;
            }
        }
        /// <summary>
        /// 按键Fn方向键,映射左侧或右侧
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                // Takes the last character of RomVer, so RomVer must hold at least one character.
                // When it is "M", Fn sits at left 481 and Alt at 528; otherwise the two positions
                // swap.
                string mEnd = NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1);
                if (mEnd == "M")//注意如果有多语言
                {
                    return new Thickness(481, 237, 0, 0); ;
                }
                return new Thickness(528, 237, 0, 0); ;
            }
        }
        /// <summary>
        /// 按键Alt方向键,映射左侧或右侧
        /// </summary>
        public Thickness AltMargin
        {
            get
            {
                // Mirror image of FnMargin. For example, a RomVer ending in "M" gives Alt a left
                // margin of 528, and any other ending gives 481.
                string mEnd = NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1);
                if (mEnd == "M")//注意如果有多语言
                {
                    return new Thickness(528, 237, 0, 0); ;
                }
                return new Thickness(481, 237, 0, 0); ;
            }
        }
        /// <summary>
        /// 全键编程页面初始化命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // The grid is indexed by app coordinates, so each button's AppRow must be below 6 and
            // AppCol below 21. Cells with no button stay null, and the clear loops skip them.
            pkb = new ProgKeyboardButton[6,21];//给ProgKeyboardGrid项添加ProgKeyboardButton属性
            // The foreach casts every Grid child to ProgKeyboardButton. The parameter must
            // therefore be a Grid whose children are all of that type, or the cast throws.
            foreach(ProgKeyboardButton temp in (parameter as Grid).Children)
            {
                pkb[temp.AppRow, temp.AppCol] = temp;//项添加属性的引用
            }
            // Button states are only reloaded once a key-program record exists. Otherwise the
            // buttons keep their default look.
            if (NavigationViewModel.Instance.fullKeyProg != null)
                ReloadAllKey();//重新加载所有按键

            PageCmd.Execute("OPEN");//页面的启动命令
        }
        /// <summary>
        /// 关闭页面命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Clearing CurPage returns the page to its base state, which KeyCmd_Execute requires
            // before it will show the selector again.
            if(CurPage!=null)
                CurPage = null;
            if (curKey != null)
                curKey.IsSelected = false;
            if (SelectorVisible == Visibility.Visible)
                SelectorVisible = Visibility.Hidden;
            ProgFlagClear();
            // Raising FnMargin makes the view read RomVer again the next time it binds, so a
            // changed firmware suffix moves the Fn key.
            NotifyPropertyChanged("FnMargin");

        }
        /// <summary>
        /// 页面命令条件
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// 页面命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // The name is parsed case-insensitively, so "lock" and "LOCK" both match. A null
            // parameter or a string that is not a FullKeyProgPageCmd name throws instead of being
            // ignored.
            switch ((FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd),parameter as string,true))
            {
                case FullKeyProgPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case FullKeyProgPageCmd.LOCK:
                    // Lock and reset act on the key saved by KeyCmd_Execute. SELECTOR_RETURN then runs.
                    Key_Lock(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case FullKeyProgPageCmd.SELECTOR_RETURN:
                    SelectorVisible_Hidden();
                    if (curKey != null)
                        curKey.IsSelected = false;
                    break;
                case FullKeyProgPageCmd.RESET:
                    // Both values come from the shared Instance, not from this object, so the
                    // target is whichever key was last stored there by KeyCmd_Execute.
                    ResetKey(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case FullKeyProgPageCmd.MOD:
                    // MOD, PROG and MEDIA each swap the hosted sub-page and hide the selector.
                    // They leave the selected key as it is, so LOCK or RESET after returning still
                    // targets it.
                    CurPage = new Uri("Keyboard/SK68/FullKey_ModMode.xaml", UriKind.Relative);
                    SelectorVisible_Hidden();
                    break;
                case FullKeyProgPageCmd.PROG:
                    CurPage = new Uri("Keyboard/SK68/FullKey_ProgMode.xaml", UriKind.Relative);
                    SelectorVisible_Hidden();
                    break;
                case FullKeyProgPageCmd.MEDIA:
                    CurPage = new Uri("Keyboard/SK68/FullKey_MediaMode.xaml", UriKind.Relative);
                    SelectorVisible_Hidden();
                    break;
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    // The sub-page's close signal reuses the unload clean-up: it clears CurPage,
                    // deselects the key, hides the selector and removes the program flags.
                    UnloadedCmd_Execute(null);
                    break;

            }
        }
        public RelayCommand KeyUpDown
        {
            get
            {
                return _keyUpDown;
            }
            set
            {
                _keyUpDown = value;
            }
        }
        /// <summary>
        /// 按键Up或者Down的传输函数，包括普通模式及录制模式的上下传输
        /// </summary>
        /// <param name="parameter"></param>
        public void KeyUpDown_Execute(object parameter)
        {
            // Nothing is recorded or shown while no sub-page is open. A non-null CurPage is the
            // only gate here.
            if (CurPage != null)//在全键编程页面或录制模式则上传，否则不上传
            {
                //根据不同模式选择上传的Hook,当激活模式的时候发送key
                Hook mHook = null;
                // When more than one hook exists, the first non-null one wins, checked in this
                // order: modifier, programming, key layer.
                if (ModModeViewModel.Instance.hook != null)
                    mHook = ModModeViewModel.Instance.hook;
                else if (ProgModeViewModel.Instance.hook != null)
                    mHook = ProgModeViewModel.Instance.hook;
                else if (KeyLayerViewModel.Instance.hook != null)
                    mHook = KeyLayerViewModel.Instance.hook;

                // The parameter must hold at least three comma-separated fields when a hook is
                // active, or the index throws. For example, "1,2,5" gives state 1, row 2, col 5.
                string[] temp = parameter.ToString().Split(',');//参数传入格式:"状态,行,列"
                if (mHook != null)//模式激活
                {
                    // Each field must parse as a number from 0 to 255. Convert.ToByte throws on a
                    // non-numeric or out-of-range field.
                    byte upOrDown = Convert.ToByte(temp[0]);
                    byte i = Convert.ToByte(temp[1]);
                    byte i2 = Convert.ToByte(temp[2]);
                    // The entry at writeAddr gets type 0, the delay since the hook's last event,
                    // and the state, row and column taken from the parameter.
                    mHook.clickKeyboardFIFO.data[mHook.clickKeyboardFIFO.writeAddr].type = 0x00;
                    mHook.clickKeyboardFIFO.data[mHook.clickKeyboardFIFO.writeAddr].delay = mHook.progTim.GetDelay();//定时器时间赋值
                    mHook.clickKeyboardFIFO.data[mHook.clickKeyboardFIFO.writeAddr].state = upOrDown;
                    mHook.clickKeyboardFIFO.data[mHook.clickKeyboardFIFO.writeAddr].row = i;
                    mHook.clickKeyboardFIFO.data[mHook.clickKeyboardFIFO.writeAddr].col = i2;
                    mHook.clickKeyboardFIFO.writeAddr++;
                    // The write index wraps modulo MAX_PROG_STEP, so an entry written in the last
                    // slot sends the next one to slot 0. Old entries are overwritten once the ring
                    // fills.
                    mHook.clickKeyboardFIFO.writeAddr %= mHook.MAX_PROG_STEP;
                }
                else if (CurPage == new Uri("Keyboard/SK68/FullKey_ProgMode.xaml", UriKind.Relative))
                {
                    if (temp[0] == "M")
                        ProgModeViewModel.Instance.IsTipShow = true;
                    else
                        ProgModeViewModel.Instance.IsTipShow = false;
                }
            }
        }
      
        private Thickness _selectorLocation;
        /// <summary>
        /// 子项控制按钮界面边距，当点击全键编程页面按键，控制按钮出现，并且相对应跟随按键周围
        /// </summary>
        public Thickness SelectorLocation
        {
            get
            {
                return _selectorLocation;
            }
            set
            {
                _selectorLocation = value;
                // Every set raises the notification, including a set to an unchanged value.
                NotifyPropertyChanged("SelectorLocation");
            }
        }
        private Visibility _selectorVisible = Visibility.Hidden;
        /// <summary>
        /// 控制界面部件可见性
        /// </summary>
        public Visibility SelectorVisible
        {
            get
            {
                return _selectorVisible;
            }
            set
            {
                // Callers use SelectorVisible_Show and SelectorVisible_Hidden, which only write
                // when the value changes, so redundant notifications are avoided.
                _selectorVisible = value;
                NotifyPropertyChanged("SelectorVisible");

            }
        }
        
        /// <summary>
        /// 全键编程
        /// </summary>
        public ProgKeyboardButton[,] pkb;
        /// <summary>
        /// 当前按键
        /// </summary>
        public ProgKeyboardButton curKey;
        /// <summary>
        /// 当前物理行
        /// </summary>
        public byte curPhyRow;
        /// <summary>
        /// 当前物理列
        /// </summary>
        public byte curPhyCol;
        /// <summary>
        /// 存储页选择命令
        /// </summary>
        public RelayCommand MemCmd { get; set; }
        /// <summary>
        /// 全键编程页面按键选择
        /// </summary>
        public RelayCommand KeyCmd { get; set; }
        /// <summary>
        /// 当前键层按键序号
        /// </summary>
        public int cur_layer_key_index = -1;
        /// <summary>
        /// 显示激活键层
        /// </summary>
        public RelayCommand KeyLayerCmd { get; set; }
        public byte KeyMemNum
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.keyMemNum;
            }
        }
        /// <summary>
        /// One array is reused on every read of LayerKeyText and refilled in place. Any caller
        /// holding the array sees it change on the next read.
        /// </summary>
        string[] tOn = new string[4];
        /// <summary>
        /// 激活键显示
        /// </summary>
        public string[] LayerKeyText
        {
            get
            {
                // There are exactly four layer-key slots, so
                // NavigationViewModel.Instance.layer_key needs at least four entries.
                for (int i = 0; i < 4; i++)
                {
                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                    {
                        // The row is shifted by one, the same shift AppRowColFromPhyRowCol
                        // applies. For example, an active layer key at physical (0,3) shows
                        // KeyList.keyStr[1,3].
                        int row = NavigationViewModel.Instance.layer_key[i].row + 1;
                        int col = NavigationViewModel.Instance.layer_key[i].col;
                        tOn[i] = KeyList.keyStr[row, col].ToString();
                    }
                    else
                    {
                        // An inactive slot shows "-".
                        tOn[i] = "-";
                    }
                }
                return tOn;
            }
           
        }
        public bool IsLayerKeyChecked
        {
            get
            {
                // Always false, whatever the layer-key state.
                return false;
            }
        }
        /// <summary>
        /// 控制条件命令
        /// </summary>
        /// <param name="parameter"></param>
        public void KeyLayerCmd_Execute(object parameter)
        {
            SelectorVisible_Hidden();//控制按钮消失
            if (curKey != null)//如果按键被选中，清除
                curKey.IsSelected = false;
            // The parameter must convert to an int. Its value is stored for the key-layer page to
            // read; the FullKey_KeyLayer.xaml page is set after that.
            cur_layer_key_index = Convert.ToInt32(parameter);//将键层按键ID作为参数传递到KeyLayerViewModel
            CurPage = new Uri("Keyboard/SK68/FullKey_KeyLayer.xaml", UriKind.Relative);
           
        }

        /// <summary>
        /// FullKey点击执行的命令
        /// </summary>
        /// <param name="parameter"></param>
        public void KeyCmd_Execute(object parameter)
        {//必须在全键编程界面，且按键状态为普通，且按键被选中才能显示控制按钮
            // The selector only opens when no sub-page is showing, the button's style value is 0
            // and the button is already selected. The parameter must be a ProgKeyboardButton; a
            // null or other type throws on the cast.
            if (CurPage == null && (int)(parameter as ProgKeyboardButton).CurStyle == 0 && (parameter as ProgKeyboardButton).IsSelected == true)
            {
                curKey = parameter as ProgKeyboardButton;
                // The physical coordinates are copied here because LOCK and RESET later read
                // curPhyRow/curPhyCol, not the button.
                curPhyRow = curKey.PhyRow;
                curPhyCol = curKey.PhyCol;
                // Centres the selector from the key's geometry. For example, a key with margin
                // left 100, top 60 and size 40×40 gives 100+20+50−95 = 75 and 60+20+28−95 = 13.
                SelectorLocation = new Thickness(curKey.Margin.Left + curKey.Width / 2 + 50 - 95, curKey.Margin.Top + curKey.Height / 2 + 28 - 95, 0, 0);
                SelectorVisible_Show();
            }
        }
        /// <summary>
        /// FullKeyProg display SelectWindow visible
        /// </summary>
        private void SelectorVisible_Show()
        {
            // Writes only on a change, so a repeat call raises no notification.
            if (SelectorVisible != Visibility.Visible)
                SelectorVisible = Visibility.Visible;
        }
        /// <summary>
        /// FullKeyProg display SelectWindow hidden
        /// </summary>
        private void SelectorVisible_Hidden()
        {
            if (SelectorVisible == Visibility.Visible)
                SelectorVisible = Visibility.Hidden;
        }
        public void MemCmd_Execute(object parameter)
        {
            // Switching memory drops any open sub-page and any selection first, so no edit stays
            // pointed at the old memory's key.
            CurPage = null;
            SelectorVisible_Hidden();
            // Walks pkb, so LoadedCmd_Execute must already have filled it.
            KeySelectedClear();
            string st = parameter.ToString();
            // Chooses a case by the string's hash value. Each memory number is reached by two
            // different hash values, and a string matching neither leaves keyMemNum unchanged.
            switch (ComputeStringHash(st))
            {
                case 890022063u:
                case 3301435261u:
                    {
                        // Memories 0 and 1 also point fullKeyProg at their stored record and
                        // refresh every button. Memories 2 and 3 only change the number.
                        NavigationViewModel.Instance.devCfg.keyMemNum = 0x00;
                        NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                        ReloadAllKey();
                        break;
                    }
                case 873244444u:
                case 3251102404u:
                    {
                        NavigationViewModel.Instance.devCfg.keyMemNum = 0x01;
                        NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                        ReloadAllKey();
                        break;
                    }
                case 923577301u:
                case 1485672u:
                    {
                        NavigationViewModel.Instance.devCfg.keyMemNum = 0x02;
                        break;
                    }
                case 906799682u:
                case 827962248u:
                    {
                        NavigationViewModel.Instance.devCfg.keyMemNum = 0x03;
                        break;
                    }

            }
            // A parameter longer than one character bumps newTaskID and returns early, skipping
            // the KeyMemNum notification.
            if (parameter.ToString().Length > 1)
            {
                // newTaskID is incremented once per such call.
                NavigationViewModel.Instance.newTaskID++;
                return;
            }
            NotifyPropertyChanged("KeyMemNum");
        }
        /// <summary>
        /// 32-bit FNV-1a hash: start from the offset basis, then for each UTF-16 char XOR it in and
        /// multiply by the FNV prime, wrapping unchecked. Null or empty input returns the offset
        /// basis unchanged.
        /// </summary>
        private static uint ComputeStringHash(string s)
        {
            uint hash = 2166136261u;
            if (s != null)
            {
                for (int i = 0; i < s.Length; i++)
                    hash = (s[i] ^ hash) * 16777619u;
            }
            return hash;
        }
        /// <summary>
        /// 锁定按键，锁定按键的命令将上传到底层
        /// </summary>
        /// <param name="phyRow">锁定按键的物理行</param>
        /// <param name="phyCol">锁定按键的物理列</param>
        private void Key_Lock(byte phyRow,byte phyCol)
        {
            // Runs only while a device connection is selected; otherwise the key record, the
            // button and the send ring are all left unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Decrements EnabledLevel once for each queued packet.
                MainWindowViewModel.Instance.EnabledLevel--;

                byte tphyRow = phyRow, tphyCol = phyCol;//转换成应用坐标,注意:value属性存储应用坐标,Key属性存储物理坐标
                // The physical coordinates index fullKeyProg.key, and the shifted copies index
                // pkb. Physical (2,4) therefore updates button pkb[3,4].
                AppRowColFromPhyRowCol(ref tphyRow, ref tphyCol);
                // Toggles only between 0 and 1. Any other locked value is left as it is but still
                // sent in byte 5.
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)//锁定->解锁
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0x00;
                    pkb[tphyRow, tphyCol].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)//解锁->锁定，注意顺序，
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0x01;
                    pkb[tphyRow, tphyCol].IsLocked = true;
                }
                // The packet sets byte 0 to 0x08 and byte 1 to 0x03. Byte 2 is 0 here and 1 for
                // reset; bytes 3 and 4 hold the physical row and column.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = phyRow;
                // The lock flag goes into the high nibble of byte 5, so a locked key sends 0x10
                // and an unlocked key sends 0x00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked << 4);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The send ring has 512 rows. A packet written at slot 511 moves writeAddr back to
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// 重置模式激活进行的操作
        /// </summary>
        /// <param name="phyRow">模式激活的物理行</param>
        /// <param name="phyCol">模式激活的物理列</param>
        public void Key_ModReset(byte phyRow,byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0x00;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0x00;
            byte tphyRow = phyRow, tphyCol = phyCol;
            AppRowColFromPhyRowCol(ref tphyRow, ref tphyCol);
            // The default modifier mapping points back at the key's own app coordinates, read from
            // the button. This needs pkb filled and a button at the shifted cell, or it throws.
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyCol = pkb[tphyRow, tphyCol].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyRow = pkb[tphyRow, tphyCol].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseButton = 0x00;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseWheel = 0x00;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseX = 0x00;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseY = 0x00;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.type = 0x00;

        }
        /// <summary>
        /// 重置编程模式激活进行的操作
        /// </summary>
        /// <param name="phyRow">编程激活的物理行</param>
        /// <param name="phyCol">编程激活的物理列</param>
        public void Key_ProgReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.isRoll = 0x00;
            // Roll delay returns to 0x1E, which is 30, and auto-roll is turned off.
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.rollDelay = 0x1E;
            // Step 0 with null arrays is consistent, because ProgFlagInit and UpdateAllStep only
            // read as many entries as step holds.
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.step = 0x00;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.interval = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.keyCol = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.keyRow = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.mouseButton = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.status = null;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].prog.type = null;

        }
        /// <summary>
        /// 重置媒体功能激活进行的操作
        /// </summary>
        /// <param name="phyRow">媒体激活的物理行</param>
        /// <param name="phyCol">媒体激活的物理列</param>
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            // Media defaults to index 1 with data 0 and is_up_clear 0.
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0x00;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.is_up_clear = 0;
        }
        /// <summary>
        /// 重置按键，将重置按键的命令传递到上位机
        /// </summary>
        /// <param name="phyRow">需要重置按键的物理行</param>
        /// <param name="phyCol">需要重置按键的物理列</param>
        public void ResetKey(byte phyRow, byte phyCol)
        {
            // As with locking, nothing is reset unless a connection is selected.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // The key returns to mode 0 and unlocked, and then all three sub-records are
                // reset, so ReloadKey shows it as ProgMode.Normal.
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode = 0x00;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0x00;     
                //模式重置
                Key_ModReset(phyRow, phyCol);
                //编程重置
                Key_ProgReset(phyRow, phyCol);
                //媒体功能重置
                Key_MediaReset(phyRow, phyCol);
                //注意编程步骤修改
                ushort step=UpdateAllStep();

                // The 16-bit total is sent little-endian in bytes 18 and 19. For example, 300
                // sends 44 and then 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)step;//注意更新编程步骤
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(step >> 8);
             
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                // Byte 2 is 1 to mark a reset; it is 0 in Key_Lock's packet.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x01;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // The button is refreshed only after the packet is queued, and it reads the
                // freshly reset record.
                ReloadKey(phyRow, phyCol);
            }
        }
        public ushort UpdateAllStep()
        {
            ushort num = 0;
            // Walks the physical 5×15 key table and only counts keys in mode 1. For example, two
            // programmed keys with steps 3 and 5 give 8.
            for (int i = 0; i < 5; i++)
                for (int j = 0; j < 15; j++)
                    if (NavigationViewModel.Instance.fullKeyProg.key[i, j].mode == 1)
                        num += NavigationViewModel.Instance.fullKeyProg.key[i, j].prog.step;
            // The total is stored on the record as well as returned. A ushort sum above 65535
            // wraps.
            NavigationViewModel.Instance.fullKeyProg.allStep = num;
            return num;
        }
        /// <summary>
        /// 重新加载所有模式状态
        /// </summary>
        private void ReloadAllKey()
        {
            // Covers every physical key. After the row shift this touches app rows 1 to 5 and
            // columns 0 to 14.
            for (byte i = 0; i < 5; i++)
            {
                for (byte j = 0; j < 15; j++)
                {
                    ReloadKey(i, j);//重取按键状态
                }
            }
        }
        /// <summary>
        /// 清除所有按键选中状态
        /// </summary>
        public void KeySelectedClear()
        {
            // Each of the three clear loops needs pkb to be non-null, so they must not run before
            // LoadedCmd_Execute.
            for (int i = 0; i < 6; i++)
                for (int j = 0; j < 21; j++)
                    if (pkb[i, j] != null)
                        pkb[i, j].IsSelected = false;
        }
        /// <summary>
        /// 清除所有Key的Down状态
        /// </summary>
        public void KeyDownClear()
        {
            for (int i = 0; i < 6; i++)
                for (int j = 0; j < 21; j++)
                    if (pkb[i, j] != null)
                        pkb[i, j].IsKeyDown = false;
        }
        /// <summary>
        /// 清除所有编程标记状态
        /// </summary>
        public void ProgFlagClear()
        {
            for (int i = 0; i < 6; i++)
                for (int j = 0; j < 21; j++)
                    if (pkb[i, j] != null)
                        pkb[i, j].ProgFlagVisible = false;
        }
        /// <summary>
        /// 初始化编程标记状态
        /// </summary>
        /// <param name="progKey"></param>
        public void ProgFlagInit(ProgKey progKey)
        {
            // Reads only the first step entries, so step 0 works even when the arrays are null.
            // Each keyRow/keyCol pair indexes pkb directly, without the row shift.
            for (int i = 0; i < progKey.step; i++)
            {
                int temp_col = progKey.keyCol[i];
                int temp_row = progKey.keyRow[i];
                // Only type-0 steps are flagged, and cells with no button are skipped.
                if (progKey.type[i] == 0x00 && pkb[temp_row, temp_col] != null)
                    pkb[temp_row, temp_col].ProgFlagVisible = true;
            }
        }
        /// <summary>
        /// 重新加载按键状态函数
        /// </summary>
        /// <param name="phyRow"></param>
        /// <param name="phyCol"></param>
        public void ReloadKey(byte phyRow,byte phyCol)
        {
            byte tphyRow = phyRow, tphyCol = phyCol;
            AppRowColFromPhyRowCol(ref tphyRow, ref tphyCol);
            // Returns silently before the page has loaded, when the cell has no button, or when no
            // record is selected.
            if (pkb != null && pkb[tphyRow, tphyCol] != null && NavigationViewModel.Instance.fullKeyProg != null)
            {
                // Only 1 and 0 change the lock display; any other value leaves IsLocked as it was.
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)//锁定
                    pkb[tphyRow, tphyCol].IsLocked = true;
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)//解锁,修改位置
                    pkb[tphyRow, tphyCol].IsLocked = false;
                // Mode 0 shows the modifier sub-mode (0 Normal, 1 Change, 2 Hot), mode 1 shows
                // Prog and mode 2 shows Media. Any other value, including an unknown sub-mode,
                // leaves the button's Mode unchanged.
                byte mode = NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode;
                switch (mode)
                {
                    case 0://模式
                        switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                        {
                            case 0x00:
                                pkb[tphyRow, tphyCol].Mode = ProgMode.Normal;
                                break;
                            case 0x01:
                                pkb[tphyRow, tphyCol].Mode = ProgMode.Change;
                                break;
                            case 0x02:
                                pkb[tphyRow, tphyCol].Mode = ProgMode.Hot;
                                break;
                        }
                        break;
                    case 1://编程
                        pkb[tphyRow, tphyCol].Mode = ProgMode.Prog;
                        break;
                    case 2://媒体功能
                        pkb[tphyRow, tphyCol].Mode = ProgMode.Media;
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// 相对坐标与绝对坐标做了一个位置的对调,此变换按键固目前对除了row=0,col=0元素之外的坐标进行对调
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        private void AppRowColFromPhyRowCol(ref byte row,ref byte col)
        {
            // Only the row shifts, down by one, and the column is unchanged. For example, physical
            // (0,0) becomes app (1,0) and (4,14) becomes (5,14).
            row = (byte)(row + 1);
        }
    }
}
