/*
 * Keeps a 6×19 grid of key buttons in step with the shared key program held in
 * NavigationViewModel, and turns UI commands into edits of that program and into reports for the
 * connected device. LoadedCmd_Execute must run first, because it fills pkb, which ReloadKey, the
 * reset path and the clear helpers index. KeyCmd picks a key and places the selector. PageCmd then
 * opens a sub page or locks or resets that key, and also handles export and import. MemCmd
 * switches memory slots, and KeyUpDown passes key events to whichever sub page holds a hook.
 * Locking, resetting and the write after an import each queue one report: they fill the row at
 * sendBuf.writeAddr of the active connection and advance writeAddr modulo 512. Physical (Phy)
 * positions index fullKeyProg.key, and KeyList.PhyToAppIndex converts them to the App positions
 * that index pkb.
 */
using RenraDex.UserControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Timers;
using System.Media;
using System.Windows.Input;
using Microsoft.Win32;
using System.Security.Principal;

namespace RenraDex.Keyboard.U98
{
    /// <summary>
    /// Shared through Instance. PageCmd reads the chosen key position from Instance, not from this
    /// object.
    /// </summary>
    public class FullKeyProgViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Values start at 1, so a KBMode field left at its default of 0 matches neither named
        /// value.
        /// </summary>
        public enum KBMode
        {
            Select = 1,
            Record = 2
        }

        private static FullKeyProgViewModel _Instance;
        /// <summary>
        /// Created lazily on first get, without locking. Assigning null makes the next get build a
        /// fresh instance.
        /// </summary>
        public static FullKeyProgViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new FullKeyProgViewModel();
                }
                return _Instance;
            }

            set
            {
                _Instance = value;
            }
        }


        private Helpers.RelayCommand _KeyUpDown;
        public Helpers.RelayCommand KeyUpDown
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
        /// Does nothing while no sub page is open (CurPage null). The parameter text is split on
        /// commas. With a hook it must read "state,row,col", and each field must parse as a byte:
        /// Convert.ToByte throws on non-numeric text or values above 255, and fewer than three
        /// fields throws on indexing. The hook is the first non-null one in the order Mod, Prog,
        /// KeyLayer.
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


                // Split before the hook test because the no-hook branch also reads s[0].
                string[] s = parameter.ToString().Split(',');



                if (hook != null)
                {
                    // Example: "1,2,5" records state 1 at row 2, column 5.
                    byte pressState = Convert.ToByte(s[0]);
                    byte keyRow = Convert.ToByte(s[1]);
                    byte keyCol = Convert.ToByte(s[2]);
                    // Fills the ring slot at writeAddr with type 0 and the delay from
                    // progTim.GetDelay(), then advances the index.
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = pressState;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = keyRow;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = keyCol;
                    hook.clickKeyboardFIFO.writeAddr++;
                    // Wraps the write index so the FIFO is a ring of MAX_PROG_STEP entries: an
                    // index at MAX_PROG_STEP - 1 goes back to 0.
                    hook.clickKeyboardFIFO.writeAddr = hook.clickKeyboardFIFO.writeAddr % hook.MAX_PROG_STEP; ;
                    return;
                }
                // Uri overloads ==, so a freshly built relative Uri matches CurPage by value. This
                // branch only runs when no hook was found.
                if (CurPage == new Uri("Keyboard/U98/SubPages/Prog.xaml", UriKind.Relative))
                {
                    // Shows the Prog page tip only while the first field is exactly "LsShift". Any
                    // other event hides it.
                    if (s[0] == "LsShift")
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




        private Helpers.RelayCommand _KeyLayerCmd;
        public Helpers.RelayCommand KeyLayerCmd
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

        /// <summary>
        /// Clears the current selection before switching to the KeyLayer sub page. While a page is
        /// open, KeyCmd_Execute ignores key clicks. Convert.ToInt32 throws if the parameter is not
        /// numeric.
        /// </summary>
        public void KeyLayerCmd_Execute(object parameter)
        {

            SelectorVisible_Hide();
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            // Remains -1 until this command first runs.
            cur_layer_key_index = Convert.ToInt32(parameter);

            CurPage = new Uri("Keyboard/U98/SubPages/KeyLayer.xaml", UriKind.Relative);



        }


        /// <summary>
        /// Starts at 0, which is neither Select nor Record.
        /// </summary>
        public KBMode KeyMode { get; set; }


        /// <summary>
        /// Recomputed on every read: FnCtrlSwap puts Fn at left 513 instead of 566. CtrlMargin
        /// mirrors it, so the two keys trade places on the same row (top 237).
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnCtrlSwap)
                {
                    return new Thickness(513, 237, 0, 0);
                }
                else
                {
                    return new Thickness(566, 237, 0, 0);
                }
            }
        }

        public Thickness CtrlMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnCtrlSwap)
                {
                    return new Thickness(566, 237, 0, 0);
                }
                else
                {
                    return new Thickness(513, 237, 0, 0);
                }
            }
        }

        private Thickness _SelectorLocation;
        /// <summary>
        /// Set by KeyCmd_Execute to put the selector around the chosen key. The setter always
        /// raises PropertyChanged.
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
        /// Starts Hidden. The Show and Hide helpers only switch between Visible and Hidden.
        /// </summary>
        private Visibility _SelectorVisible = Visibility.Hidden;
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
        /// Read straight from the device config. MemCmd_Execute raises its change only when given a
        /// one-character parameter.
        /// </summary>
        public byte KeyMemNum
        {
            get { return NavigationViewModel.Instance.devCfg.keyMemNum; }
        }

        /// <summary>
        /// Rebuilds all four entries on each read from NavigationViewModel.layer_key. An active
        /// entry (is_actived == 1) gets the KeyList.keyStr text at its row and column, and any
        /// other entry gets an empty string. The same cached array is refilled and returned every
        /// time.
        /// </summary>
        public string[] LayerKeyText
        {
            get
            {
                for (int i = 0; i < 4; i++)
                {
                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                    {
                        int row = NavigationViewModel.Instance.layer_key[i].row;
                        int col = NavigationViewModel.Instance.layer_key[i].col;

                        layerKeyText[i] = KeyList.keyStr[row, col].ToString();
                    }
                    else
                    {
                        layerKeyText[i] = "";
                    }
                }
                return layerKeyText;
            }
        }

        string[] layerKeyText = new string[4];





        /// <summary>
        /// Always false. UnloadedCmd_Execute raises its change so a bound control returns to
        /// unchecked.
        /// </summary>
        public bool IsLayerKeyChecked { get { return false; } }


        /// <summary>
        /// Wires the four commands defined in this class to their Execute methods.
        /// </summary>
        public FullKeyProgViewModel()
        {
            KeyLayerCmd = new Helpers.RelayCommand(KeyLayerCmd_Execute);
            MemCmd = new Helpers.RelayCommand(MemCmd_Execute);
            KeyCmd = new Helpers.RelayCommand(KeyCmd_Execute);
            KeyUpDown = new Helpers.RelayCommand(KeyUpDown_Execute);
        }


        /// <summary>
        /// The parameter must be a Grid whose children are all ProgKeyboardButton: otherwise the
        /// cast in foreach throws, and a non-Grid gives a null reference. Each button lands at
        /// [AppRow, AppCol] in a fresh 6×19 array. If two children share a position, the later one
        /// wins, and positions with no button stay null.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            pkb = new ProgKeyboardButton[6, 19];
            foreach (ProgKeyboardButton temp in (parameter as Grid).Children)
            {
                pkb[temp.AppRow, temp.AppCol] = temp;
            }
            // Labels are refreshed only when a key program is already loaded. The SELECTOR_RETURN
            // that follows then hides the selector and clears the current key's selection.
            if (NavigationViewModel.Instance.fullKeyProg != null)
            {
                Reload_All_KeyLable();
            }
            PageCmd.Execute("SELECTOR_RETURN");
        }

        /// <summary>
        /// Tears down page state: closes any sub page, clears the current selection and hides the
        /// selector. ProgFlagClear indexes pkb, so LoadedCmd_Execute must have run before this.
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
            SelectorVisible_Hide();
            ProgFlagClear();
            RaisePropertyChanged("IsLayerKeyChecked");
        }

        /// <summary>
        /// Indexed [appRow, appCol]: 6 rows × 19 columns, with null where the grid had no button.
        /// </summary>
        public ProgKeyboardButton[,] pkb;

        private Helpers.RelayCommand _KeyCmd;
        public Helpers.RelayCommand KeyCmd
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


        private Helpers.RelayCommand _MemCmd;
        public Helpers.RelayCommand MemCmd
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
        /// Set together by KeyCmd_Execute. LOCK and RESET act on curPhyRow/curPhyCol, read through
        /// Instance.
        /// </summary>
        public ProgKeyboardButton curKey;
        public byte curPhyRow;
        public byte curPhyCol;

        public int cur_layer_key_index = -1;

        /// <summary>
        /// Acts only while no sub page is open, and only for a Normal-style button that is already
        /// selected. A parameter that is not a ProgKeyboardButton throws. The selector's top-left
        /// is placed at the button centre plus (50, 28) minus 95. Example: Margin (100, 200) with
        /// size 40×40 gives left 100+20+50-95 = 75 and top 200+20+28-95 = 153.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (CurPage == null)
            {
                if (((parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal) && ((parameter as ProgKeyboardButton).IsSelected))
                {
                    curKey = parameter as ProgKeyboardButton;
                    curPhyRow = curKey.PhyRow;
                    curPhyCol = curKey.PhyCol;
                    SelectorLocation = new Thickness(curKey.Margin.Left + curKey.Width / 2 + 50 - 95, curKey.Margin.Top + curKey.Height / 2 + 28 - 95, 0, 0);
                    SelectorVisible_Show();
                }
            }
        }


        /// <summary>
        /// Closes any sub page, hides the selector and clears selections before switching slots.
        /// The parameter text is hashed, and each slot is reached through two distinct hash values.
        /// Slots 0 and 1 also point fullKeyProg at fullKeyProgM1 or fullKeyProgM2 and reload every
        /// label. Slots 2 and 3 only change keyMemNum, and text that matches no case changes
        /// nothing.
        /// </summary>
        public void MemCmd_Execute(object parameter)
        {
            CurPage = null;
            SelectorVisible_Hide();
            // Guarded because MemCmd can run before LoadedCmd_Execute has filled pkb.
            if (pkb != null) KeySelectedClear();
            string str = parameter.ToString();
            uint hash = ComputeStringHash(str);

            switch (hash)
            {
                case 3301435261:
                case 890022063:
                    NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                    Reload_All_KeyLable();
                    break;
                case 3251102404:
                case 873244444:
                    NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                    Reload_All_KeyLable();
                    break;
                case 1485672:
                case 923577301:
                    NavigationViewModel.Instance.devCfg.keyMemNum = 2;
                    break;
                case 827962248:
                case 906799682:
                    NavigationViewModel.Instance.devCfg.keyMemNum = 3;
                    break;
                default:
                    break;
            }


            // Runs whether or not a case matched. Text longer than one character bumps newTaskID,
            // while a single character only refreshes the KeyMemNum binding.
            if (parameter.ToString().Length > 1)
            {
                NavigationViewModel.Instance.newTaskID++;
            }
            else
            {
                RaisePropertyChanged("KeyMemNum");
            }




        }

        /// <summary>
        /// 32-bit FNV-1a: start from the offset basis, then for each UTF-16 char XOR its full
        /// 16-bit value into the hash and multiply by the FNV prime, relying on uint wraparound.
        /// Null and empty strings both return 2166136261.
        /// </summary>
        private static uint ComputeStringHash(string s)
        {
            uint hash = 2166136261u;
            if (s != null)
            {
                for (int i = 0; i < s.Length; i++)
                {
                    hash = (hash ^ s[i]) * 16777619u;
                }
            }
            return hash;
        }


        /// <summary>
        /// Always true, so page commands are never disabled by this check.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case here. The parameter must be a string naming a
            // FullKeyProgPageCmd member: non-string input fails the cast, and an unknown name
            // throws ArgumentException.
            FullKeyProgPageCmd pagecmd = (FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true);
            switch (pagecmd)
            {

                default:
                    break;

                case FullKeyProgPageCmd.OPEN:
                    IsEnabled = true;
                    break;

                // Toggles the lock on the chosen key, then runs SELECTOR_RETURN to hide the
                // selector and deselect.
                case FullKeyProgPageCmd.LOCK:
                    Key_Lock_One_Key_Execute(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;


                case FullKeyProgPageCmd.SELECTOR_RETURN:
                    SelectorVisible_Hide();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;

                // Clears the chosen key to its defaults and notifies the device, then deselects as
                // LOCK does.
                case FullKeyProgPageCmd.RESET:
                    ResetKey(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;


                // The MOD, PROG and MEDIA cases each set CurPage and hide the selector. Once
                // CurPage is non-null, KeyCmd_Execute ignores clicks and KeyUpDown_Execute becomes
                // active.
                case FullKeyProgPageCmd.MOD:
                    CurPage = new Uri("Keyboard/U98/SubPages/Mod.xaml", UriKind.Relative);
                    SelectorVisible_Hide();
                    break;

                case FullKeyProgPageCmd.PROG:
                    CurPage = new Uri("Keyboard/U98/SubPages/Prog.xaml", UriKind.Relative);
                    SelectorVisible_Hide();
                    break;

                case FullKeyProgPageCmd.MEDIA:
                    CurPage = new Uri("Keyboard/U98/SubPages/Media.xaml", UriKind.Relative);
                    SelectorVisible_Hide();
                    break;



                // Same teardown as unloading the page.
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:

                    UnloadedCmd_Execute(null);

                    break;

                // Writes the current memory slot to the chosen .bin file. Nothing happens if the
                // dialog is cancelled.
                case FullKeyProgPageCmd.EXPORT:
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = "*.bin|*.bin";

                    if (saveFileDialog.ShowDialog() == true)
                    {
                        NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, true, saveFileDialog.FileName);
                    }
                    break;

                // EnabledLevel is lowered before the dialog opens. Cancel, a failed load, and a
                // successful load with no connection each raise it again, but only while it is
                // below 0. After a successful load with a connection, this method does not raise
                // it and instead queues MemWriteReady.
                case FullKeyProgPageCmd.IMPORT:
                    MainWindowViewModel.Instance.EnabledLevel--;
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Filter = "*.bin|*.bin";

                    if (openFileDialog.ShowDialog() == true)
                    {
                        if (NavigationViewModel.Instance.BinFileToMem((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, openFileDialog.FileName) == false)
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel++;
                            }

                            return;
                        }

                        // Runs only after BinFileToMem succeeded. It comes before the labels are
                        // reloaded from the imported data.
                        NavigationViewModel.Instance.MemToBinFile((NavigationViewModel.MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, false, null);

                        Reload_All_KeyLable();

                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            MemWriteReady();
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

                    break;
            }
        }



        /// <summary>
        /// Assigns only on a real change, so PropertyChanged is not raised again for the same
        /// value.
        /// </summary>
        private void SelectorVisible_Show()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        private void SelectorVisible_Hide()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }


        /// <summary>
        /// 锁定单个按键
        /// </summary>
        /// <param name="phyRow">物理行</param>
        /// <param name="phyCol">物理列</param>
        private void Key_Lock_One_Key_Execute(byte phyRow, byte phyCol)
        {
            // With no connection (conn_index -1), returns before changing the key or EnabledLevel.
            if (NavigationViewModel.Instance.conn_index == -1)
            {
                return;
            }
            // Lowered here and not raised again in this method.
            MainWindowViewModel.Instance.EnabledLevel--;
            byte row = phyRow;
            byte col = phyCol;
            // row/col become the App indices for pkb. phyRow/phyCol still index fullKeyProg.key.
            KeyList.PhyToAppIndex(ref row, ref col);

            // Toggles between 0 and 1. Any other locked value is left as it is, yet the report
            // below is still queued.
            if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
            {
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                pkb[row, col].IsLocked = false;
            }
            else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
            {
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 1;
                pkb[row, col].IsLocked = true;
            }
            // Report layout: byte 0 = 8, 1 = 3, 2 = 1, 6 = physical row, 7 = physical column, 8 =
            // locked shifted left 4. Example: locked 1 gives byte 8 = 0x10. Bytes of the row not
            // written here keep their earlier contents.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked << 4);

            // Advances the send ring, wrapping from 511 back to 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

        }




        /// <summary>
        /// 重置单个按键的功能
        /// </summary>
        /// <param name="phyRow"></param>
        /// <param name="phyCol"></param>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {

            // Zeroes the mod settings. keyRow/keyCol are set back to the button's own App
            // position, read from pkb through PhyToAppIndex, so pkb must be loaded and that cell
            // non-null.
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0;
            byte appRow = phyRow;
            byte appCol = phyCol;
            KeyList.PhyToAppIndex(ref appRow, ref appCol);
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
            // rollDelay returns to 30 and step to 0. The step/array arrays become null; with step
            // 0, ProgFlagInit's loop never reads them and UpdateAllStep adds nothing for this key.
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
            // Media defaults: index 1, data 0.
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 0x01;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0x00;
        }
        /// <summary>
        /// Needs a connection, as locking does, and lowers EnabledLevel the same way. Sets mode and
        /// locked to 0 and runs all three sub-resets. It then recomputes the program step total and
        /// queues one report with byte 2 = 2. ReloadKey comes last, so the button shows the cleared
        /// state.
        /// </summary>
        public void ResetKey(byte phyRow, byte phyCol)
        {

            if (NavigationViewModel.Instance.conn_index == -1)
            {
                return;
            }
            MainWindowViewModel.Instance.EnabledLevel--;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
            Key_ModReset(phyRow, phyCol);
            Key_ProgReset(phyRow, phyCol);
            Key_MediaReset(phyRow, phyCol);

            // Total sent little-endian in bytes 4 and 5. Example: 300 gives byte 4 = 44 and byte 5
            // = 1.
            ushort allStep = UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)allStep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(allStep >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 2;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;



            ReloadKey(phyRow, phyCol);

        }

        /// <summary>
        /// Sums prog.step over the physical keys in mode 1 (6 rows × 18 columns) and stores the
        /// total in fullKeyProg.allStep. Example: two programmed keys with 10 and 25 steps give 35.
        /// The ushort sum wraps past 65535.
        /// </summary>
        public ushort UpdateAllStep()
        {
            ushort allStep = 0;
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 18; j++)
                {
                    if (NavigationViewModel.Instance.fullKeyProg.key[i, j].mode == 1)
                    {
                        allStep += NavigationViewModel.Instance.fullKeyProg.key[i, j].prog.step;
                    }

                }
            }
            NavigationViewModel.Instance.fullKeyProg.allStep = allStep;
            return allStep;
        }


        /// <summary>
        /// Refreshes every physical position (6×18) through ReloadKey, which skips positions
        /// without a button.
        /// </summary>
        private void Reload_All_KeyLable()
        {
            for (byte i = 0; i < 6; i++)
            {
                for (byte j = 0; j < 18; j++)
                {
                    ReloadKey(i, j);
                }
            }
        }


        /// <summary>
        /// Deselects every button in the 6×19 App grid, skipping empty cells. pkb itself must be
        /// non-null.
        /// </summary>
        public void KeySelectedClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 19; j++)
                {
                    if (pkb[i, j] != null)
                    {
                        pkb[i, j].IsSelected = false;
                    }

                }
            }
        }

        /// <summary>
        /// Same walk as KeySelectedClear, but clears the key-down state.
        /// </summary>
        public void KeyDownClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 19; j++)
                {
                    if (pkb[i, j] != null)
                    {
                        pkb[i, j].IsKeyDown = false;
                    }

                }
            }
        }

        /// <summary>
        /// Same walk, hiding every program flag. UnloadedCmd_Execute calls it.
        /// </summary>
        public void ProgFlagClear()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 19; j++)
                {
                    if (pkb[i, j] != null)
                    {
                        pkb[i, j].ProgFlagVisible = false;
                    }

                }
            }
        }

        /// <summary>
        /// Marks the button for each of the first step entries whose type is 0. Other types are
        /// skipped. keyRow/keyCol are used directly as pkb indices [row, col], so they must fall
        /// within 6×19.
        /// </summary>
        public void ProgFlagInit(ProgKey progKey)
        {
            for (int i = 0; i < progKey.step; i++)
            {
                int x = progKey.keyCol[i];
                int y = progKey.keyRow[i];
                if (progKey.type[i] == 0)
                {
                    if (pkb[y, x] != null)
                    {
                        pkb[y, x].ProgFlagVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// 更新键盘多功能按键界面
        /// </summary>
        /// <param name="phyRow"> 物理行 </param>
        /// <param name="phyCol"> 物理列 </param>
        public void ReloadKey(byte phyRow, byte phyCol)
        {


            // rx/ry hold the App row and column after mapping, despite the names.
            byte rx = phyRow;
            byte ry = phyCol;
            KeyList.PhyToAppIndex(ref rx, ref ry);

            // Skips silently if the grid is not loaded, no button sits at that position, or no
            // program is loaded.
            if (pkb != null && pkb[rx, ry] != null && NavigationViewModel.Instance.fullKeyProg != null)
            {
                // A locked value other than 0 or 1 leaves IsLocked unchanged.
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    pkb[rx, ry].IsLocked = true;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    pkb[rx, ry].IsLocked = false;
                }

                // Mode 0 takes the button's look from mod.mode (0 Normal, 1 Change, 2 Hot). Mode 1
                // shows Prog and mode 2 shows Media. Any other value, at either level, leaves Mode
                // as it was.
                switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode)
                {
                    default:
                        break;
                    case 0:
                        {
                            switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                            {
                                default:
                                    break;

                                case 0:
                                    {
                                        pkb[rx, ry].Mode = ProgMode.Normal;
                                        break;
                                    }

                                case 1:
                                    {
                                        pkb[rx, ry].Mode = ProgMode.Change;
                                        break;
                                    }
                                case 2:
                                    {
                                        pkb[rx, ry].Mode = ProgMode.Hot;
                                        break;
                                    }
                            }
                            break;
                        }
                    case 1:
                        {
                            pkb[rx, ry].Mode = ProgMode.Prog;
                            break;
                        }
                    case 2:
                        {
                            pkb[rx, ry].Mode = ProgMode.Media;
                            break;
                        }
                }

            }
        }
        private void MemWriteReady()
        {
            // Report with byte 2 = 5 and byte 3 = the current memory number, queued after an
            // import. Its caller checks conn_index for -1 first.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 5;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = NavigationViewModel.Instance.devCfg.keyMemNum;

            // Advances and wraps the send ring the same way as the lock and reset reports.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
