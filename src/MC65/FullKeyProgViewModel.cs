/*
 * Backs the MC65 full-keyboard programming page by mirroring the shared key profile in
 * NavigationViewModel.Instance.fullKeyProg onto a grid of ProgKeyboardButton controls. The profile
 * is indexed by physical row and column, while the buttons sit in pkb by app row and column, and
 * KeyList.PhyToAppIndex converts from one to the other. Clicking a selected key opens a selector,
 * whose commands either switch to a mode sub-page or lock, reset, export or import the profile.
 * Lock, reset and import also queue a command frame into the connected device's sendBuf ring of
 * 512 slots. Most grid methods index pkb, so LoadedCmd_Execute has to run before them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using RenraDex.UserControl;
using RenraDex;

namespace RenraDex.Keyboard.MC65
{
    public class FullKeyProgViewModel : Helpers.ViewModelBase
    {
        #region constructor.
        /// <summary>
        /// Created lazily on the first read of Instance. The constructor is public, so an object
        /// made elsewhere becomes the shared one only when it is passed to the setter.
        /// </summary>
        private static FullKeyProgViewModel instance;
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

        /// <summary>
        /// Only the four commands declared here are wired in the constructor; PageCmd, LoadedCmd
        /// and CurPage come from the base class.
        /// </summary>
        public FullKeyProgViewModel()
        {
            KeyLayerCmd = new Helpers.RelayCommand(KeyLayerCmd_Execute);
            MemCmd = new Helpers.RelayCommand(MemCmd_Execute);
            KeyCmd = new Helpers.RelayCommand(KeyCmd_Execute);
            KeyUpDown = new Helpers.RelayCommand(KeyUpDown_Execute);
        }

        Helpers.RelayCommand keyUpDown;
        public Helpers.RelayCommand KeyUpDown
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
        /// Expects a "state,row,col" string and does nothing while no sub-page is open. The first
        /// hook found among the mod, prog and key-layer view models, tried in that order, receives
        /// the key event.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            if (CurPage != null)
            {
                Hook h = null;
                if (ModModeViewModel.Instance.hook != null)
                {
                    h = ModModeViewModel.Instance.hook;
                }
                else if (ProgModeViewModel.Instance.hook != null)
                {
                    h = ProgModeViewModel.Instance.hook;
                }
                else if (KeyLayerViewModel.Instance.hook != null)
                {
                    h = KeyLayerViewModel.Instance.hook;
                }
                // The split runs before the hook check because the no-hook branch also reads the
                // first field, so the parameter must not be null.
                string[] key = parameter.ToString().Split(',');
                if (h != null)
                {
                    // Convert.ToByte throws on text that is not a number or on values above 255,
                    // and a string with fewer than three parts throws on the missing index.
                    byte newState = Convert.ToByte(key[0]);
                    byte newRow = Convert.ToByte(key[1]);
                    byte newCol = Convert.ToByte(key[2]);
                    h.clickKeyboardFIFO.data[h.clickKeyboardFIFO.writeAddr].type = 0;
                    h.clickKeyboardFIFO.data[h.clickKeyboardFIFO.writeAddr].delay = h.progTim.GetDelay();
                    h.clickKeyboardFIFO.data[h.clickKeyboardFIFO.writeAddr].state = newState;
                    h.clickKeyboardFIFO.data[h.clickKeyboardFIFO.writeAddr].row = newRow;
                    h.clickKeyboardFIFO.data[h.clickKeyboardFIFO.writeAddr].col = newCol;
                    // The write index wraps to 0 once it reaches MAX_PROG_STEP. For example, with
                    // the index at MAX_PROG_STEP - 1 the increment gives MAX_PROG_STEP, and the
                    // modulo brings it back to 0.
                    h.clickKeyboardFIFO.writeAddr++;
                    h.clickKeyboardFIFO.writeAddr %= h.MAX_PROG_STEP;
                }
                else if (CurPage == new Uri("/keyboard/MC65/ProgMode.xaml", UriKind.Relative))
                {
                    // Reached only when no hook exists and the prog page is open. Uri's ==
                    // compares values, so a freshly built Uri matches. A state of "1" shows the
                    // tip and any other state hides it.
                    if (key[0] == "1")
                        ProgModeViewModel.Instance.IsTipShow = true;
                    else
                        ProgModeViewModel.Instance.IsTipShow = false;
                }
            }
        }

        /// <summary>
        /// Plain storage that raises no change notification.
        /// </summary>
        private KBMode keyMode;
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
        /// Fixed page positions of the Fn and Alt keys. When FnAltSwap is set, the two getters
        /// below return each other's margin.
        /// </summary>
        private Thickness fnMargin = new Thickness(528, 237, 0, 0);
        private Thickness altMargin = new Thickness(481, 237, 0, 0);
        /// <summary>
        /// Reads FnAltSwap on every get, but this class raises no change notification for FnMargin
        /// or AltMargin.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                {
                    return altMargin;
                }
                return fnMargin;
            }
        }
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnAltSwap)
                {
                    return fnMargin;
                }
                return altMargin;
            }
        }

        /// <summary>
        /// Top-left offset of the selector overlay, computed in KeyCmd_Execute from the clicked
        /// key's geometry.
        /// </summary>
        private Thickness selectorLocation;
        private Visibility selectorVisible = Visibility.Hidden;
        public Thickness SelectorLocation
        {
            get
            {
                return selectorLocation;
            }
            set
            {
                selectorLocation = value;
                OnPropertyChanged("SelectorLocation");
            }
        }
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
        /// Reads the active memory slot from the device config on every get. MemCmd_Execute sets it
        /// to a value from 0 to 3.
        /// </summary>
        public byte KeyMemNum
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.keyMemNum;
            }
        }

        /// <summary>
        /// A single buffer reused by LayerKeyText, so each read overwrites the array returned by
        /// the previous read.
        /// </summary>
        private string[] str = new string[4];
        public string[] LayerKeyText
        {
            get
            { 
                // Covers the four layer-key slots. An active slot shows keyStr one row below its
                // stored row; for example row 0, col 3 reads keyStr[1, 3]. An inactive slot shows
                // "----".
                for (int i = 0; i < 4; i++)
                {
                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                    {
                        int row = NavigationViewModel.Instance.layer_key[i].row + 1;
                        int col = NavigationViewModel.Instance.layer_key[i].col;
                        str[i] = KeyList.keyStr[row, col].ToString();
                    }
                    else
                    {
                        str[i] = "----";
                    }
                }
                return str;
            }
        }

        /// <summary>
        /// Always false.
        /// </summary>
        public bool IsLayerKeyChecked
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region function
        /// <summary>
        /// The parameter must be a Grid whose children are all ProgKeyboardButton, or the foreach
        /// cast throws. Each button is stored at its AppRow and AppCol in a fresh 6 x 20 grid, and
        /// a later button with the same coordinates replaces an earlier one.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            //initialize the whole keyboard;
            pkb = new ProgKeyboardButton[6, 20];
            foreach (ProgKeyboardButton btn in (parameter as Grid).Children)
            {
                pkb[btn.AppRow, btn.AppCol] = btn;
            }
            // The buttons are refreshed only once a profile has been chosen. In either case the
            // page is then enabled through OPEN.
            if (NavigationViewModel.Instance.fullKeyProg != null)
            {
                Reload_fullKey();
            }
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Resets the page state: closes any sub-page, deselects the current key, hides the
        /// selector and clears the program flags on every button. ProgFlagClear indexes pkb, so
        /// this relies on a prior load.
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
            // Raises a change notification under the name "Unload_Execute" for any listener of
            // that name.
            OnPropertyChanged("Unload_Execute");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parses the parameter as a string, ignoring case. Enum.Parse throws when the text
            // names no FullKeyProgPageCmd member.
            FullKeyProgPageCmd pageCmd = (FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case FullKeyProgPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case FullKeyProgPageCmd.LOCK:
                    // Reads the target coordinates from the shared Instance rather than from this
                    // object. They match KeyCmd_Execute's selection only when this object is
                    // Instance.
                    KeyLockCmd(Instance.curPhyRow, Instance.curPhyCol);
                    // Each of these actions then closes the selector through the same command.
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case FullKeyProgPageCmd.SELECTOR_RETURN:
                    // Hides the selector and deselects the key, but leaves curKey and the stored
                    // coordinates in place.
                    HideSelector();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;
                case FullKeyProgPageCmd.RESET:
                    // ResetKey and KeyLockCmd both do nothing while no device is connected, yet
                    // the selector still closes.
                    ResetKey(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case FullKeyProgPageCmd.MOD:
                    // These three cases open a sub-page and hide the selector but keep the key
                    // selected. While CurPage is set, KeyCmd_Execute ignores clicks.
                    CurPage = new Uri("/keyboard/MC65/ModMode.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                case FullKeyProgPageCmd.PROG:
                    CurPage = new Uri("/keyboard/MC65/ProgMode.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                case FullKeyProgPageCmd.MEDIA:
                    CurPage = new Uri("/keyboard/MC65/MediaMode.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    // Runs the same cleanup as unloading the page.
                    UnloadedCmd_Execute(null);
                    break;
                case FullKeyProgPageCmd.EXPORT:
                    // Exports the current slot through MemToBinFile with true and the chosen path.
                    // A cancelled dialog does nothing.
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = "Json File(*.json)|*.json";
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM)KeyMemNum, true, saveFileDialog.FileName);
                    }
                    break;
                case FullKeyProgPageCmd.IMPORT:
                    // The enabled level is lowered before the dialog opens. Cancel, a failed
                    // import and a successful import with no device each raise it again if it is
                    // below zero; for example, 0 goes to -1 and back to 0. A successful import
                    // with a device connected leaves it lowered in this method.
                    MainWindowViewModel.Instance.EnabledLevel--;
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Filter = "Json File(*.json)|*.json";
                    if (openFileDialog.ShowDialog() == true)
                    {
                        if (NavigationViewModel.Instance.BinFileToMem((NavigationViewModel.MEM_NUM)KeyMemNum, openFileDialog.FileName) == false)
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                MainWindowViewModel.Instance.EnabledLevel++;
                            break;
                        }

                        // The second call, with false and no file name, stores the imported
                        // profile. Only then are the buttons reloaded and, when connected, the
                        // device told to reload that profile slot.
                        NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM)KeyMemNum, false, null);
                        Reload_fullKey();
                        // A conn_index of -1 means no device is connected.
                        if (NavigationViewModel.Instance.conn_index != -1)
                            CfgTell_MCU_Reload_fullKeyProg();
                        else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            MainWindowViewModel.Instance.EnabledLevel++;
                    }
                    else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        MainWindowViewModel.Instance.EnabledLevel++;
                    break;
            }
        }

        public Helpers.RelayCommand KeyCmd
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

        public Helpers.RelayCommand MemCmd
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

        public Helpers.RelayCommand KeyLayerCmd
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
        /// Acts only while no sub-page is open, the key has the Normal style and the key is already
        /// selected. The parameter must be a ProgKeyboardButton, or the cast yields null and the
        /// property read throws.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if ((CurPage == null) && ((parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal) && (parameter as ProgKeyboardButton).IsSelected)
            {
                curKey = parameter as ProgKeyboardButton;
                // Stores the physical coordinates so that LOCK and RESET can address the profile
                // after the selector opens.
                curPhyRow = curKey.PhyRow;
                curPhyCol = curKey.PhyCol;
                // Centres the selector on the key. With Margin (100, 50), Width 40 and Height 40,
                // the left edge is 100 + 20 + 50 - 95 = 75 and the top edge is 50 + 20 + 28 - 95 =
                // 3.
                SelectorLocation = new Thickness(curKey.Margin.Left + curKey.Width / 2 + 50 - 95, curKey.Margin.Top + curKey.Height / 2 + 28 - 95, 0, 0);
                ShowSelector();
            }
        }

        //******key layer button*******************
        public void KeyLayerCmd_Execute(object parameter)
        {
            HideSelector();
            if(curKey!=null)
                curKey.IsSelected = false;
            // Convert.ToInt32 accepts a numeric string or a boxed number. The index stays
            // available for the key-layer sub-page.
            cur_layer_key_index = Convert.ToInt32(parameter); 
            CurPage = new Uri("/keyboard/MC65/KeyLayerMode.xaml", UriKind.Relative);
        }

        /// <summary>
        /// Accepts either "MemM1" to "MemM4" or "0" to "3" and sets keyMemNum to 0 to 3. Only slots
        /// 0 and 1 also switch fullKeyProg to the matching profile and refresh the buttons. An
        /// unmatched value changes no slot but still reaches the length test below.
        /// </summary>
        public void MemCmd_Execute(object parameter)
        {
            CurPage = null;
            HideSelector();
            // pkb is null until the page has loaded.
            if (pkb != null) KeySelectedClear();
            switch (parameter.ToString())
            {
                case "MemM1":
                case "0":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                    Reload_fullKey();
                    break;
                case "MemM2":
                case "1":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                    Reload_fullKey();
                    break;
                case "MemM3":
                case "2":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 2;
                    break;
                case "MemM4":
                case "3":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 3;
                    break;
            }
            // Multi-character names such as "MemM2" (length 5) increment newTaskID, while single
            // digits raise a MemType change instead.
            if (parameter.ToString().Length > 1)
            {
                NavigationViewModel.Instance.newTaskID++;
            }
            else
            {
                OnPropertyChanged("MemType");
            }
        }

        /// <summary>
        /// Both selector helpers check the current value first, so no change notification is raised
        /// when the visibility is already right.
        /// </summary>
        private void ShowSelector()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        private void HideSelector()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Marks the button of each type-0 step among the first progKey.step entries. The stored
        /// keyRow and keyCol index pkb directly, so they are used as app coordinates, and every
        /// array must hold at least step entries.
        /// </summary>
        public void ProgFlagInit(ProgKey progKey)
        {
            for (int i = 0; i < progKey.step; i++)
            {
                int col = progKey.keyCol[i];
                int row = progKey.keyRow[i];
                if (progKey.type[i] == 0)
                {
                    if(pkb[row, col]!=null)
                        pkb[row, col].ProgFlagVisible = true;
                }
            }
        }

        /// <summary>
        /// Walks the whole 6 x 20 app grid and skips empty cells. The three clear methods all
        /// require pkb to be loaded.
        /// </summary>
        public void KeySelectedClear()
        {
            for (int r = 0; r < 6; r++)
            {
                for (int c = 0; c < 20; c++)
                {
                    if (pkb[r, c] != null)
                        pkb[r, c].IsSelected = false;
                }
            }
        }

        public void KeyDownClear()
        {
            for (int r = 0; r < 6; r++)
            {
                for (int c = 0; c < 20; c++)
                {
                    if (pkb[r, c] != null)
                        pkb[r, c].IsKeyDown = false;
                }
            }
        }

        public void ProgFlagClear()
        {
            for (int r = 0; r < 6; r++)
            {
                for (int c = 0; c < 20; c++)
                {
                    if (pkb[r, c] != null)
                        pkb[r, c].ProgFlagVisible = false;
                }
            }
        }

        /// <summary>
        /// Refreshes one button from the physical profile entry. It does nothing before load, for
        /// an app cell with no button, or when no profile is chosen.
        /// </summary>
        public void ReloadKey(byte phyRow, byte phyCol)
        {
            byte appRow = phyRow, appCol = phyCol;
            KeyList.PhyToAppIndex(ref appRow, ref appCol);
            if ((pkb != null) && (pkb[appRow, appCol] != null) && (NavigationViewModel.Instance.fullKeyProg != null))
            {
                // Only lock values 0 and 1 change the button, and any other value leaves IsLocked
                // as it was.
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    pkb[appRow, appCol].IsLocked = true;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    pkb[appRow, appCol].IsLocked = false;
                }
                byte key_mode;
                key_mode = NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode;
                // Mode 0 takes the sub-mode from mod.mode (0 Normal, 1 Change, 2 Hot), mode 1
                // gives Prog and mode 2 gives Media. Any value not listed leaves the button's Mode
                // unchanged.
                switch (key_mode)
                {
                    case 0://modify mode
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
                    case 1://prog mode
                        pkb[appRow, appCol].Mode = ProgMode.Prog;
                        break;
                    case 2://media mode
                        pkb[appRow, appCol].Mode = ProgMode.Media;
                        break;
                }
            }
        }

        /// <summary>
        /// Only acts while a device is connected, and lowers the enabled level. The key is unlocked
        /// and all three sub-configs are reset before the step total is recomputed, so the cleared
        /// program (step 0) is left out of the sum sent to the device.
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
                
                ushort val = UpdateAllStep();
                // The step total is written little-endian into bytes 4 and 5; for example, 300 =
                // 0x012C gives byte 4 = 0x2C and byte 5 = 0x01. Row goes in byte 6 and column in
                // byte 7.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)val;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(val >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow;
                // Advances the ring write index, which wraps from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // Runs after the data reset so the button shows the unlocked Normal state.
                ReloadKey(phyRow, phyCol);
            }
        }

        /// <summary>
        /// Sets the mod target to the key's own app coordinates, read from the button, so pkb must
        /// be loaded with a button at that cell.
        /// </summary>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0;
            //based on the phy info, get the app info, 根据物理坐标获取逻辑坐标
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
        /// Clears the program to zero steps, with a roll delay of 30 and null step arrays.
        /// </summary>
        public void Key_ProgReset(byte phyRow, byte phyCol)
        {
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

        /// <summary>
        /// Resets the media assignment to index 1 with data 0.
        /// </summary>
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0;
        }

        /// <summary>
        /// Sums the step counts of the keys in prog mode (mode 1) across the 5 x 16 physical grid.
        /// The total is stored on the profile and returned as a 16-bit value, which ResetKey sends
        /// as two bytes.
        /// </summary>
        public ushort UpdateAllStep()
        {
            ushort allStep = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 16; j++)
                {
                    if (NavigationViewModel.Instance.fullKeyProg.key[i, j].mode == 1)//prog mode
                        allStep += NavigationViewModel.Instance.fullKeyProg.key[i, j].prog.step;
                }
            }
            NavigationViewModel.Instance.fullKeyProg.allStep = allStep;
            return allStep;
        }
        /// <summary>
        /// Covers the whole 5 x 16 physical grid. ReloadKey skips cells that have no button.
        /// </summary>
        private void Reload_fullKey()
        {
            for (byte i = 0; i < 5; i++)
            {
                for (byte j = 0; j < 16; j++)
                {
                    ReloadKey(i, j);
                }
            }
        }

        /// <summary>
        /// Only acts while a device is connected, and lowers the enabled level. It flips lock 1 to
        /// 0 or 0 to 1 in both the profile and the button, and any other value is left as it is but
        /// still sent.
        /// </summary>
        private void KeyLockCmd(byte phyRow, byte phyCol)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                byte appRow = phyRow, appCol = phyCol;
                KeyList.PhyToAppIndex(ref appRow, ref appCol);

                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                    pkb[appRow, appCol].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 1;
                    pkb[appRow, appCol].IsLocked = true;
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow;
                // Byte 8 carries the new lock value shifted left by four: locked 1 gives 0x10 and
                // unlocked gives 0x00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked << 4);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Queues one frame carrying the active slot number in byte 3. conn_index must name a
        /// connected device, and IMPORT checks this before calling.
        /// </summary>
        private void CfgTell_MCU_Reload_fullKeyProg()
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 5;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = NavigationViewModel.Instance.devCfg.keyMemNum;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// App-coordinate button grid of 6 x 20, null until LoadedCmd_Execute runs.
        /// </summary>
        public ProgKeyboardButton[,] pkb;
        public ProgKeyboardButton curKey;
        /// <summary>
        /// Physical coordinates of the key last opened in the selector, used by LOCK and RESET.
        /// </summary>
        public byte curPhyRow;
        public byte curPhyCol;
        private Helpers.RelayCommand keyCmd;
        private Helpers.RelayCommand memCmd;
        private Helpers.RelayCommand keyLayerCmd;
        /// <summary>
        /// -1 until KeyLayerCmd_Execute stores the chosen layer-key slot.
        /// </summary>
        public int cur_layer_key_index = -1;

        /// <summary>
        /// Values start at 1, so default(KBMode), which is 0, matches neither member.
        /// </summary>
        public enum KBMode
        {
            Select = 1,
            Record = 2
        }
        #endregion
    }
}
