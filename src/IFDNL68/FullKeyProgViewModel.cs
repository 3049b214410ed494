/*
 * Backs the full-keyboard programming page: it links a grid of on-screen key buttons to the
 * per-key settings held in NavigationViewModel.Instance.fullKeyProg, which is indexed by physical
 * row and column. Clicking a key places a selector over it. The selector's page commands then lock
 * or reset that key, or open the mod, prog or media sub-page. Lock and reset change the stored
 * key, queue a packet in the connected device's send ring buffer, and redraw the button. Key
 * up/down events are pushed into the FIFO of whichever sub-page hook is active. LoadedCmd_Execute
 * must run first, because it builds the pkb grid that most other methods index.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenraDex.Helpers;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.IFDNL68
{
    /// <summary>
    /// Button grid coordinates (AppRow, AppCol) sit one row below physical coordinates, so every
    /// path from stored key data to a button goes through phyConvtoApp.
    /// </summary>
    public class FullKeyProgViewModel : ViewModelBase
    {
        #region 单例
        /// <summary>
        /// Created on the first read of Instance. The public setter and public constructor both let
        /// other instances exist, and LOCK and RESET read curPhyRow and curPhyCol from this shared
        /// instance rather than from this.
        /// </summary>
        private static FullKeyProgViewModel _instance;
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

        /// <summary>
        /// Wires the four commands to their execute methods. No CanExecute delegate is given.
        /// </summary>
        public FullKeyProgViewModel()
        {
            KeyLayerCmd = new RelayCommand(new Action<object>(KeyLayerCmd_Execute));
            MemCmd = new RelayCommand(new Action<object>(MemCmd_Execute));
            KeyCmd = new RelayCommand(new Action<object>(KeyCmd_Execute));
            KeyUpDown = new RelayCommand(new Action<object>(KeyUpDown_Execute));
        }
        #endregion

        /// <summary>
        /// Indexed [AppRow, AppCol]. It is 6 by 21 after LoadedCmd_Execute and null before it.
        /// Slots with no button stay null.
        /// </summary>
        public ProgKeyboardButton[,] pkb;
        /// <summary>
        /// Button that last became selected through KeyCmd_Execute. It is not cleared when the
        /// selector closes; only its IsSelected flag is reset.
        /// </summary>
        public ProgKeyboardButton curKey;
        /// <summary>
        /// Physical coordinates of curKey, copied when it is selected, and used as the target of
        /// the LOCK and RESET page commands.
        /// </summary>
        public byte curPhyRow;
        public byte curPhyCol;

        #region 命令属性
        private RelayCommand _keyUpDownCmd;

        public RelayCommand KeyUpDown
        {
            get
            {
                return _keyUpDownCmd;
            }
            set
            {
                _keyUpDownCmd = value;
            }
        }

      
        /// <summary>
        /// The parameter is a comma-separated "state,row,col" string. It only acts while a sub-page
        /// is open (CurPage set).
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            if (CurPage != null)
            {
                Hook lastActiveHook = null;
                // Picks the first non-null hook in the fixed order mod, prog, key layer, so only
                // one FIFO receives the event.
                if (ModModeViewModel.Instance.hook != null)
                {
                    lastActiveHook = ModModeViewModel.Instance.hook;
                }
                else if (ProgModeViewModel.Instance.hook != null)
                {
                    lastActiveHook = ProgModeViewModel.Instance.hook;
                }
                else if (KeyLayerViewModel.Instance.hook != null)
                {
                    lastActiveHook = KeyLayerViewModel.Instance.hook;
                }
                // Split before the hook check because both branches read para[0]. Only the hook
                // branch needs the row and column fields.
                var para = parameter.ToString().Split(',');
                if (lastActiveHook != null)
                {
                    var state = Convert.ToByte(para[0]);
                    var keyRow = Convert.ToByte(para[1]);
                    var keyCol = Convert.ToByte(para[2]);
                    // Fills the FIFO slot at writeAddr as a normal step, with the delay read from
                    // the hook's progTim at this moment, plus the state and the key's row and
                    // column.
                    lastActiveHook.clickKeyboardFIFO.data[lastActiveHook.clickKeyboardFIFO.writeAddr].type = (byte)UserControl.ProgMode.Normal;
                    lastActiveHook.clickKeyboardFIFO.data[lastActiveHook.clickKeyboardFIFO.writeAddr].delay = lastActiveHook.progTim.GetDelay();
                    lastActiveHook.clickKeyboardFIFO.data[lastActiveHook.clickKeyboardFIFO.writeAddr].state = state;
                    lastActiveHook.clickKeyboardFIFO.data[lastActiveHook.clickKeyboardFIFO.writeAddr].row = keyRow;
                    lastActiveHook.clickKeyboardFIFO.data[lastActiveHook.clickKeyboardFIFO.writeAddr].col = keyCol;
                    // Advances the write index as a ring of MAX_PROG_STEP entries. At
                    // MAX_PROG_STEP - 1 it increments to MAX_PROG_STEP and then wraps to 0.
                    lastActiveHook.clickKeyboardFIFO.writeAddr++;
                    lastActiveHook.clickKeyboardFIFO.writeAddr %= lastActiveHook.MAX_PROG_STEP;
                    return;
                }
                // Reached only with no active hook. On the prog page, state "2" shows the tip and
                // any other state hides it. Uri equality compares the relative path.
                if (CurPage == new Uri("Keyboard/ProgMode/ProgModePage.xaml", UriKind.Relative))
                {
                    if (para[0] == "2")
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
        #endregion


        #region 按键存储状态绑定相关函数和属性
        /// <summary>
        /// 用于修改Fn键块的Margin
        /// </summary>
        private Thickness FnMargin4102 = new Thickness(528, 237, 0, 0);
        private Thickness FnMargin2102 = new Thickness(481, 237, 0, 0);
        /// <summary>
        /// 用于修改Alt键快的Margin
        /// </summary>
        private Thickness AltMargin4102 = new Thickness(481, 237, 0, 0);
        private Thickness AltMargin2102 = new Thickness(528, 237, 0, 0);
        /// <summary>
        /// Fn键块的Margin的属性
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                // The last character of RomVer chooses the layout. A trailing "2" gives Fn at left
                // 481 and Alt at 528; anything else swaps them. RomVer must be non-empty, or
                // Substring is called with -1 and throws.
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "2")
                {
                    return FnMargin2102;
                }
                else
                {
                    return FnMargin4102;
                }
            }
        }
        /// <summary>
        /// Alt键块的Margin的属性
        /// </summary>
        public Thickness AltMargin
        {
            get
            {
                // Same RomVer test as FnMargin, with the opposite margins, so the Fn and Alt
                // blocks always trade places together.
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "2")
                {
                    return AltMargin2102;
                }
                else
                {
                    return AltMargin4102;
                }
            }
        }
        private Thickness _selectorLocation;
        private Visibility _selectorVisible = Visibility.Hidden;

        public enum KBMode
        {
            Select = 1,
            Record = 2       
        }
        private KBMode _keyMode;

        public KBMode KeyMode
        {
            // KeyMode raises no change notification, so bindings do not refresh when it is set.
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
        /// Selctor块的Margin属性
        /// </summary>
        public Thickness SelectorLocation
        {
            get
            {
                return _selectorLocation;
            }
            // Always raises SelectorLocation changed, even when the value is the same.
            set
            {
                _selectorLocation = value;
                NotifyPropertyChanged("SelectorLocation");
            }
        }
        /// <summary>
        /// Selctor的显示可见性属性
        /// </summary>
        public Visibility SelectorVisible
        {
            get
            {
                return _selectorVisible;
            }
            // Always notifies. SetSelectorVisible and SetSelectorCollapsed check the current value
            // first to avoid redundant notifications.
            set
            {
                _selectorVisible = value;
                NotifyPropertyChanged("SelectorVisible");
            }
        }
        /// <summary>
        /// 用于切换总存储的选择
        /// </summary>
        public byte KeyMemNum
        {
            // Read straight from the device config with no setter here. MemCmd_Execute writes the
            // config field but raises no change for this property.
            get
            {
                return NavigationViewModel.Instance.devCfg.keyMemNum;
            }
            
        }
        #endregion

        #region 按键状态灯相关函数与属性

        /// <summary>
        /// Reused by every LayerKeyText read, so callers all receive the same array instance,
        /// overwritten in place.
        /// </summary>
        string[] ExDisplay = new string[4];
        /// <summary>
        /// 用于按键层状态灯显示
        /// </summary>
        public string[] LayerKeyText
        {
            get
            {
                // Fills four entries, one per layer key. Inactive ones get "None".
                for (int i = 0; i < 4; i++)
                {
                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                    {
                        // The +1 applies the same physical-to-app row shift as phyConvtoApp before
                        // looking up the key's label in KeyList.keyStr. Physical row 0 reads
                        // keyStr row 1.
                        var row = NavigationViewModel.Instance.layer_key[i].row + 1;
                        var col = NavigationViewModel.Instance.layer_key[i].col;
                        ExDisplay[i] = KeyList.keyStr[row, col].ToString();
                    }
                    else
                    {
                        ExDisplay[i] = "None";
                    }
                }
                return ExDisplay;
            }

        }
        public bool IsLayerKeyChecked
        {
            get
            {
                // Constant false. It never reflects layer key state.
                return false;
            }
        }
        #endregion
        #region 命令集合
        /// <summary>
        /// The parameter must be a Grid whose children are all ProgKeyboardButton, since the
        /// foreach casts each child. Two buttons with the same AppRow and AppCol leave the later
        /// one in pkb.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            pkb = new ProgKeyboardButton[6, 21];
            foreach (ProgKeyboardButton b in ((Grid)(parameter)).Children)
            {
                pkb[b.AppRow, b.AppCol] = b;
            }
            // Styles are loaded only when a key configuration exists. Otherwise buttons keep their
            // defaults.
            if (NavigationViewModel.Instance.fullKeyProg != null)
            {
                this.ReloadAllKey();
            }
            // Runs the OPEN page command, which enables the view.
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Leaves the page with no sub-page, no selected key, a hidden selector and no prog flags.
        /// It needs pkb already built because ProgFlagClear indexes it.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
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
            // The property name is used as a signal to listeners that closing has finished. No
            // property of that name is shown here.
            NotifyPropertyChanged("FullKeyProg_Sub_Close_Over");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            #region 
            // Case-insensitive parse of the command string. A string that is not a
            // FullKeyProgPageCmd name throws.
            var cmd = (FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case FullKeyProgPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case FullKeyProgPageCmd.LOCK:
                    // Toggles the lock on the key under the selector, then reuses SELECTOR_RETURN
                    // to hide the selector and deselect the key.
                    this.SetKeyLocked(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case FullKeyProgPageCmd.SELECTOR_RETURN:
                    this.SetSelectorCollapsed();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;
                case FullKeyProgPageCmd.RESET:
                    ResetKey(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                // MOD, PROG and MEDIA open the matching sub-page and hide the selector, but curKey
                // stays selected while the sub-page is open.
                case FullKeyProgPageCmd.MOD:
                    CurPage = new Uri("Keyboard/ModMode/ModModePage.xaml", UriKind.Relative);
                    SetSelectorCollapsed();
                    break;
                case FullKeyProgPageCmd.PROG:
                    CurPage = new Uri("Keyboard/ProgMode/ProgModePage.xaml", UriKind.Relative);
                    SetSelectorCollapsed();
                    break;

                case FullKeyProgPageCmd.MEDIA:
                    CurPage = new Uri("Keyboard/MediaMode/MediaModePage.xaml", UriKind.Relative);
                    SetSelectorCollapsed();
                    break;
                // Delegates to the unload routine with a null parameter; that routine does not use
                // the parameter.
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    UnloadedCmd_Execute(null);
                    break;
                case FullKeyProgPageCmd.SUB_CLOSE:
                    break;
                default:
                    break;
            }
            #endregion
        }
        private RelayCommand _keyCmd;
        private RelayCommand _memCmd;
        /// <summary>
        /// 全键存储切换
        /// </summary>
        public RelayCommand MemCmd
        {
            get
            {
                return _memCmd;
            }

            set
            {
                _memCmd = value;
            }
        }

        /// <summary>
        /// 按键框单按下时响应命令
        /// </summary>
        public RelayCommand KeyCmd
        {
            get
            {
                return _keyCmd;
            }

            set
            {
                _keyCmd = value;
            }
        }


      

        private RelayCommand _keyLayerCmd;

        /// <summary>
        /// 按键层状态灯点击触发的命令
        /// </summary>
        public RelayCommand KeyLayerCmd
        {
            get
            {
                return _keyLayerCmd;
            }

            set
            {
                _keyLayerCmd = value;
            }
        }

        /// <summary>
        /// 按键框单按下时响应命令的执行函数
        /// </summary>
        /// <param name="parameter"></param>
        public void KeyCmd_Execute(object parameter)
        {
            // Only reacts when no sub-page is open and the key has the Normal style. The parameter
            // is cast with as, so a non-button parameter yields null and the member access throws.
            if (CurPage == null && (parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal)
            {
                // Only a key that is now selected moves the selector. A click that leaves the key
                // unselected changes nothing here.
                if ((parameter as ProgKeyboardButton).IsSelected == true)
                {
                    curKey = (parameter as ProgKeyboardButton);
                    curPhyRow = curKey.PhyRow;
                    curPhyCol = curKey.PhyCol;
                    // Places the selector from the key's centre plus the fixed offsets. For a key
                    // with Margin (100, 200), Width 40 and Height 40 this gives left 100+20+50-95
                    // = 75 and top 200+20+28-95 = 153.
                    this.SelectorLocation = new Thickness(curKey.Margin.Left + curKey.Width / 2 + 50 - 95,
                        curKey.Margin.Top + curKey.Height / 2 + 28 - 95,
                        0,
                        0);
                    this.SetSelectorVisible();
                }
            }

        }

        /// <summary>
        /// Closes the selector and any selection before opening the key layer page, so only one
        /// editing context is active.
        /// </summary>
        public void KeyLayerCmd_Execute(object parameter)
        {
            SetSelectorCollapsed();
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            // The parameter is converted to an int and kept as the layer key index the key layer
            // page works on.
            cur_layer_key_index = Convert.ToInt32(parameter);
            CurPage = new Uri("Keyboard/KeyLayer/KeyLayerPage.xaml", UriKind.Relative);
        }

        /// <summary>
        /// Stays -1 until a layer indicator has been clicked.
        /// </summary>
        public int cur_layer_key_index = -1;
        /// <summary>
        /// Switches the active key memory. It first closes any sub-page, the selector and all
        /// button selections, so no edit targets the old memory.
        /// </summary>
        public void MemCmd_Execute(object parameter)
        {
            #region 切换当前总存储和查看

            CurPage = null;
            SetSelectorCollapsed();
            KeySelectedClear();
            // Each listed pair of strings selects the same slot. An unlisted string changes
            // nothing but still reaches the notification step below.
            switch (parameter.ToString())
            {
                case "币01":
                case "币3A":
                    // Slots 0 and 1 also swap the shared fullKeyProg to the M1 or M2 copy and
                    // redraw all keys from it.
                    NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                    this.ReloadAllKey();
                    break;
                case "币02":
                case "币3B":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                    this.ReloadAllKey();
                    break;
                case "币03":
                case "币3C":
                    // Slots 2 and 3 only record the number. fullKeyProg and the buttons are left
                    // as they were.
                    NavigationViewModel.Instance.devCfg.keyMemNum = 2;
                    break;
                case "币04":
                case "币3D":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 3;
                    break;
                default:
                    break;
            }
            #endregion
            // Every listed case string is longer than one character, so it bumps newTaskID. Only a
            // single-character parameter raises FullKeyProg_Sub_Close instead.
            if (parameter.ToString().Length > 1)//4.8.7解决宏编辑的按键点击确认按钮切换按键的时候，UI显示的按键编辑信息没有更新,
            {
                NavigationViewModel.Instance.newTaskID++;
            }
            else
            {
                NotifyPropertyChanged("FullKeyProg_Sub_Close");
            }

        }
        #endregion

        #region 全键编程功能相关函数

        /// <summary>
        /// Sets the value only when it differs, so no change event fires for a repeated show.
        /// </summary>
        private void SetSelectorVisible()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        /// <summary>
        /// Hides with Visibility.Hidden, so the selector keeps its layout space.
        /// </summary>
        private void SetSelectorCollapsed()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }
        /// <summary>
        /// The parameters a and b are the physical row and column. It does nothing while no device
        /// is connected (conn_index -1).
        /// </summary>
        private void SetKeyLocked(byte a, byte b)
        {
            // Each locked toggle lowers EnabledLevel by one before queuing the packet.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                var phyRow = a;
                var phyCol = b;
                // Only the copies are converted, because the stored key array and the packet use
                // physical coordinates while pkb uses app ones.
                phyConvtoApp(ref phyRow, ref phyCol);
                // Toggles 1 to disable and 0 to enable and mirrors the change on the button. Any
                // other stored value is left as is but still sent.
                if (NavigationViewModel.Instance.fullKeyProg.key[a, b].locked == 1)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[a, b].locked = (byte)EnableOrDisable.disable;
                    pkb[phyRow, phyCol].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[a, b].locked == 0)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[a, b].locked = (byte)EnableOrDisable.enable;
                    pkb[phyRow, phyCol].IsLocked = true;
                }
                // Packet layout in the next send slot: bytes 0-2 are 0x08, 0x03, 0x00, byte 3 is
                // the physical row, byte 4 is the physical column, and byte 5 is locked shifted
                // left by 4, so a locked key sends 0x10 and an unlocked one 0x00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = a;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[a, b].locked << 4);
                // The send buffer is a 512-slot ring. Slot 511 advances to 512 and wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

        }
        /// <summary>
        /// Restores the mod settings so the key maps to its own button again. The key row and
        /// column come from the button's AppRow and AppCol, so pkb must hold a button at the
        /// converted position.
        /// </summary>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = (byte)UserControl.ProgMode.Normal;
            var a = phyRow;
            var b = phyCol;
            phyConvtoApp(ref a, ref b);
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyCol = pkb[a, b].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyRow = pkb[a, b].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseButton = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseWheel = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseX = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseY = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.type = (byte)ModMode.Normal;
        }
        /// <summary>
        /// Clears the macro to zero steps with null step arrays and a roll delay of 30.
        /// UpdateAllStep then counts this key as zero.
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
        /// Restores media settings to index 1 with no data and no clear-on-release.
        /// </summary>
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.is_up_clear = 0;
        }
        /// <summary>
        /// Only runs while a device is connected. It clears mode, lock, mod, prog and media for the
        /// key before building the packet, so the step total sent excludes this key's old macro.
        /// </summary>
        public void ResetKey(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode = (byte)ProgMode.Normal;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = (byte)EnableOrDisable.disable;
                Key_ModReset(phyRow, phyCol);
                Key_ProgReset(phyRow, phyCol);
                Key_MediaReset(phyRow, phyCol);
                // For a total of 300 steps, byte 18 gets 44 and byte 19 gets 1 (low byte first).
                ushort start = UpdateAllStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)start;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(start >> 8);
                // Header bytes 0-2 are 0x08, 0x03, 0x01; bytes 3 and 4 carry the physical row and
                // column. The slot index then advances around the 512-entry ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x01;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // Redraws only the reset key from the cleared data.
                ReloadKey(phyRow, phyCol);
            }
        }
        /// <summary>
        /// Sums prog.step over the 5 by 15 physical keys, counting only those in Prog mode. The
        /// total is stored on fullKeyProg and also returned.
        /// </summary>
        public ushort UpdateAllStep()
        {
            ushort allStep = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 15; j++)
                {
                    if (NavigationViewModel.Instance.fullKeyProg.key[i, j].mode == (byte)ProgMode.Prog)
                    {
                        allStep += NavigationViewModel.Instance.fullKeyProg.key[i, j].prog.step;
                    }
                }
            }
            NavigationViewModel.Instance.fullKeyProg.allStep = allStep;
            return allStep;
        }
        /// <summary>
        /// Walks the physical 5 by 15 range. ReloadKey maps each key to the app grid and skips
        /// positions with no button.
        /// </summary>
        private void ReloadAllKey()
        {
            for (byte i = 0; i < 5; i++)
            {
                for (byte j = 0; j < 15; j++)
                {
                    ReloadKey(i, j);
                }
            }
        }
        /// <summary>
        /// KeySelectedClear, KeyDownClear and ProgFlagClear scan the full 6 by 21 app grid, skip
        /// empty slots, and need pkb already built.
        /// </summary>
        public void KeySelectedClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 21; j++)
                {
                    if (pkb[i, j] != null)
                    {
                        pkb[i, j].IsSelected = false;
                    }
                }
            }
        }
        public void KeyDownClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 21; j++)
                {
                    if (pkb[i, j] != null)
                    {
                        pkb[i, j].IsKeyDown = false;
                    }
                }
            }
        }
        public void ProgFlagClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 21; j++)
                {
                    if (pkb[i, j] != null)
                    {
                        pkb[i, j].ProgFlagVisible = false;
                    }
                }
            }
        }
        /// <summary>
        /// Marks each button that a macro step presses down. Steps beyond progKey.step are ignored.
        /// </summary>
        public void ProgFlagInit(ProgKey progKey)
        {
            for (int i = 0; i < progKey.step; i++)
            {
                // Stored step coordinates index pkb directly with no phyConvtoApp call, so they
                // are already app coordinates. Key_ModReset stores AppRow and AppCol the same way.
                var x = progKey.keyCol[i];
                var y = progKey.keyRow[i];
                if (progKey.type[i] == (byte)KeyState.Down)
                {
                    if (pkb[y, x] != null)
                    {
                        pkb[y, x].ProgFlagVisible = true;
                    }
                }
            }
        }
        #endregion
        #region 按键显示模式设置函数
        /// <summary>
        /// Takes physical coordinates and updates the button at the converted app position from the
        /// stored lock and mode.
        /// </summary>
        public void ReloadKey(byte phyRow, byte phyCol)
        {
            var rowAPP = phyRow; var colAPP = phyCol;
            phyConvtoApp(ref rowAPP, ref colAPP);
            // Does nothing before the grid is loaded, at positions without a button, or when no
            // key configuration exists.
            if (pkb != null && pkb[rowAPP, colAPP] != null && NavigationViewModel.Instance.fullKeyProg != null)
            {
                // Locked values other than 0 or 1 leave IsLocked unchanged.
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    pkb[rowAPP, colAPP].IsLocked = true;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    pkb[rowAPP, colAPP].IsLocked = false;
                }
                // A stored Normal mode defers to mod.mode, which maps Normal, Mutiple and Hot to
                // the button's Normal, Change and Hot. Prog and Media map directly. Unknown values
                // leave the button's Mode unchanged.
                switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode)
                {
                    case (byte)ProgMode.Normal:
                        switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                        {
                            case (byte)ModMode.Normal:
                                pkb[rowAPP, colAPP].Mode = UserControl.ProgMode.Normal;
                                break;
                            case (byte)ModMode.Mutiple:
                                pkb[rowAPP, colAPP].Mode = UserControl.ProgMode.Change;
                                break;
                            case (byte)ModMode.Hot:
                                pkb[rowAPP, colAPP].Mode = UserControl.ProgMode.Hot;
                                break;
                            default:
                                break;
                        }
                        break;
                    case (byte)ProgMode.Prog:
                        pkb[rowAPP, colAPP].Mode = UserControl.ProgMode.Prog;
                        break;
                    case (byte)ProgMode.Media:
                        pkb[rowAPP, colAPP].Mode = UserControl.ProgMode.Media;
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Shifts the row down by one and passes the column through unchanged. Physical (0, 3)
        /// becomes app (1, 3), so app row 0 never receives a physical key.
        /// </summary>
        private void phyConvtoApp(ref byte a, ref byte b)  //根据物理排列转换为app模拟排列
        {
            a = (byte)(a + 1);
        }
        #endregion
    }
}
