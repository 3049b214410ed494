/*
 * Drives the full-keyboard programming page. It indexes the page's ProgKeyboardButton controls
 * into a 6×21 grid and copies each key's stored settings from
 * NavigationViewModel.Instance.fullKeyProg onto those buttons. Lock and reset actions become
 * records queued in the connected device's send buffer. Clicking a selected key stores its
 * physical row and column and shows a selector ring; the LOCK and RESET page commands later act on
 * that stored position and then close the selector. Stored settings use a 5×15 physical layout
 * whose row is shifted by one to reach the button grid, and LoadedCmd_Execute must run before any
 * method that touches pkb.
 */
namespace RenraDex.Keyboard.IFD68
{
    using RenraDex.Helpers;
    using RenraDex.UserControl;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public class FullKeyProgViewModel : ViewModelBase
    {
        #region 静态成员

        /// <summary>
        /// Backing field for the shared instance, created on first read of Instance; the setter can
        /// replace it.
        /// </summary>
        private static FullKeyProgViewModel instance;

        /// <summary>
        /// PageCmd_Execute reads curPhyRow and curPhyCol through this shared instance, so the
        /// position used is the one stored on it.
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

        #region 成员

        /// <summary>
        /// Button grid indexed [AppRow, AppCol], 6 rows by 21 columns. Slots with no button stay
        /// null, so every loop over it checks for null. It is built in LoadedCmd_Execute and is
        /// null before that.
        /// </summary>
        public ProgKeyboardButton[,] pkb;
        /// <summary>
        /// Last key clicked while selected; curPhyRow and curPhyCol copy its physical position so
        /// LOCK and RESET can act on it after the selector is shown.
        /// </summary>
        public ProgKeyboardButton curKey;
        public byte curPhyRow;
        public byte curPhyCol;
        #endregion

        /// <summary>
        /// Wires the four commands to their handlers; PageCmd and the load and unload commands come
        /// from the base class.
        /// </summary>
        public FullKeyProgViewModel()
        {
            KeyLayerCmd = new RelayCommand(new Action<object>(KeyLayerCmd_Execute));
            MemCmd = new RelayCommand(new Action<object>(MemCmd_Execute));
            KeyCmd = new RelayCommand(new Action<object>(KeyCmd_Execute));
            KeyUpDown = new RelayCommand(new Action<object>(KeyUpDown_Execute));
        }

        /// <summary>
        /// Receives press and release events with their key position; see KeyUpDown_Execute.
        /// </summary>
        public RelayCommand KeyUpDown { get => keyUpDown; set => keyUpDown = value; }


        /// <summary>
        /// 按键按下时存储功能键值
        /// </summary>
        /// <param name="parameter"></param>
        public void KeyUpDown_Execute(object parameter)
        {
            // Key events are only handled while a sub page is open, that is while CurPage is set.
            if(CurPage != null)
            {
                // Takes the first non-null hook in the order mod, prog, key layer.
                Hook hook = null;
                if(ModModeViewModel.Instance.hook != null)
                {
                    hook = ModModeViewModel.Instance.hook;
                }else if(ProgModeViewModel.Instance.hook != null)
                {
                    hook = ProgModeViewModel.Instance.hook;
                }else if(KeyLayerViewModel.Instance.hook != null)
                {
                    hook = KeyLayerViewModel.Instance.hook;
                }
                // The parameter is text "state,row,col". For example, "1,3,5" gives state 1 at row
                // 3, column 5. Each part must parse as a byte or Convert.ToByte throws.
                String[] split_text = parameter.ToString().Split(',');
                if (hook != null)
                {
                    Byte PressReway = Convert.ToByte(split_text[0]);
                    Byte Row = Convert.ToByte(split_text[1]);
                    Byte Col = Convert.ToByte(split_text[2]);
                    // Fills the slot at writeAddr with a type-0 step; its delay comes from the
                    // hook's progTim.
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = PressReway;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = Row;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = Col;
                    hook.clickKeyboardFIFO.writeAddr++;
                    // Ring buffer wrap: when writeAddr is at the last slot, MAX_PROG_STEP - 1, the
                    // increment gives MAX_PROG_STEP and the modulo gives 0, so the next write
                    // lands in slot 0.
                    hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                }
                else
                {
                    // With no hook on the prog page, a first field of "1" shows the tip and any
                    // other value hides it. Uri's == compares the two addresses by value, not by
                    // reference.
                    if(CurPage == new Uri(@"Keyboard/IFD68/ProgModePage.xaml", UriKind.Relative))
                    {
                        if(split_text[0] == "1")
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
        private RelayCommand keyCmd;

        /// <summary>
        /// Bound to each button click; see KeyCmd_Execute.
        /// </summary>
        public RelayCommand KeyCmd
        {
            get { return keyCmd; }
            set { keyCmd = value; }
        }


        private RelayCommand memCmd;

        /// <summary>
        /// Selects the key memory group; see MemCmd_Execute.
        /// </summary>
        public RelayCommand MemCmd
        {
            get { return memCmd; }
            set { memCmd = value; }
        }


        private RelayCommand keyLayerCmd;

        /// <summary>
        /// Opens the key layer page for one layer key slot; see KeyLayerCmd_Execute.
        /// </summary>
        public RelayCommand KeyLayerCmd
        {
            get { return keyLayerCmd; }
            set { keyLayerCmd = value; }
        }


        private KBMode keyMode;

        /// <summary>
        /// Plain property with no change notification, so bindings don't see later assignments.
        /// </summary>
        public KBMode KeyMode
        {
            get { return keyMode; }
            set { keyMode = value; }
        }

        /// <summary>
        /// Select starts at 1, so Record is 2 and the default value 0 of keyMode matches neither
        /// member.
        /// </summary>
        public enum KBMode
        {
            Select = 1,
            Record,
        }

        private Thickness selectorLocation;

        private RelayCommand keyUpDown;

        /// <summary>
        /// FnMargin and AltMargin swap two fixed positions by the last character of RomVer. When it
        /// is "1", Fn sits at x=481 and Alt at x=528; otherwise they are reversed. RomVer must be
        /// non-empty, as Substring with a start of -1 throws. Neither property raises a change
        /// notification.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "1")
                {
                    return leftMargin;
                }
                return rightMargin;
            }
        }
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "1")
                {
                    return rightMargin;
                }
                return leftMargin;
            }
        }

        /// <summary>
        /// Top-left margin of the selector ring, computed in KeyCmd_Execute from the clicked key.
        /// </summary>
        public Thickness SelectorLocation
        {
            get { return selectorLocation; }
            set
            {
                selectorLocation = value;
                RaisePropertyChanged("SelectorLocation");
            }
        }


        

        /// <summary>
        /// Starts hidden. SelectorVisible_Execute and SelectorInvisible assign only on a real
        /// change, so the notification fires once per change.
        /// </summary>
        private Visibility selectorVisible = Visibility.Hidden;

        public Visibility SelectorVisible
        {
            get { return selectorVisible; }
            set
            {
                selectorVisible = value;
                RaisePropertyChanged("SelectorVisible");
            }
        }

        /// <summary>
        /// Reads through to devCfg; MemCmd_Execute raises its notification after a group is chosen
        /// by digit.
        /// </summary>
        public byte KeyMemNum
        {
            get { return NavigationViewModel.Instance.devCfg.keyMemNum; }
        }


        /// <summary>
        /// Layer key slot chosen by KeyLayerCmd_Execute; it is -1 until one is chosen.
        /// </summary>
        public int cur_layer_key_index = -1;


        /*快捷键绑定*/
        public string[] LayerKeyText
        {
            get
            {
                // Rebuilds all four entries on every read and returns the same array instance. An
                // active slot shows KeyList.keyStr[row + 1, col], the same one-row shift as
                // RomPhyRowColConvertToAppRowCol; for example, a stored row 0, column 2 reads
                // keyStr[1, 2]. Inactive slots show "无".
                for(int i = 0; i < 4; i++)
                {
                    if(NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                    {
                        int row = NavigationViewModel.Instance.layer_key[i].row+1;
                        int col = NavigationViewModel.Instance.layer_key[i].col;
                        layerKeyText[i] = KeyList.keyStr[row, col].ToString();
                    }
                    else
                    {
                        layerKeyText[i] = "无";
                    }
                }
                return layerKeyText;
            }
            
        }
        /*修饰键绑定*/
        public Boolean IsLayerKeyChecked
        {
            // Always false; nothing in this class changes it.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Backing array reused by LayerKeyText, sized for the four layer key slots.
        /// </summary>
        private String[] layerKeyText = new String[4];

        #region 私有方法

        /// <summary>
        /// Two selector positions shared by FnMargin and AltMargin; they differ only in x.
        /// </summary>
        private Thickness rightMargin = new Thickness(528, 237, 0, 0);
        private Thickness leftMargin = new Thickness(481, 237, 0, 0);

        /// <summary>
        /// Cleanup when the page unloads or a sub page closes. It drops the sub page, deselects the
        /// current key, hides the selector and hides every program flag. It needs pkb from
        /// LoadedCmd_Execute, since ProgFlagClear walks that grid.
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
            // Raises a notification under the name ProgFlagClear.
            RaisePropertyChanged("ProgFlagClear");
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // A fresh grid on each load, so buttons from an earlier load are not kept.
            pkb = new ProgKeyboardButton[6, 21];
            // Every child of the grid is cast to ProgKeyboardButton and stored at its AppRow and
            // AppCol. Any other child type casts to null and fails here, and AppRow must be below
            // 6 and AppCol below 21.
            foreach(var obj in (parameter as Grid).Children)
            {
                pkb[(obj as ProgKeyboardButton).AppRow, (obj as ProgKeyboardButton).AppCol] = obj as ProgKeyboardButton;
            }
            // If fullKeyProg is still null, the buttons keep their own state.
            if(NavigationViewModel.Instance.fullKeyProg != null)
            {
                RootFullKeyToUi();
            }
            
            // Runs after the buttons are indexed and loaded from fullKeyProg, so the
            // page opens on the populated grid.
            PageCmd.Execute("OPEN");
        }


        /// <summary>
        /// Page commands are never disabled.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            String cmdStr = parameter as String;
            // The parse ignores case, so "open" also works. Text matching no member throws, and so
            // does a null parameter.
            FullKeyProgPageCmd cmdValue=(FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), cmdStr, true);
            switch (cmdValue)
            {
                case FullKeyProgPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case FullKeyProgPageCmd.LOCK:
                    // Lock and reset act on the physical position saved by the last key selection,
                    // then the selector closes through SELECTOR_RETURN.
                    KeyLock(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case FullKeyProgPageCmd.SELECTOR_RETURN:
                    SelectorInvisible();
                    // curKey is still null if no key has been clicked since the page was created.
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;
                case FullKeyProgPageCmd.RESET:
                    ResetKey(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                // The three sub pages open through CurPage and hide the selector but leave curKey
                // selected. KeyCmd_Execute ignores clicks until CurPage is null again.
                case FullKeyProgPageCmd.MOD:
                    CurPage = new Uri(@"Keyboard/IFD68/ModModePage.xaml", UriKind.Relative);
                    SelectorInvisible();
                    break;
                case FullKeyProgPageCmd.PROG:
                    CurPage = new Uri(@"Keyboard/IFD68/ProgModePage.xaml", UriKind.Relative);
                    SelectorInvisible();
                    break;
                case FullKeyProgPageCmd.MEDIA:
                    CurPage = new Uri(@"Keyboard/IFD68/MediaPage.xaml", UriKind.Relative);
                    SelectorInvisible();
                    break;
                // Runs the same cleanup as unloading when a sub page reports it has closed.
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    UnloadedCmd_Execute(null);
                    break;
                default:
                    break;
            }
        }

        public void KeyCmd_Execute(object parameter)
        {
            //Cur-Page 为 null、按键为常态且已选中时才执行指令内容
            if (CurPage == null
                && (parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal
                && ((parameter as ProgKeyboardButton).IsSelected == true))
            {
                //存储当前选择的实体按键（行、列）
                curKey = parameter as ProgKeyboardButton;
                // The physical position is kept apart from curKey for LOCK and RESET.
                curPhyRow = curKey.PhyRow;
                curPhyCol = curKey.PhyCol;

                // Centres a 190-wide selector on the key, with an offset of 50 in x and 28 in y;
                // 190 / 2 is the integer 95. A key at Margin.Left 100 with width 40 gives 100 + 20
                // + 50 - 95 = 75. Margin.Top 60 with height 40 gives 60 + 20 + 28 - 95 = 13.
                SelectorLocation = new Thickness((curKey.Margin.Left+curKey.Width/2) + 50 - 190 / 2,
                    (curKey.Margin.Top+curKey.Height/2) + 28 - 190 / 2, 0, 0);
                SelectorVisible_Execute();
            }
        }
        /// <summary>
        /// Closes the selector and deselects the key before the layer page opens. The parameter is
        /// the layer slot index and must convert to an int.
        /// </summary>
        public void KeyLayerCmd_Execute(object parameter)
        {
            SelectorInvisible();
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            cur_layer_key_index = Convert.ToInt32(parameter);
            CurPage = new Uri(@"Keyboard/IFD68/KeyLayerPage.xaml", UriKind.Relative);
        }


        public void MemCmd_Execute(object parameter)
        {
            // Leaves any sub page, hides the selector and deselects all keys before switching the
            // memory group.
            CurPage = null;
            SelectorInvisible();
            KeySelectedClear();
            // Accepts either the group label or its digit. Groups 0 and 1 point fullKeyProg at
            // fullKeyProgM1 or fullKeyProgM2 and reload all 75 buttons. Groups 2 and 3 only set
            // keyMemNum and leave fullKeyProg as it was. Any other value changes nothing in the
            // switch.
            switch (parameter.ToString())
            {
                case "第一组":
                case "0":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                    RootFullKeyToUi();
                    break;
                case "第二组":
                case "1":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                    RootFullKeyToUi(); break;
                case "第三组":
                case "2": NavigationViewModel.Instance.devCfg.keyMemNum = 2; break;
                case "第四组":
                case "3": NavigationViewModel.Instance.devCfg.keyMemNum = 3; break;
            }
            // A label parameter longer than one character, such as "第一组", increments newTaskID and
            // returns without notifying KeyMemNum. A single digit skips newTaskID and raises the
            // notification instead.
            if(parameter.ToString().Length > 1)
            {
               
                NavigationViewModel.Instance.newTaskID++;
                return;
            }
            
            RaisePropertyChanged("KeyMemNum");
        }
        #endregion
       

        #region 静态方法


        /// <summary>
        /// Sets Visible only when it isn't already, so no redundant notification is raised.
        /// </summary>
        private void SelectorVisible_Execute()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        /// <summary>
        /// Hides only when the value is Visible; a Collapsed value is left as it is.
        /// </summary>
        private void SelectorInvisible()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }


        /// <summary>
        /// 锁定一个按键P
        /// </summary>
        /// <param name="phyRow">row的0基</param>
        /// <param name="phyCol">col的0基</param>
        private void KeyLock(byte phyRow, byte phyCol)
        {
            // Lock runs only when conn_index is not -1; otherwise neither the model, the buttons
            // nor EnabledLevel change.
            if(NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                byte appRow, appCol;
                appRow = phyRow;
                appCol = phyCol;
                // The physical position indexes fullKeyProg.key and the shifted copy indexes pkb;
                // for example, physical (2, 5) is button pkb[3, 5].
                RomPhyRowColConvertToAppRowCol(ref appRow, ref appCol);
                // Toggles 1 to 0 and 0 to 1, keeping the button in step. Any other stored value is
                // left alone and is still sent.
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow,phyCol].locked == 1)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                    pkb[appRow, appCol].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 1;
                    pkb[appRow, appCol].IsLocked = true;
                }

                // Queues one record at the send buffer's writeAddr. Bytes 0 and 1 are 8 and 3, and
                // byte 2 is 0 here (ResetKey writes 1). Bytes 3 and 4 hold the physical row and
                // column. Byte 5 is the new lock flag shifted left by 4, so locked gives 0x10 and
                // unlocked gives 0x00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)(3);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(0);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (phyCol); 
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (phyRow);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked << 4);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The send buffer holds 512 records; writeAddr 511 wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
            

        }

        /// <summary>
        /// Restores the mod settings: mode, interval, mouse fields and type go to 0, and the target
        /// key is the button's own grid position. For physical (2, 5) the target becomes keyRow 3,
        /// keyCol 5, read from pkb[3, 5]. So pkb must be loaded and must hold a button there.
        /// </summary>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0;

            byte appRow, appCol;
            appRow = phyRow;
            appCol = phyCol;
            RomPhyRowColConvertToAppRowCol(ref appRow, ref appCol);
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyCol = pkb[appRow, appCol].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyRow = pkb[appRow, appCol].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseButton = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseWheel = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseX = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseY = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.type = 0;
        }

        public void Key_ProgReset(byte phyRow, byte phyCol)
        {
            // Clears the macro: no steps, no roll, rollDelay back to 30 and every step array set
            // to null. Step 0 keeps ProgFlagInit's loop from reading the null arrays.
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

        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            // Media settings go back to index 1, with data 0 and is_up_clear 0.
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.is_up_clear = 0;
        }

        /// <summary>
        /// Full reset of one physical key. It sets mod mode, clears the lock and all three setting
        /// groups, recomputes the total macro length, queues the device record and refreshes the
        /// button. Nothing happens when conn_index is -1.
        /// </summary>
        public void ResetKey(byte phyRow, byte phyCol)
        {
            
            if(NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                Key_ModReset(phyRow, phyCol);
                Key_ProgReset(phyRow, phyCol);
                Key_MediaReset(phyRow, phyCol);
                // Runs after Key_ProgReset and after mode is set to 0, so this key adds nothing to
                // the new total.
                UInt16 allStep = UpdateAllStep();

                // The total goes in bytes 18 and 19, low byte first; for example, 300 (0x012C)
                // writes 0x2C then 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(allStep >> 0 & 0xff);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(allStep >> 8 & 0xff);
                // Same header as KeyLock except byte 2 is 1; bytes 3 and 4 hold the physical row
                // and column.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)(3);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (phyCol);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (phyRow);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // Refreshes the button from the cleared model after the record is queued.
                ReloadKey(phyRow, phyCol);
            }
        }

        /// <summary>
        /// Sums prog.step over the 5×15 physical keys whose mode is 0x01; keys in other modes count
        /// nothing even if they still hold steps. For example, two such keys with 10 and 25 steps
        /// give 35. The result is also stored in fullKeyProg.allStep.
        /// </summary>
        public ushort UpdateAllStep()
        {
            UInt16 curAllStep = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 15; j++)
                {
                    if (NavigationViewModel.Instance.fullKeyProg.key[i, j].mode == 0x01)
                    {
                        curAllStep += NavigationViewModel.Instance.fullKeyProg.key[i, j].prog.step;
                    }
                }
            }
            NavigationViewModel.Instance.fullKeyProg.allStep = curAllStep;
            return curAllStep;
        }

        /// <summary>
        /// Pushes every key of the 5×15 physical layout to its button; the row shift places them in
        /// grid rows 1 to 5.
        /// </summary>
        private void RootFullKeyToUi()
        {
            for (byte iiRow = 0; iiRow < 5; iiRow++)
            {
                for (byte iiCol = 0; iiCol < 15; iiCol++)
                {
                    ReloadKey(iiRow, iiCol);
                }
            }
        }

        /// <summary>
        /// This and the next two clear methods walk the whole 6×21 grid and skip empty slots. All
        /// three need pkb from LoadedCmd_Execute.
        /// </summary>
        public void KeySelectedClear()
        {
            for (int iiRow = 0; iiRow < 6; iiRow++)
            {
                for (int iiCol = 0; iiCol < 21; iiCol++)
                {
                    if (pkb[iiRow, iiCol] != null)
                    {
                        pkb[iiRow, iiCol].IsSelected = false;
                    }
                }
            }
        }

        public void KeyDownClear()
        {
            for (int iiRow = 0; iiRow < 6; iiRow++)
            {
                for (int iiCol = 0; iiCol < 21; iiCol++)
                {
                    if (pkb[iiRow, iiCol] != null)
                    {
                        pkb[iiRow, iiCol].IsKeyDown = false;
                    }
                }
            }
        }
        public void ProgFlagClear()
        {
            for (int iiRow = 0; iiRow < 6; iiRow++)
            {
                for (int iiCol = 0; iiCol < 21; iiCol++)
                {
                    if (pkb[iiRow, iiCol] != null)
                    {
                        pkb[iiRow, iiCol].ProgFlagVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Shows a flag on each button used by a type-0 step of the given macro, the type
        /// KeyUpDown_Execute records, checking only the first step entries. keyRow and keyCol index
        /// pkb directly with no row shift, so they must already be grid positions below 6 and 21.
        /// </summary>
        public void ProgFlagInit(ProgKey progKey)
        {
            ProgKey pk = progKey;
            for (byte i_progStepIndex = 0; i_progStepIndex < pk.step; i_progStepIndex++)
            {
                byte iiCol = pk.keyCol[i_progStepIndex];
                byte iiRow = pk.keyRow[i_progStepIndex];
                if (pk.type[i_progStepIndex] == 0)
                {
                    if (pkb[iiRow, iiCol] != null)
                        pkb[iiRow, iiCol].ProgFlagVisible = true;
                }
            }
        }
        /// <summary>
        /// Copies one physical key's stored state onto its button. It does nothing when pkb, that
        /// button or fullKeyProg is missing.
        /// </summary>
        public void ReloadKey(byte phyRow, byte phyCol)
        {
            byte appRow, appCol;
            appRow = phyRow;
            appCol = phyCol;
            RomPhyRowColConvertToAppRowCol(ref appRow, ref appCol);
            
            if (pkb != null && pkb[appRow, appCol] != null && NavigationViewModel.Instance.fullKeyProg != null)
            {
                //按键锁定状态
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    pkb[appRow, appCol].IsLocked = true;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    pkb[appRow, appCol].IsLocked = false;
                }


                // Mode 0 is mapped further by mod.mode. An unlisted mode or mod.mode leaves the
                // button's Mode unchanged.
                switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode)
                {
                    case 0x00://Mod
                        switch(NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                        {
                            
                            case 0x00://mod普通模式
                                pkb[appRow, appCol].Mode = ProgMode.Normal;
                                break;
                            case 0x01://mod键值修正模式
                                pkb[appRow, appCol].Mode = ProgMode.Change;
                                break;
                            case 0x02://mod热键模式
                                pkb[appRow, appCol].Mode = ProgMode.Hot;
                                break;
                        }
                        break;
                    case 0x01://Prog
                        pkb[appRow, appCol].Mode = ProgMode.Prog;
                        break;
                    case 0x02://Media
                        pkb[appRow, appCol].Mode = ProgMode.Media;
                        break;
                }
            }
        }

        /// <summary>
        /// Only the row moves: physical (0, 0) becomes grid (1, 0), and physical row 4 becomes 5,
        /// the last of the 6 grid rows. Grid row 0 gets no stored key.
        /// </summary>
        private void RomPhyRowColConvertToAppRowCol(ref byte row, ref byte col)
        {
            row = (byte)(row + 1);
        }
        #endregion
    }
}
