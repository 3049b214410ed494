/*
 * Backs a full-keyboard key programming page. LoadedCmd_Execute collects the page's key buttons
 * into the pkb grid, indexed by app row and column. Key settings live in
 * NavigationViewModel.Instance.fullKeyProg, indexed by physical row and column, and
 * GetAppRowAndCol converts one index pair into the other. Picking a key shows a selector, and its
 * actions go through PageCmd_Execute: lock, reset, or open the mod, prog, media or layer sub-page.
 * Lock and reset edit the shared settings, write a record into the active connection's send ring
 * buffer, and then refresh the buttons through ReloadKey. Most methods index pkb, so
 * LoadedCmd_Execute has to run before them.
 */
using RenraDex.UserControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
namespace RenraDex.Keyboard.GD64SE
{
    public class FullKeyProgViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Select is given the value 1, so Record is 2. The default value 0 is not a named member,
        /// which means _keyMode holds an unnamed value until KeyMode is assigned.
        /// </summary>
        public enum KBMode
        {
            Select=1,
            Record,
        }

        #region Fields

        /// <summary>
        /// Backing field for Instance. Instance creates it on first read, and the setter can
        /// replace it.
        /// </summary>
        private static FullKeyProgViewModel _instance;

        private Helpers.RelayCommand _keyUpDown;
        private Helpers.RelayCommand _keyCmd;
        private Helpers.RelayCommand _memCmd;
        private Helpers.RelayCommand _keyLayerCmd;

        private KBMode _keyMode;
        /// <summary>
        /// _fnMargin and _altMargin are swapped between FnMargin and AltMargin, depending on the
        /// last character of RomVer.
        /// </summary>
        private Thickness _fnMargin = new Thickness(528, 237, 0, 0);
        private Thickness _altMargin = new Thickness(481, 237, 0, 0);
        private Thickness _selectorLocation;
        private Visibility _selectorVisible = Visibility.Hidden;

        /// <summary>
        /// Button grid indexed [appRow, appCol], six rows by 21 columns. A cell stays null when the
        /// loaded Grid has no button at that position. The grid is rebuilt on every load.
        /// </summary>
        public UserControl.ProgKeyboardButton[,] pkb;
        /// <summary>
        /// Button most recently accepted by KeyCmd_Execute. It is deselected on unload, on
        /// SELECTOR_RETURN and on KeyLayerCmd.
        /// </summary>
        public UserControl.ProgKeyboardButton curKey;
        /// <summary>
        /// Holds -1 until KeyLayerCmd_Execute stores the chosen layer key index.
        /// </summary>
        public int cur_layer_key_index = -1;
        /// <summary>
        /// LayerKeyText fills and returns this same array on every read. A caller holding the array
        /// sees it overwritten by the next read.
        /// </summary>
        string[] text = new string[4];


        /// <summary>
        /// curPhyRow and curPhyCol are the physical coordinates of curKey. The LOCK and RESET page
        /// commands act on them.
        /// </summary>
        public byte curPhyRow;
        public byte curPhyCol;

        #endregion

        #region Constructors

        /// <summary>
        /// Wires the four commands to their Execute methods. PageCmd and the loaded/unloaded
        /// commands come from the base class.
        /// </summary>
        public FullKeyProgViewModel()
        {
            KeyLayerCmd = new Helpers.RelayCommand(KeyLayerCmd_Execute);
            MemCmd = new Helpers.RelayCommand(MemCmd_Execute);
            KeyCmd = new Helpers.RelayCommand(KeyCmd_Execute);
            KeyUpDown = new Helpers.RelayCommand(KeyUpDown_Execute);
        }

        #endregion

        #region Properties
        public static FullKeyProgViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    //创建实例
                    _instance = new FullKeyProgViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        public Helpers.RelayCommand KeyUpDown
        {
            get { return _keyUpDown; }
            set { _keyUpDown = value; }
        }

        /// <summary>
        /// The parameter is a "state,row,col" string. The hook is taken from the first of the Mod,
        /// Prog and KeyLayer view models whose hook is non-null, checked in that order. With a
        /// hook, the key event is appended to its click FIFO. Without one, only the ProgMode page
        /// reacts: state "1" shows its tip and any other state hides it.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            if (CurPage != null)
            {

                Hook hook = null;
                if (Keyboard.GD64SE.ModModeViewModel.Instance.hook != null)
                {
                    hook = Keyboard.GD64SE.ModModeViewModel.Instance.hook;
                }
                else if (Keyboard.GD64SE.ProgModeViewModel.Instance.hook != null)
                {
                    hook = Keyboard.GD64SE.ProgModeViewModel.Instance.hook;
                }
                else if (Keyboard.GD64SE.KeyLayerViewModel.Instance.hook != null)
                {
                    hook = Keyboard.GD64SE.KeyLayerViewModel.Instance.hook;
                }

                // The split happens before the hook check because the else branch also reads
                // par[0]. Convert.ToByte throws for non-numeric text or values above 255.
                string[] par = parameter.ToString().Split(',');
                if (hook != null)
                {
                    byte state = Convert.ToByte(par[0]);
                    byte phyRow = Convert.ToByte(par[1]);
                    byte phyCol = Convert.ToByte(par[2]);

                    // The slot at writeAddr is filled field by field before writeAddr advances.
                    // The modulo wraps the index, so a write in the last slot moves writeAddr back
                    // to 0.
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = phyRow;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = phyCol;
                    hook.clickKeyboardFIFO.writeAddr++;
                    hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                }
                else
                {
                    // Uri's == operator compares the URI values, so a freshly built Uri can match
                    // CurPage.
                    if (CurPage == new Uri("Pages/Keyboard/GD64SE/ProgMode.xaml", UriKind.Relative)){
                        if (par[0] == "1")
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

        public KBMode KeyMode
        {
            get { return _keyMode; }
            set { _keyMode = value; }
        }

        public Thickness FnMargin
        {
            get
            {
                // Looks at the last character of RomVer. For example, a RomVer ending in "1" makes
                // FnMargin return _altMargin and AltMargin return _fnMargin. An empty RomVer makes
                // Substring throw ArgumentOutOfRangeException.
                if(NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "1")
                {
                    return _altMargin;
                }
                return _fnMargin;
            }
        }
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "1")
                {
                    return _fnMargin;
                }
                return _altMargin;
            }
        }

        public Thickness SelectorLocation
        {
            get { return _selectorLocation; }
            // Raises change notification so bindings move the selector. FnMargin and AltMargin
            // raise none.
            set { _selectorLocation = value; RaisePropertyChanged("SelectorLocation"); }
        }

        public Visibility SelectorVisible
        {
            get { return _selectorVisible; }
            set { _selectorVisible = value; RaisePropertyChanged("SelectorVisible"); }
        }

        public byte KeyMemNum
        {
            // Read straight from the shared device config. MemCmd_Execute changes that value
            // without raising a notification for this property.
            get { return NavigationViewModel.Instance.devCfg.keyMemNum; }
        }
        /// <summary>
        /// Builds one label for each of the four layer keys. An active key is looked up in
        /// KeyList.keyStr at row + 1, the same row offset GetAppRowAndCol applies. For example,
        /// layer key row 0, col 3 reads keyStr[1, 3]. An inactive key gets a fixed placeholder
        /// text.
        /// </summary>
        public string[] LayerKeyText
        {
            get
            {
                for (int i = 0; i < 4; i++)
                {
                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                    {
                        int row = NavigationViewModel.Instance.layer_key[i].row + 1;
                        int col = NavigationViewModel.Instance.layer_key[i].col;
                        text[i] = KeyList.keyStr[row, col].ToString();
                    }
                    else
                    {
                        text[i] = "无";
                    }
                }
                return text;
            }
        }
        /// <summary>
        /// Always returns false.
        /// </summary>
        public bool IsLayerKeyChecked
        {
            get
            {
                return false;
            }
        }



        #endregion

        #region Methods
        /// <summary>
        /// The parameter must be a Grid whose children are all ProgKeyboardButton; any other child
        /// type makes the foreach cast throw. Two buttons with the same AppRow/AppCol leave the
        /// later one in the grid. Settings are pushed to the buttons only once fullKeyProg exists,
        /// and OPEN then enables the page.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            pkb = new UserControl.ProgKeyboardButton[6, 21];
            foreach (UserControl.ProgKeyboardButton item in (parameter as Grid).Children)
            {
                pkb[item.AppRow, item.AppCol] = item;
            }

            if (NavigationViewModel.Instance.fullKeyProg != null)
            {
                ReloadAll();
            }

            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Also reached through SUB_CLOSE_OVER with a null parameter, which is never read. It
        /// closes any sub-page, deselects the current key, hides the selector and program flags,
        /// and refreshes the layer key labels. ProgFlagClear needs pkb to be built.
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
            RaisePropertyChanged("LayerKeyText");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A name outside FullKeyProgPageCmd throws ArgumentException,
            // and a null parameter throws too.
            FullKeyProgPageCmd cmd = (FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case FullKeyProgPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case FullKeyProgPageCmd.LOCK:
                    // After the lock toggle, the selector is closed by re-entering this method
                    // with SELECTOR_RETURN.
                    KeySystemLock(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case FullKeyProgPageCmd.SELECTOR_RETURN:
                    SelectorReturn();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;
                case FullKeyProgPageCmd.RESET:
                    // Resets the key at curPhyRow/curPhyCol, then closes the selector through
                    // SELECTOR_RETURN.
                    ResetKey(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case FullKeyProgPageCmd.MOD:
                    // MOD, PROG and MEDIA open their sub-page and hide the selector. Unlike
                    // SELECTOR_RETURN, they leave curKey selected.
                    CurPage = new Uri("Pages/Keyboard/GD64SE/ModMode.xaml", UriKind.Relative);
                    SelectorReturn();
                    break;
                case FullKeyProgPageCmd.PROG:
                    CurPage = new Uri("Pages/Keyboard/GD64SE/ProgMode.xaml", UriKind.Relative);
                    SelectorReturn();
                    break;
                case FullKeyProgPageCmd.MEDIA:
                    CurPage = new Uri("Pages/Keyboard/GD64SE/MediaMode.xaml", UriKind.Relative);
                    SelectorReturn();
                    break;
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    UnloadedCmd_Execute(null);
                    break;
                default:
                    break;
            }
        }

        public Helpers.RelayCommand KeyCmd
        {
            get { return _keyCmd; }
            set { _keyCmd = value; }
        }

        public Helpers.RelayCommand MemCmd
        {
            get { return _memCmd; }
            set { _memCmd = value; }
        }

        public Helpers.RelayCommand KeyLayerCmd
        {
            get { return _keyLayerCmd; }
            set { _keyLayerCmd = value; }
        }

        public void KeyCmd_Execute(object parameter)
        {
            // Keys can be picked only while no sub-page is open, and only when they show the Normal
            // style and have just been selected.
            if (CurPage == null)
            {
                // The parameter is cast with as. Anything other than a ProgKeyboardButton gives
                // null here, and reading CurStyle on it throws NullReferenceException.
                if ((parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal
                    && (parameter as ProgKeyboardButton).IsSelected == true)
                {
                    curKey = (parameter as ProgKeyboardButton);
                    curPhyRow = curKey.PhyRow;
                    curPhyCol = curKey.PhyCol;

                    // Places the selector from the key's centre. For example, Margin (100, 50),
                    // Width 40 and Height 30 give Left 100 + 20 + 50 − 95 = 75 and Top 50 + 15 +
                    // 28 − 95 = −2.
                    SelectorLocation = new Thickness(curKey.Margin.Left + curKey.Width / 2 + 50 - 95,
                        curKey.Margin.Top + curKey.Height / 2 + 28 - 95, 0, 0);

                    SelectorOpen();
                }
            }
        }

        /// <summary>
        /// Hides the selector and deselects the current key before the layer page opens.
        /// Convert.ToInt32 turns a null parameter into 0 and throws on non-numeric text.
        /// </summary>
        public void KeyLayerCmd_Execute(object parameter)
        {
            SelectorReturn();

            if (curKey != null)
            {
                curKey.IsSelected = false;
            }

            cur_layer_key_index = Convert.ToInt32(parameter);
            CurPage = new Uri("Pages/Keyboard/GD64SE/KeyLayer.xaml", UriKind.Relative);
        }

        /// <summary>
        /// Closes any sub-page, hides the selector and clears selection first; KeySelectedClear
        /// needs pkb built. "M1" selects memory 0 and the M1 settings, while "M2" or "1" select
        /// memory 1 and the M2 settings; both reload every button. "G1" and "G2" set 2 and 3
        /// without swapping settings. Any other value changes nothing in the switch.
        /// </summary>
        public void MemCmd_Execute(object parameter)
        {
            CurPage = null;
            SelectorReturn();
            KeySelectedClear();
            switch (parameter.ToString())
            {
                case "M1":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                    ReloadAll();
                    break;
                case "M2":
                case "1":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                    ReloadAll();
                    break;
                case "G1":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 2;
                    break;
                case "G2":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 3;
                    break;
            }
            // A parameter longer than one character, such as "M1" or "G2", bumps newTaskID. A
            // single-character one such as "1" refreshes the layer key labels instead.
            if (parameter.ToString().Length > 1)
            {
                NavigationViewModel.Instance.newTaskID++;
            }
            else
            {
                RaisePropertyChanged("LayerKeyText");
            }
        }

        /// <summary>
        /// Setting the value only when it changes avoids a redundant change notification.
        /// </summary>
        private void SelectorOpen()
        {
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

        /// <summary>
        /// Does nothing when conn_index is -1. Otherwise it lowers EnabledLevel, toggles the stored
        /// locked flag between 0 and 1, and mirrors the new value on the button. A locked value
        /// other than 0 or 1 is left as is, and the button is not touched.
        /// </summary>
        private void KeySystemLock(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                byte appRow = phyRow;
                byte appCol = phyCol;
                GetAppRowAndCol(ref appRow,ref appCol);
                
                // Settings are indexed by physical coordinates and the button by the converted app
                // coordinates.
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                    this.pkb[appRow, appCol].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 1;
                    this.pkb[appRow, appCol].IsLocked = true;
                }

                // Writes the record into the send buffer slot at writeAddr. Byte 2 is 0 here and 1
                // in ResetKey, byte 3 is the row and byte 4 the column. Byte 5 is written after
                // the toggle so it carries the new state: locked 1 gives 0x10. writeAddr then
                // advances modulo 512, so slot 511 wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked << 4);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Clears every mod setting. The mod target keyRow/keyCol is set to the button's own
        /// AppRow/AppCol, so pkb must be built before this runs.
        /// </summary>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0;

            byte appRow = phyRow;
            byte appCol = phyCol;
            GetAppRowAndCol( ref appRow, ref appCol);
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyCol = this.pkb[appRow, appCol].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyRow = this.pkb[appRow, appCol].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseButton = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseWheel = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseX = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseY = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.type = 0;
        }

        /// <summary>
        /// With step set to 0, UpdateAllStep adds nothing for this key and ProgFlagInit loops zero
        /// times, so the nulled arrays are never read. rollDelay goes back to 30 rather than 0.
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
        /// The media index is reset to 1, not 0.
        /// </summary>
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0x0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.is_up_clear = 0;
        }

        /// <summary>
        /// Skipped when conn_index is -1. Otherwise it zeroes mode and lock and runs the three
        /// sub-resets. UpdateAllStep runs only after those resets, so the key's own steps are
        /// already excluded from the total. The total is written little-endian into bytes 18–19:
        /// 300 (0x012C) gives 0x2C then 0x01. The same record header as KeySystemLock follows, with
        /// byte 2 set to 1, and ReloadKey then refreshes the button.
        /// </summary>
        public void ResetKey(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;

                Key_ModReset(phyRow, phyCol);
                Key_ProgReset(phyRow, phyCol);
                Key_MediaReset(phyRow, phyCol);
                ushort totalStepSize = UpdateAllStep();



                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)totalStepSize;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(totalStepSize >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = phyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                ReloadKey(phyRow, phyCol);
            }
        }

        /// <summary>
        /// Sums prog.step over physical rows 0–4 and columns 0–13 for keys in mode 1 and stores the
        /// sum in allStep. For example, two prog keys with 10 and 25 steps give 35. The ushort sum
        /// wraps past 65535 in the default unchecked context.
        /// </summary>
        public ushort UpdateAllStep()
        {
            ushort stepCount = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 14; j++)
                {
                    if (NavigationViewModel.Instance.fullKeyProg.key[i, j].mode == 1)
                    {
                        stepCount += NavigationViewModel.Instance.fullKeyProg.key[i, j].prog.step;
                    }
                }
            }
            NavigationViewModel.Instance.fullKeyProg.allStep = stepCount;

            return stepCount;
        }

        /// <summary>
        /// Covers the same physical range as UpdateAllStep, five rows by 14 columns.
        /// </summary>
        private void ReloadAll()
        {
            for (byte i = 0; i < 5; i++)
            {
                for (byte j = 0; j < 14; j++)
                {
                    ReloadKey(i, j);
                }
            }
        }

        /// <summary>
        /// Deselects every button in the 6×21 grid, skipping empty cells. pkb must already be
        /// built.
        /// </summary>
        public void KeySelectedClear()
        {
            for (int row = 0; row < 6; row++)
            {
                for (int col = 0; col < 21; col++)
                {
                    if (this.pkb[row, col] != null)
                    {
                        this.pkb[row, col].IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the whole 6×21 grid and clears the key-down state of every present button.
        /// </summary>
        public void KeyDownClear()
        {
            for (int row = 0; row < 6; row++)
            {
                for (int col = 0; col < 21; col++)
                {
                    if (this.pkb[row, col] != null)
                    {
                        this.pkb[row, col].IsKeyDown = false;
                    }
                }
            }
        }

        /// <summary>
        /// Hides the program flag on every present button in the 6×21 grid.
        /// </summary>
        public void ProgFlagClear()
        {
            for (int row = 0; row < 6; row++)
            {
                for (int col = 0; col < 21; col++)
                {
                    if (this.pkb[row, col] != null)
                    {
                        this.pkb[row, col].ProgFlagVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Shows a flag on the button at each step's stored [keyRow, keyCol], using those values
        /// directly as pkb indices. Steps whose type is not 0 are skipped. Stored coordinates
        /// outside 6×21 throw IndexOutOfRangeException.
        /// </summary>
        public void ProgFlagInit(ProgKey progKey)
        {
            for (int step_index = 0; step_index < progKey.step; step_index++)
            {
                int col;
                int row;
                col = progKey.keyCol[step_index];
                row = progKey.keyRow[step_index];

                if (progKey.type[step_index] == 0)
                {
                    if (this.pkb[row, col] != null)
                    {
                        this.pkb[row, col].ProgFlagVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Converts the physical position to app coordinates and then pushes the lock flag and mode
        /// onto that button. It does nothing if pkb, the button or fullKeyProg is null. For
        /// example, physical (0, 3) updates pkb[1, 3].
        /// </summary>
        public void ReloadKey(byte phyRow, byte phyCol)
        {
            byte appRow = phyRow;
            byte appCol = phyCol;
            GetAppRowAndCol(ref appRow, ref appCol);
            if (this.pkb != null)
            {
                if (this.pkb[appRow, appCol] != null)
                {
                    if (NavigationViewModel.Instance.fullKeyProg != null)
                    {
                        if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                        {
                            this.pkb[appRow, appCol].IsLocked = true;
                        }
                        else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                        {
                            this.pkb[appRow, appCol].IsLocked = false;
                        }

                        // Mode 0 uses the mod sub-mode: 0 is Normal, 1 Change and 2 Hot. Mode 1 is
                        // Prog and mode 2 is Media. Any other value leaves the button's Mode
                        // unchanged.
                        switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode)
                        {
                            case 0:
                                switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                                {
                                    case 0:
                                        this.pkb[appRow, appCol].Mode = ProgMode.Normal;
                                        break;
                                    case 1:
                                        this.pkb[appRow, appCol].Mode = ProgMode.Change;
                                        break;
                                    case 2:
                                        this.pkb[appRow, appCol].Mode = ProgMode.Hot;
                                        break;
                                }
                                break;
                            case 1:
                                this.pkb[appRow, appCol].Mode = ProgMode.Prog;
                                break;
                            case 2:
                                this.pkb[appRow, appCol].Mode = ProgMode.Media;
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Moves the row down by one and leaves the column unchanged. For example, physical (2, 5)
        /// becomes app (3, 5).
        /// </summary>
        void GetAppRowAndCol(ref byte row,ref byte col)
        {
            row++;
        }
        #endregion
    }
}
