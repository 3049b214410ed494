/*
 * Drives a keyboard key-programming page: it maps the page's grid of ProgKeyboardButton controls
 * into pkb, copies each key's stored lock state and mode from
 * NavigationViewModel.Instance.fullKeyProg onto those buttons, and queues HID packets into the
 * selected connection's send ring when a key is locked or reset. The model is indexed by physical
 * row and column (5 by 14), while pkb is indexed by app row and column, and LogicalToAppAddr1
 * converts one to the other by adding 1 to the row. Clicking a selected key opens a selector, and
 * page commands parsed from strings then lock, reset or open a sub page through CurPage.
 * LoadedCmd_Execute must run before the clear and reload helpers, since they index pkb. Memory
 * slot commands change which stored key table fullKeyProg points to and redraw every key.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace RenraDex.Keyboard.SK61
{
    public class FullKeyProgViewModel : ViewModelBase
    {
        /// <summary>
        /// Instance单实例
        /// </summary>
        private static FullKeyProgViewModel instance = null;     //单实例
        /// <summary>
        /// Creates the shared instance on the first read. The setter can replace it, and the
        /// constructor is public, so this and Instance are the same object only when the page uses
        /// the singleton.
        /// </summary>
        public static FullKeyProgViewModel Instance              //实例接口
        {
            get
            {
                if (instance == null)                            //只允许产生一个实例
                {
                    instance = new FullKeyProgViewModel();
                }
                return instance;
            }
            set => instance = value;                                   //设置实例
        }

        /// <summary>
        /// ctor默认构造函数
        /// </summary>
        public FullKeyProgViewModel()
        {
            //设置响应命令
            KeyLayerCmd = new RelayCommand(KeyLayerCmd_Execute);
            MemCmd = new RelayCommand(MemCmd_Execute);
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }

        /// <summary>
        /// KeyUpDown
        /// </summary>
        private RelayCommand keyUpDown;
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
        /// KeyUpDown_Execute响应命令方法
        /// </summary>
        /// <param name="parameter"></param>
        public void KeyUpDown_Execute(object parameter)
        {
            // Nothing happens unless a sub page is open through CurPage. The parameter is a
            // comma-separated string, and on the hook path its first three fields are state, row
            // and column, for example "1,2,5".
            if (this.CurPage != null)
            {
                Hook hook = null;
                // Takes the first non-null hook in the order mod, prog, key layer, so when several
                // view models hold one, the mod mode's hook is used.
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

                // The split happens before the hook check because both branches read keyInfo; a
                // null parameter throws NullReferenceException here.
                string[] keyInfo = parameter.ToString().Split(',');
                if (hook != null)
                {
                    // Convert.ToByte throws on a field that is not a number from 0 to 255, and
                    // fewer than three fields throws IndexOutOfRangeException, so a bad string
                    // fails before anything is written to the FIFO.
                    Byte state = Convert.ToByte(keyInfo[0]);
                    Byte row = Convert.ToByte(keyInfo[1]);
                    Byte col = Convert.ToByte(keyInfo[2]);
                    // Fills the slot at writeAddr as one record with type 0 and the delay read
                    // from progTim; writeAddr moves only after every field of the slot is set.
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
                    hook.clickKeyboardFIFO.writeAddr++;
                    // Wraps the write index below MAX_PROG_STEP. For example, with 100 slots a
                    // write at 99 moves writeAddr to 0, so the next record overwrites slot 0.
                    hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                    return;
                }

                // Reached only when no hook is active. Uri's equality operator compares values
                // rather than references, so the tip flag changes only while the programming sub
                // page is shown: it is shown for a first field of "92" and hidden for any other.
                if (this.CurPage == new Uri("/SK63/FullKeyProgPage.xaml", UriKind.Relative))
                {
                    if (keyInfo[0] == "92")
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
        /// FnMargin
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                // Picks a margin from the last character of RomVer: "6" selects the 481 left
                // offset and any other character selects 528. An empty RomVer makes Substring
                // throw ArgumentOutOfRangeException, and this class raises no change notification
                // for the property.
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "6")
                {
                    return fnMarginSK63;
                }
                else
                {
                    return fnMargin;
                }
            }
        }
        private Thickness fnMargin = new Thickness(528, 237, 0, 0);
        private Thickness fnMarginSK63 = new Thickness(481, 237, 0, 0);

        /// <summary>
        /// AltMargin
        /// </summary>
        public Thickness AltMargin
        {
            get
            {
                // Returns the other of the two margins FnMargin would pick, so a RomVer ending in
                // "6" yields the 528 offset and any other ending yields 481.
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "6")
                {
                    return fnMargin;
                }
                else
                {
                    return fnMarginSK63;
                }
            }
        }

        /// <summary>
        /// PKB二维按键数组
        /// </summary>
        public ProgKeyboardButton[,] pkb;
        /// <summary>
        /// pkb is sized by LoadedCmd_Execute and holds one button per app row and column. curKey,
        /// curPhyRow and curPhyCol are set together when a key is clicked and name the key the
        /// selector acts on; the coordinates are physical model indexes, not pkb indexes.
        /// </summary>
        public ProgKeyboardButton curKey;
        public Byte curPhyRow = 0;
        public Byte curPhyCol = 0;

        /// <summary>
        /// SelectorLocation选择框位置
        /// </summary>
        private Thickness selectorLocation;     //属性实现
        public Thickness SelectorLocation       //属性接口(引用实现变量)
        {
            get
            {
                return selectorLocation;        //读属性
            }
            set
            {
                selectorLocation = value;       //写属性(设置属性)
                // Raises the change notification on every set, even when the value is unchanged,
                // so the bound selector repositions.
                OnPropertyChanged("SelectorLocation");
            }
        }

        /// <summary>
        /// Select is 1, so Record is 2, and the default value 0 of keyMode matches neither member
        /// until it is set.
        /// </summary>
        public enum KBMode
        {
            Select = 1,
            Record
        }

        /// <summary>
        /// KeyMode按键模式
        /// </summary>
        private KBMode keyMode;
        /// <summary>
        /// The setter raises no change notification, so a binding does not see updates made after
        /// it has read the value.
        /// </summary>
        public KBMode KeyMode
        {
            get
            {
                return keyMode;
            }
            set
            {
                keyMode = value;
            }
        }

        /// <summary>
        /// SelectorVisible选择框可见性
        /// </summary>
        private Visibility selectorVisible = Visibility.Hidden;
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



        /// <summary>
        /// KeyMemNum比较好的方式
        /// </summary>
        public byte KeyMemNum
        {
            get
            {
                // Read-only view of the slot index that MemCmd_Execute stores, 0 to 3 for M1 to
                // M4; no notification is raised here, so the view sees a change only when it reads
                // the value again.
                return NavigationViewModel.Instance.devCfg.keyMemNum;   //获取当前存储区编号
            }
        }

        /// <summary>
        /// LayerKeyText==GetLayerKey==
        /// </summary>
        private string[] layerKeyText = new string[4];
        public string[] LayerKeyText
        {
            get
            {
                // Rebuilds all four entries on every read from layer_key. An active entry shows
                // the key-list text at its row plus 1 and its column, so row 0, column 3 reads
                // keyStr[1, 3]; an inactive entry gets the fixed text "无". The same array object
                // is returned each time.
                for (int i = 0; i < 4; i++)
                {
                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                    {
                        int layerRow = NavigationViewModel.Instance.layer_key[i].row + 1;
                        int layerCol = NavigationViewModel.Instance.layer_key[i].col;
                        layerKeyText[i] = KeyList.keyStr[layerRow, layerCol].ToString();
                    }
                    else
                    {
                        layerKeyText[i] = "无";
                    }
                }
                return layerKeyText;
            }
        }

        public bool IsLayerKeyChecked
        {
            get
            {
                // Always false; no state backs it.
                return false;
            }
        }

        /// <summary>
        /// KeyCmd命令接口
        /// </summary>
        private RelayCommand keyCmd;
        public RelayCommand KeyCmd
        {
            get
            {
                return keyCmd;          //读属性
            }
            set
            {
                keyCmd = value;         //写属性
            }
        }

        /// <summary>
        /// MemCmd命令接口
        /// </summary>
        private RelayCommand memCmd;
        public RelayCommand MemCmd
        {
            get
            {
                return memCmd;          //读属性
            }
            set
            {
                memCmd = value;         //写属性
            }
        }

        /// <summary>
        /// KeyLayerCmd命令接口
        /// </summary>
        private RelayCommand keylayerCmd;
        public RelayCommand KeyLayerCmd
        {
            get
            {
                return keylayerCmd;     //读属性
            }
            set
            {
                keylayerCmd = value;    //写属性
            }
        }


        /// <summary>
        /// LoadedCmd_Execute加载执行方法
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Sized 6 by 21, so app rows 1 to 5 produced by LogicalToAppAddr1 and app columns up
            // to 20 fit.
            pkb = new ProgKeyboardButton[5 + 1, 14 + 6 + 1];

            //得到全部的按键控件
            foreach (ProgKeyboardButton KeyControl in (parameter as Grid).Children)
            {
                // Every grid child is cast to ProgKeyboardButton, so a child of any other type
                // throws InvalidCastException in the foreach. A button with the same AppRow and
                // AppCol as an earlier one replaces it, and an AppRow above 5 or an AppCol above
                // 20 throws.
                pkb[KeyControl.AppRow, KeyControl.AppCol] = KeyControl;
            }

            // Skipped until a key table has been loaded, so the buttons keep their default look
            // while fullKeyProg is null.
            if (NavigationViewModel.Instance.fullKeyProg != null)
            {
                ReloadKeyAll();
            }

            // Enables the page through the OPEN page command after the buttons are mapped.
            PageCmd.Execute("OPEN");
        }


        /// <summary>
        /// UnloadedCmd_Execute卸载执行方法
        /// </summary>
        /// <param name="parameter"></param>
        public override void UnloadedCmd_Execute(object parameter)
        {
            //清空页面跳转
            if (this.CurPage != null)
            {
                // Resets the view state: closes any sub page, deselects the current key, hides the
                // selector and every program flag, then asks the view to re-read the layer key
                // names.
                this.CurPage = null;
            }
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            if (this.SelectorVisible == Visibility.Visible)
            {
                this.SelectorVisible = Visibility.Hidden;
            }
            // ProgFlagClear indexes pkb, so unloading before LoadedCmd_Execute has built it throws
            // NullReferenceException.
            ProgFlagClear();
            OnPropertyChanged("LayerKeyText");
        }

        /// <summary>
        /// PageCmd_CanExecute进入响应区域方法
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool PageCmd_CanExecute(object parameter)
        {
            // Always allows the command; an invalid name fails later in Enum.Parse.
            return true;
        }

        /// <summary>
        /// PageCmd_Execute执行方法
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // Parses the command name ignoring case, so "lock" gives LOCK. A name that is not a
            // member throws ArgumentException, and a non-string parameter throws
            // InvalidCastException.
            FullKeyProgPageCmd fullKeyProgPageCmd = (FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true);
            switch (fullKeyProgPageCmd)
            {
                case FullKeyProgPageCmd.OPEN:
                    this.IsEnabled = true;
                    break;
                case FullKeyProgPageCmd.LOCK:
                    // Uses the coordinates stored on the singleton by the last key click, then
                    // closes the selector through the SELECTOR_RETURN command, which also
                    // deselects the key.
                    KeyLockToggle(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case FullKeyProgPageCmd.SELECTOR_RETURN:
                    CommonSelectorClose();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;
                case FullKeyProgPageCmd.RESET:
                    ResetKey(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case FullKeyProgPageCmd.MOD:
                    // Opening a sub page hides the selector but, unlike SELECTOR_RETURN, leaves
                    // curKey selected.
                    this.CurPage = new Uri("/SK63/FullKeyModPage.xaml", UriKind.Relative);
                    CommonSelectorClose();
                    break;
                case FullKeyProgPageCmd.PROG:
                    this.CurPage = new Uri("/SK63/FullKeyProgPage.xaml", UriKind.Relative);
                    CommonSelectorClose();
                    break;
                case FullKeyProgPageCmd.MEDIA:
                    this.CurPage = new Uri("/SK63/FullKeyMediaPage.xaml", UriKind.Relative);
                    CommonSelectorClose();
                    break;
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    // SUB_CLOSE_OVER runs the full unload reset.
                    UnloadedCmd_Execute(null);
                    break;
            }
        }

        #region KeyCmd_Execute按键区

        /// <summary>
        /// KeyCmd_Execute键命令执行方法
        /// </summary>
        /// <param name="parameter"></param>
        public void KeyCmd_Execute(object parameter)
        {
            // Opens the selector only when no sub page is open and the button has the Normal style
            // and is already selected. A parameter that is not a ProgKeyboardButton throws
            // NullReferenceException here.
            if (this.CurPage == null && (Byte)(parameter as ProgKeyboardButton).CurStyle == (byte)KeyStyle.Normal && (parameter as ProgKeyboardButton).IsSelected)
            {
                curKey = parameter as ProgKeyboardButton;
                curPhyRow = curKey.PhyRow;
                curPhyCol = curKey.PhyCol;

                // Places the selector from the key's centre with fixed shifts: left is margin.left
                // + width / 2 + 50 - 95. For example, a 40-wide key at left 100 gives 100 + 20 +
                // 50 - 95 = 75; the top uses 28 instead of 50, so a 40-high key at top 60 gives
                // 13.
                this.SelectorLocation = new Thickness(curKey.Margin.Left + curKey.Width / 2d + 50d - 95d,
                                                    curKey.Margin.Top + curKey.Height / 2d + 28d - 95d, 0, 0);
                CommonSelectorOpen();
            }
        }

        #endregion

        #region KeyLayerCmd_Execute层项区

        /// <summary>
        /// cur_layer_key_index
        /// </summary>
        public int cur_layer_key_index = -1; //全局变量记录当前需要操作的层项

        /// <summary>
        /// Closes the selector and deselects the key, stores the layer slot from the parameter in
        /// cur_layer_key_index (which starts at -1), then opens the layer sub page. Convert.ToInt32
        /// throws on a non-numeric parameter.
        /// </summary>
        public void KeyLayerCmd_Execute(object parameter)
        {
            CommonSelectorClose();
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            cur_layer_key_index = Convert.ToInt32(parameter);

            this.CurPage = new Uri("/SK63/FullKeyLayerPage.xaml", UriKind.Relative);
        }
        #endregion

        #region MemCmd_Execute存储区编号区


        /// <summary>
        /// MemCmd_Execute存储区
        /// </summary>
        /// <param name="parameter"></param>
        public void MemCmd_Execute(object parameter)
        {
            // Clears any sub page, the selector and every key selection before changing slots, so
            // no highlight from the old slot remains.
            this.CurPage = null;
            CommonSelectorClose();
            KeySelectedClear();

            switch (parameter.ToString())
            {
                // Each pair of labels sets the same slot index. Only slots 0 and 1 also point
                // fullKeyProg at a stored table and redraw all keys; slots 2 and 3 change only the
                // index.
                case "M1":
                case "sk103M1":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                    ReloadKeyAll();
                    break;
                case "M2":
                case "sk63M1":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                    ReloadKeyAll();
                    break;
                case "M3":
                case "sk68M1":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 2;
                    break;
                case "M4":
                case "sk72M1":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 3;
                    break;
            }
            // A parameter longer than one character, which includes every label matched above,
            // increments newTaskID and returns here without reaching the LayerKeyText
            // notification.
            if (parameter.ToString().Length > 1)
            {
                NavigationViewModel.Instance.newTaskID++;
                return;
            }

            OnPropertyChanged("LayerKeyText");
        }
        #endregion


        #region Helpers_帮助方法

        #region CommonSelectorOpen打开通用选择器方法
        /// <summary>
        /// CommonSelectorOpen打开通用选择器方法
        /// </summary>
        private void CommonSelectorOpen()
        {
            // Checks the current state first so the setter's change notification fires only when
            // visibility actually changes.
            if (this.SelectorVisible != Visibility.Visible)                         //当不可见的时候
            {
                this.SelectorVisible = Visibility.Visible;                          //设置打开可见
            }
        }
        #endregion

        #region CommonSelectorClose关闭通用选择器方法

        private void CommonSelectorClose()
        {
            // Uses Hidden rather than Collapsed, so in WPF the selector keeps its layout space
            // while invisible.
            if (this.SelectorVisible == Visibility.Visible)                         //当可见的时候
            {
                this.SelectorVisible = Visibility.Hidden;                           //设置关闭不可见
            }
        }
        #endregion

        #region KeyLockToggle锁定、解锁键方法
        /// <summary>
        /// Flips the key's locked flag between 0 and 1 in the model and on its button, then queues
        /// a lock packet; a locked value other than 0 or 1 stays as it is but is still sent. Runs
        /// only while a connection is selected, that is, while conn_index is not -1.
        /// </summary>
        private void KeyLockToggle(Byte a, Byte b)
        {

            //发送HID指令
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Lowers MainWindowViewModel's EnabledLevel by one for the queued packet.
                MainWindowViewModel.Instance.EnabledLevel--;
                Byte row = a;
                Byte col = b;
                // row and col become pkb indexes for the button, while a and b stay physical for
                // the model and the packet.
                LogicalToAppAddr1(ref row, ref col);
                if (NavigationViewModel.Instance.fullKeyProg.key[a, b].locked == 1)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[a, b].locked = 0;
                    pkb[row, col].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[a, b].locked == 0)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[a, b].locked = 1;
                    pkb[row, col].IsLocked = true;

                }

                // Fills the send-ring row at writeAddr: bytes 0 to 2 are the header 0x08, 0x03,
                // 0x00, byte 3 is the physical row, byte 4 is the physical column, and byte 5
                // holds the new lock flag shifted into the high nibble, so locked 1 gives 0x10.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (b);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (a);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[a, b].locked << 4);
                // The write index advances only after the packet is filled and wraps at 512, so
                // index 511 goes to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }
        }
        #endregion

        #region <Original>ResetKey重置指定按键方法
        /// <summary>
        /// Restores the mod settings so the key maps back to itself: keyRow and keyCol take the
        /// button's own AppRow and AppCol, and the remaining fields are zeroed. It needs pkb built
        /// and a button at the converted address, otherwise it throws NullReferenceException.
        /// </summary>
        public void Key_ModReset(Byte phyRow, Byte phyCol)
        {
            //////Reset After, Modify Init状态
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0;  //着重注意
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0;

            Byte a = phyRow;
            Byte b = phyCol;
            //注意此处要把physical行列表转为app行列表
            LogicalToAppAddr1(ref a, ref b);
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyCol = pkb[a, b].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyRow = pkb[a, b].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseButton = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseWheel = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseX = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseY = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.type = 0;


        }

        /// <summary>
        /// Empties the recorded program: step goes to 0, every per-step array is set to null, roll
        /// is turned off and rollDelay is set to 30. ProgFlagInit reads these arrays only below
        /// step, so a step of 0 keeps it from touching the nulls.
        /// </summary>
        public void Key_ProgReset(Byte phyRow, Byte phyCol)
        {
            //Prog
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
        /// Resets media to index 1, with data and is_up_clear set to 0.
        /// </summary>
        public void Key_MediaReset(Byte phyRow, Byte phyCol)
        {
            //Media
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.is_up_clear = 0;
        }


        /// <summary>
        /// Returns the key to its default state and notifies the device. Mode and lock go to 0, the
        /// mod, prog and media parts are reset, the step total is recomputed, one reset packet is
        /// queued and the button is redrawn. While no connection is selected, nothing changes, not
        /// even the model.
        /// </summary>
        public void ResetKey(Byte phyRow, Byte phyCol)
        {
            //发送HID指令

            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                Key_ModReset(phyRow, phyCol);
                Key_ProgReset(phyRow, phyCol);
                Key_MediaReset(phyRow, phyCol);

                //重置总编程值
                UInt16 allStep = UpdateAllStep();

                // The total step count goes little-endian into bytes 18 and 19; for example, 300
                // (0x012C) gives 0x2C and then 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)allStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(allStep >> 8);

                // Same header and address layout as the lock packet, except that byte 2 is 0x01
                // here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x01;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (phyCol);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (phyRow);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                //ReloadKey
                this.ReloadKey(phyRow, phyCol);
            }

        }


        #endregion

        #region UpdateAllStep更新Step总量方法
        /// <summary>
        /// Sums prog.step over the 5 by 14 physical grid for keys in PROG mode only, stores the sum
        /// in fullKeyProg.allStep and returns it. The addition runs unchecked by default, so a sum
        /// above 65535 wraps.
        /// </summary>
        public UInt16 UpdateAllStep()
        {
            UInt16 allStep = 0;
            for (Byte i = 0; i < 5; i++)
            {
                for (Byte j = 0; j < 14; j++)
                {
                    if (NavigationViewModel.Instance.fullKeyProg.key[i, j].mode == (byte)FullKeyCommon.KEY_MODE_TYPE.PROG)//得按模式判断，不然step是0也会计算进去
                        allStep += NavigationViewModel.Instance.fullKeyProg.key[i, j].prog.step;
                }
            }
            NavigationViewModel.Instance.fullKeyProg.allStep = allStep;
            return allStep;
        }
        #endregion

        #region UpdateDisplay更新显示UI

        #region SelectorClear选择框AllChildren清空方法
        /// <summary>
        /// Walks every cell of the 6 by 21 pkb grid and skips empty cells; pkb must already have
        /// been built by LoadedCmd_Execute.
        /// </summary>
        public void KeySelectedClear()
        {
            //得到全部的按键控件
            for (int i = 0; i < 5 + 1; i++)
            {
                for (int j = 0; j < 14 + 6 + 1; j++)
                {
                    if (pkb[i, j] != null)
                    {
                        pkb[i, j].IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as KeySelectedClear, clearing the pressed look of every button.
        /// </summary>
        public void KeyDownClear()
        {
            //得到全部的按键控件
            for (int i = 0; i < 5 + 1; i++)
            {
                for (int j = 0; j < 14 + 6 + 1; j++)
                {
                    if (pkb[i, j] != null)
                    {
                        pkb[i, j].IsKeyDown = false;
                    }
                }
            }
        }

        /// <summary>
        /// Same walk, hiding every program flag; the unload reset calls it.
        /// </summary>
        public void ProgFlagClear()
        {
            //得到全部的按键控件
            for (int i = 0; i < 5 + 1; i++)
            {
                for (int j = 0; j < 14 + 6 + 1; j++)
                {
                    if (pkb[i, j] != null)
                    {
                        pkb[i, j].ProgFlagVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Marks the button of each recorded step whose type is 0, reading only the first step
        /// entries. The stored row and column are used directly as pkb indexes with no
        /// LogicalToAppAddr1 shift, and a value outside the 6 by 21 grid throws.
        /// </summary>
        public void ProgFlagInit(ProgKey progKey)
        {
            for (int i = 0; i < progKey.step; i++)
            {
                int phyCol = progKey.keyCol[i];
                int phyRow = progKey.keyRow[i];
                if (progKey.type[i] == 0)
                {
                    if (pkb[phyRow, phyCol] != null)
                    {
                        pkb[phyRow, phyCol].ProgFlagVisible = true;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// ReloadKeyAll更新全部按键显示方法
        /// </summary>
        private void ReloadKeyAll()
        {
            // Redraws every physical key, rows 0 to 4 and columns 0 to 13, and ReloadKey shifts
            // each one to its pkb address.
            for (Byte i = 0; i < 5; i++)
            {
                for (Byte j = 0; j < 14; j++)
                {
                    ReloadKey(i, j);
                }
            }
        }

        /// <summary>
        /// ReloadKey更新显示方法
        /// </summary>
        public void ReloadKey(Byte phyRow, Byte phyCol)
        {
            // Converts to the pkb address first, then does nothing if the grid, the button at that
            // address or the key table is missing.
            Byte row = phyRow;
            Byte col = phyCol;
            LogicalToAppAddr1(ref row, ref col);


            if ((pkb != null) && (pkb[row, col] != null) && (NavigationViewModel.Instance.fullKeyProg != null))
            {
                // A locked value other than 0 or 1 leaves IsLocked as it was.
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    pkb[row, col].IsLocked = true;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    pkb[row, col].IsLocked = false;
                }


                // Sets the button's mode from the key's mode. A value other than MOD, PROG or
                // MEDIA, or a mod sub-mode other than NOR, CHAN or HOT, leaves the button's
                // previous Mode unchanged.
                switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode)
                {

                    case (Byte)FullKeyCommon.KEY_MODE_TYPE.MOD:
                        {
                            switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                            {
                                case ((byte)FullKeyCommon.KEY_MOD_MODE_TYPE.NOR):
                                    {
                                        pkb[row, col].Mode = ProgMode.Normal;
                                        break;
                                    }
                                case ((byte)FullKeyCommon.KEY_MOD_MODE_TYPE.CHAN):
                                    {
                                        pkb[row, col].Mode = ProgMode.Change;
                                        break;
                                    }
                                case ((byte)FullKeyCommon.KEY_MOD_MODE_TYPE.HOT):
                                    {
                                        pkb[row, col].Mode = ProgMode.Hot;
                                        break;
                                    }
                            }

                            break;
                        }
                    case (Byte)FullKeyCommon.KEY_MODE_TYPE.PROG:
                        {
                            pkb[row, col].Mode = ProgMode.Prog;
                            break;
                        }
                    case (Byte)FullKeyCommon.KEY_MODE_TYPE.MEDIA:
                        {
                            pkb[row, col].Mode = ProgMode.Media;
                            break;
                        }


                }
            }
        }
        #endregion

        /// <summary>
        /// LogPMove_逻辑表内容访问的时候，需要将col、row进行偏移访问
        /// </summary>
        /// <param name="phyRow"></param>
        /// <param name="phyCol"></param>
        private void LogicalToAppAddr1(ref Byte phyRow, ref Byte phyCol)
        {
            // Only the row moves: physical (0, 3) becomes pkb (1, 3), so physical keys never land
            // in pkb row 0, and columns line up unchanged.
            phyRow += 1;
        }
        #endregion
    }
}
