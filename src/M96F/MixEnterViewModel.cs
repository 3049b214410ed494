/*
 * Backs the M96F mix-enter lighting page. It maps the page's MixEnterButton controls into an
 * 18-column by 6-row grid plus one whole-board button, copies the device model in
 * NavigationViewModel.Instance.mixEnter onto them, and turns page commands into edits of that
 * model. KeyCmd_Execute chooses a key and sets curKey and its coordinates, which LOCK, RESET,
 * LAZER and RIPPLE then act on; the whole-board button uses the coordinates (255,255). Edits that
 * reach the device are queued as rows in the connected device's send ring buffer, and lock, reset
 * and save each first lower MainWindowViewModel's EnabledLevel. While ME_CustomViewModel holds a
 * hook, key presses are recorded into that hook's FIFO instead.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using Helpers;
using System.Management;
using Microsoft.Win32;
using System.IO.Ports;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.M96F
{
    /// <summary>
    /// Several members read and write through Instance (IsCustomRGB, CustomColor, ME_Save, the
    /// LAZER and RIPPLE cases), so the page must be bound to the same object that Instance returns.
    /// </summary>
    public class MixEnterViewModel: ViewModelBase
    {
        /// <summary>
        /// Created on first read of Instance; the setter can replace it, and after that every
        /// Instance-based access in this class uses the new object.
        /// </summary>
        private static MixEnterViewModel thisInstance;
        public RelayCommand KeyCmd { get; set; }
        /// <summary>
        /// Key buttons indexed [column, row], 18 by 6, rebuilt on each page load. Cells without a
        /// button stay null, so every loop over it checks for null.
        /// </summary>
        public MixEnterButton[,] meb;
        /// <summary>
        /// The whole-board button; elsewhere in this class it is addressed by the sentinel
        /// coordinates (255,255).
        /// </summary>
        public MixEnterButton enb;
        /// <summary>
        /// Key last chosen by KeyCmd_Execute; IsCustomRGB and CustomColor read and write through
        /// it.
        /// </summary>
        public MixEnterButton curKey;
        /// <summary>
        /// Row and column of curKey, or 255 for both when the whole-board button is chosen. LOCK,
        /// RESET and ME_Save use these rather than curKey itself.
        /// </summary>
        public byte curKeyRowNum;
        public byte curKeyColNum;
        private RelayCommand _RecUpDown;
        private RelayCommand _KeyUpDown;
        /// <summary>
        /// The selector starts hidden and is shown only once a key is chosen.
        /// </summary>
        private Visibility _SelectorVisible = Visibility.Hidden;
        private Thickness _SelectorLocation;
        /// <summary>
        /// Two fixed positions that FnMargin and CtrlMargin hand out, exchanged according to
        /// FnCtrlSwap.
        /// </summary>
        private Thickness _FnMargin = new Thickness(513, 237, 0, 0);
        private Thickness _CtrlMargin = new Thickness(566, 237, 0, 0);
        private bool _IsEntireSelected;
        private bool _IsEntireTipShow;

        public static MixEnterViewModel Instance
        {
            get
            {
                if (thisInstance == null)
                {
                    thisInstance = new MixEnterViewModel();
                }
                return thisInstance;
            }

            set
            {
                thisInstance = value;
            }
        }

        public MixEnterViewModel()
        {
            // KeyCmd's handler casts its parameter to MixEnterButton, so it must be bound with the
            // clicked button as parameter.
            this.KeyCmd = new RelayCommand(this.KeyCmd_Execute);
            this.RecUpDown = new RelayCommand(this.RecUpDown_Execute);
            this.KeyUpDown = new RelayCommand(this.KeyUpDown_Execute);
        }

        public RelayCommand RecUpDown
        {
            get
            {
                return _RecUpDown;
            }

            set
            {
                _RecUpDown = value;
            }
        }
        /// <summary>
        /// Acts only in whole-board mode. The tip shows while the parameter text is "ke_mixenter"
        /// and hides for any other value; outside that mode the tip is left as it is. The parameter
        /// must be non-null because ToString is called on it.
        /// </summary>
        public void RecUpDown_Execute(object parameter)
        {
            if (NavigationViewModel.Instance.MixEnterEntire)
            {
                if (parameter.ToString() == "ke_mixenter")
                {
                    this.IsEntireTipShow = true;
                }
                else
                {
                    this.IsEntireTipShow = false;
                }
            }
        }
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
        /// Takes one of two paths. When ME_CustomViewModel holds a hook, the parameter must be
        /// three comma-separated numbers, for example "1,2,3", which become one FIFO record with
        /// state 1, row 2, col 3, type 0 and the delay from hook.progTim.GetDelay(). Otherwise the
        /// parameter only toggles the custom page's tip.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            Hook hook = null;
            if (ME_CustomViewModel.Instance.hook != null)
            {
                hook = ME_CustomViewModel.Instance.hook;
            }
            // Split before branching. In the recording branch, fewer than three parts throws
            // IndexOutOfRangeException, and Convert.ToByte throws for text that is not a whole
            // number from 0 to 255.
            string[] strArr = parameter.ToString().Split(',');
            if (hook != null)
            {
                byte row = Convert.ToByte(strArr[0]);
                byte type = Convert.ToByte(strArr[1]);
                byte data = Convert.ToByte(strArr[2]);
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = (ushort)hook.progTim.GetDelay();
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = row;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = type;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = data;
                // The write index wraps at hook.MAX_PROG_STEP, so after the last slot the next
                // record goes into slot 0.
                hook.clickKeyboardFIFO.writeAddr++;
                hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
            else
            {
                // Uri equality compares the relative addresses, so the tip is handled only while
                // the custom programming page is current.
                if (this.CurPage == new Uri("/Keyboard/M96F/MixEnter/PG_ME_CUSTOM.xaml", UriKind.Relative))
                {
                    if (strArr[0] == "ke_mixenter")
                    {
                        ME_CustomViewModel.Instance.IsTipShow = true;
                    }
                    else
                    {
                        ME_CustomViewModel.Instance.IsTipShow = false;
                    }
                }
            }
        }

        /// <summary>
        /// Setting the same value does nothing. A new value is written into devCfg and newTaskID
        /// goes up by one; no property-changed event is raised here.
        /// </summary>
        public ushort MixEnterArgbSpeed
        {
            get
            {
                return (NavigationViewModel.Instance.devCfg.meArgbSpeed);
            }
            set
            {
                if (NavigationViewModel.Instance.devCfg.meArgbSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meArgbSpeed = value;
                    NavigationViewModel.Instance.newTaskID += 1;
                }
            }
        }
        /// <summary>
        /// Same pattern as MixEnterArgbSpeed, applied to devCfg.meSpreadSpeed.
        /// </summary>
        public ushort MixEnterSpreadSpeed
        {
            get
            {
                return (NavigationViewModel.Instance.devCfg.meSpreadSpeed);
            }
            set
            {
                if (NavigationViewModel.Instance.devCfg.meSpreadSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meSpreadSpeed = value;
                    NavigationViewModel.Instance.newTaskID += 1;
                }
            }
        }
        public Thickness SelectorLocation
        {
            get
            {
                return _SelectorLocation;
            }
            set
            {
                _SelectorLocation = value;
                OnPropertyChanged("SelectorLocation");
            }
        }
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
        /// <summary>
        /// Byte view of the current key's bool flag: true reads as 1 and false as 0, and writing
        /// any non-zero byte stores true. It reads through Instance.curKey, so a key must have been
        /// chosen first.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return Convert.ToByte(Instance.curKey.IsCustomRGB);
            }
            set
            {
                Instance.curKey.IsCustomRGB = Convert.ToBoolean(value);
            }
        }
        /// <summary>
        /// The current key's brush, read and written through Instance.curKey; ME_Save takes its R,
        /// G and B bytes from here.
        /// </summary>
        public SolidColorBrush CustomColor
        {
            get
            {
                return (Instance.curKey.CustomColor);
            }
            set
            {
                Instance.curKey.CustomColor = value;
            }
        }
        public bool IsEntireSelected
        {
            get
            {
                return (_IsEntireSelected);
            }
            set
            {
                _IsEntireSelected = value;
                OnPropertyChanged("IsEntireSelected");
            }
        }
        public bool IsEntireTipShow
        {
            get
            {
                return (_IsEntireTipShow);
            }
            set
            {
                _IsEntireTipShow = value;
                OnPropertyChanged("IsEntireTipShow");
            }
        }
        /// <summary>
        /// With FnCtrlSwap true, Fn gets the 513 position and Ctrl the 566 one; otherwise they
        /// trade. These getters raise no change notification themselves.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnCtrlSwap == true)
                {
                    return (_FnMargin);
                } else
                {
                    return (_CtrlMargin);
                }
            }
        }
        public Thickness CtrlMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnCtrlSwap == true)
                {
                    return (_CtrlMargin);
                }
                else
                {
                    return (_FnMargin);
                }
            }
        }

        /// <summary>
        /// Rebuilds the button map from the Grid passed in. Every child must be a MixEnterButton,
        /// because the foreach casts each one, and a key with ColNum 18 or more or RowNum 6 or more
        /// throws IndexOutOfRangeException. If there are several whole-board buttons, the last one
        /// wins.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            meb = new MixEnterButton[18, 6];
            foreach (MixEnterButton control in (parameter as Grid).Children)
            {
                if (!control.IsEntireButton)
                {
                    meb[control.ColNum, control.RowNum] = control;
                }
                else
                {
                    enb = control;
                }
            }
            // Values are copied from the device model only once it is loaded; until then the
            // buttons keep the values set in XAML.
            if (NavigationViewModel.Instance.mixEnter != null)
            {
                this.ReloadKeyAll();
            }
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Returns the page to its idle state: it deselects the key, drops the subpage, hides the
        /// selector and clears program markers. ProgFlagClear reads meb, which LoadedCmd_Execute
        /// builds.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (curKey != null)
            {
                curKey.IsSelected = false;
            }
            if (CurPage != null)
            {
                CurPage = null;
            }
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
            ProgFlagClear();
        }

        
        public override bool PageCmd_CanExecute(object parameter)
        {
            return (true);
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "lock" and "LOCK" both work. A string that is not a
            // MixEnterPageCmd name throws ArgumentException, and a non-string parameter throws
            // InvalidCastException.
            MixEnterPageCmd nm = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (string)parameter, true);
            switch (nm)
            {
                case MixEnterPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixEnterPageCmd.LOCK:
                    // LOCK and RESET act on the stored coordinates, then go through
                    // SELECTOR_RETURN so the selector closes and the key is deselected the same
                    // way as a plain return.
                    meb_lock(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;

                // Hides the selector and deselects the key but keeps curKey and its coordinates,
                // so a later LOCK or RESET still targets that key.
                case MixEnterPageCmd.SELECTOR_RETURN:
                    SelectorHideSelect();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;

                case MixEnterPageCmd.RESET:
                    meb_reset(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;

                case MixEnterPageCmd.SINGLE:
                    // SINGLE, AREA and PROG switch the subpage and hide the selector, but the
                    // chosen key stays selected.
                    CurPage = new Uri("/Keyboard/M96F/MixEnter/PG_ME_SINGLE.xaml", UriKind.Relative);
                    SelectorHideSelect();
                    break;

                case MixEnterPageCmd.AREA:
                    CurPage = new Uri("/Keyboard/M96F/MixEnter/PG_ME_AREA.xaml", UriKind.Relative);
                    SelectorHideSelect();
                    break;

                case MixEnterPageCmd.LAZER:
                    // Saves, then reloads the key from the model. Without a connection ME_Save
                    // changes nothing, so the reload puts the button back to its stored values.
                    // With the whole-board button chosen, the coordinates are (255,255) and
                    // ReloadKey refreshes enb.
                    ME_Save(ME_MODE.LAZER);
                    if (Instance.curKey != null)
                    {
                        Instance.curKey.IsSelected = false;
                        Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                    }
                    SelectorHideSelect();
                    break;

                case MixEnterPageCmd.RIPPLE:
                    ME_Save(ME_MODE.RIPPLE);
                    if ((Instance.curKey != null))
                    {
                        Instance.curKey.IsSelected = false;
                        Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                    }
                    SelectorHideSelect();
                    break;

                case MixEnterPageCmd.PROG:
                    CurPage = new Uri("/Keyboard/M96F/MixEnter/PG_ME_CUSTOM.xaml", UriKind.Relative);
                    SelectorHideSelect();
                    break;

                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    // Reuses the unload cleanup with a null parameter, which UnloadedCmd_Execute
                    // never reads.
                    UnloadedCmd_Execute(null);
                    break;

                case MixEnterPageCmd.EXPORT:
                    // Writes the ME_M1 memory to the chosen file; cancelling the dialog writes
                    // nothing.
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = "bin files (*.bin)|*.bin|All files (*.*)|*.*";
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.ME_M1, true, saveFileDialog.FileName);
                    }
                    break;

                case MixEnterPageCmd.IMPORT:
                    // The UI enable level is lowered for the whole import. It is restored only on
                    // cancel, failure or no connection. On success it stays lowered.
                    --MainWindowViewModel.Instance.EnabledLevel;
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Filter = "bin files (*.bin)|*.bin|All files (*.*)|*.*";
                    if (openFileDialog.ShowDialog() == true)
                    {
                        if (NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.ME_M1, openFileDialog.FileName) == false)
                        {
                            // The guard raises EnabledLevel only while it is negative, so it never
                            // climbs above zero.
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                ++MainWindowViewModel.Instance.EnabledLevel;
                            }
                        }
                        else
                        {
                            // After a successful load, the memory goes through MemToBinFile with
                            // false and no file name, and every button is refreshed from the model
                            // before me_save queues its packet.
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.ME_M1, false, null);
                            this.ReloadKeyAll();
                            if (NavigationViewModel.Instance.conn_index != -1)
                                me_save();
                            else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                ++MainWindowViewModel.Instance.EnabledLevel;
                        }
                    }
                    else
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            ++MainWindowViewModel.Instance.EnabledLevel;
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Acts only on buttons styled Common. Before moving to a new key, it copies the old key's
        /// IsCustomRGB and CustomColor into locals and clears their bindings. The old button then
        /// keeps what it shows instead of following the view-model properties, which will point at
        /// the new key.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if (((parameter as MixEnterButton)).CurStyle == MixEnterButtonStyle.Common)
            {
                if (curKey != null)
                {
                    bool oldCustomRGB = Convert.ToBoolean(IsCustomRGB);
                    SolidColorBrush oldColor = CustomColor;
                    // ClearBinding removes the bound value along with the binding, so the saved
                    // value is set back right after each call.
                    BindingOperations.ClearBinding(curKey, MixEnterButton.IsCustomRGBProperty);
                    curKey.IsCustomRGB = oldCustomRGB;
                    BindingOperations.ClearBinding(curKey, MixEnterButton.CustomColorProperty);
                    curKey.CustomColor = oldColor;
                }
                curKey = (parameter as MixEnterButton);
                // The whole-board button is recorded as (255,255), the sentinel that ReloadKey,
                // meb_reset and SendMEData check.
                if (curKey.IsEntireButton)
                {
                    curKeyRowNum = 255;
                    curKeyColNum = 255;
                    IsEntireSelected = true;
                }else
                {
                    curKeyRowNum = curKey.RowNum;
                    curKeyColNum = curKey.ColNum;
                    IsEntireSelected = false;
                }
                SelectorShowSelect();
            }
        }
        /// <summary>
        /// Setting only on a change avoids raising a second, redundant property-changed event.
        /// </summary>
        private void SelectorShowSelect()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        private void SelectorHideSelect()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Clears the pressed state on every mapped key and skips empty cells; it needs meb from a
        /// page load.
        /// </summary>
        public void KeyDownClear()
        {
            for (int i = 0; i < 18; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    if (meb[i, j] != null)
                    {
                        meb[i, j].IsKeyDown = false;
                    }
                }
            }
        }
        /// <summary>
        /// Refreshes all 108 key cells, then the whole-board button through the (255,255) sentinel.
        /// </summary>
        private void ReloadKeyAll()
        {
            for (int j = 0; j < 18; j++)
            {
                for (int k = 0; k < 6; k++)
                {
                    ReloadKey(j, k);
                }
            }
            ReloadKey(255, 255);
        }
        /// <summary>
        /// Copies one key's stored settings onto its button, or the whole-board settings onto enb
        /// for (255,255). Locked and custom-colour bytes map 1 to true and 0 to false; any other
        /// stored byte leaves the button's flag unchanged. Nothing happens while the model or the
        /// button is missing, and any other coordinates must lie within 18 by 6.
        /// </summary>
        public void ReloadKey(int curCol, int curRow)
        {
            if (curCol == 255 && curRow == 255)
            {
                if (enb != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    if(NavigationViewModel.Instance.mixEnter.entireCustomRGB == 1)
                    {
                        enb.IsCustomRGB = true;
                    }else if(NavigationViewModel.Instance.mixEnter.entireCustomRGB == 0)
                    {
                        enb.IsCustomRGB = false;
                    }
                    // Example: entireR 255, entireG 0 and entireB 255, the values meb_reset
                    // writes, give a magenta brush.
                    enb.CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.entireR, NavigationViewModel.Instance.mixEnter.entireG, NavigationViewModel.Instance.mixEnter.entireB));
                    // The stored mode byte is cast straight to MixEnterButton.ME_MODE with no
                    // range check.
                    enb.Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.entireMode;
                }
            }
            else
            {
                if (meb[curCol, curRow] != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    if(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 1)
                    {
                        meb[curCol, curRow].IsLocked = true;
                    }else if(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 0)
                    {
                        meb[curCol, curRow].IsLocked = false;
                    }
                    if(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 1)
                    {
                        meb[curCol, curRow].IsCustomRGB = true;
                    }else if(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 0)
                    {
                        meb[curCol, curRow].IsCustomRGB = false;
                    }
                    meb[curCol, curRow].CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b));
                    meb[curCol, curRow].Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode;
                }                
            }
        }

        /// <summary>
        /// Toggles one key's lock between 0 and 1 in the model and on its button, then queues one
        /// packet. Bytes 0 to 2 are 8, 9 and 1, bytes 5 and 6 are the column and row, and byte 7 is
        /// the new lock value. A stored value other than 0 or 1 is sent unchanged. Nothing happens
        /// without a connection.
        /// </summary>
        private void meb_lock(byte phy_col, byte phy_row)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                --MainWindowViewModel.Instance.EnabledLevel;
                if (NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked == 1)
                {
                    NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked = 0;
                    meb[phy_col, phy_row].IsLocked = false;
                }
                else if(NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked == 0)
                {
                    NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked = 1;
                    meb[phy_col, phy_row].IsLocked = true;
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked;

                // The send buffer is a 512-row ring: writeAddr 511 advances to 512 and wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Puts one key, or the whole board for (255,255), back to mode 1, no custom colour and
        /// colour (255,0,255). A key is also unlocked and gets a fresh ME_Custom with rollDelay
        /// 200. It then queues a packet with command byte 2 and refreshes the button.
        /// </summary>
        private void meb_reset(byte phy_col, byte phy_row)
        {
            // As in meb_lock and ME_Save, with conn_index -1 nothing changes and nothing is queued.
            if (NavigationViewModel.Instance.conn_index == -1) return;
            --MainWindowViewModel.Instance.EnabledLevel;
            ushort allStep;
            if (phy_col == 255 && phy_row == 255)
            {
                NavigationViewModel.Instance.mixEnter.entireMode = 1;
                NavigationViewModel.Instance.mixEnter.entireCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.entireR = 255;
                NavigationViewModel.Instance.mixEnter.entireG = 0;
                NavigationViewModel.Instance.mixEnter.entireB = 255;
            }
            else
            {
                NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].mode = 1;
                NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].isCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].r = 255;
                NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].g = 0;
                NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].b = 255;
                NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].custom = new ME_Custom();
                NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].custom.rollDelay = 200;
            }
            // Recomputed after the reset, so bytes 3 and 4 already leave out the steps of a key
            // that has just left mode 5. Example: an allStep of 300 is sent as 44 in byte 3 and 1
            // in byte 4.
            allStep = GetAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 2;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            ReloadKey(phy_col, phy_row);
        }
        /// <summary>
        /// Adds the custom.step counts of keys in mode 5 across the whole 18 by 6 grid, stores the
        /// total in mixEnter.allStep and returns it. Example: two mode-5 keys with 10 and 25 steps
        /// give 35. It reads custom on those keys, so each of them must have one.
        /// </summary>
        public ushort GetAllStep()
        {
            ushort allStep = 0;
            for(int i = 0; i < 6; i++)
            {
                for(int j = 0; j < 18; j++)
                {
                    if(NavigationViewModel.Instance.mixEnter.key[j, i].mode == 5)
                    {
                        allStep += NavigationViewModel.Instance.mixEnter.key[j, i].custom.step;
                    }
                }
            }
            NavigationViewModel.Instance.mixEnter.allStep = allStep;
            return allStep;
        }
        /// <summary>
        /// Hides the program marker on every mapped key; it needs meb from a page load.
        /// </summary>
        public void ProgFlagClear()
        {
            for (int i = 0; i < 18; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    if (meb[i, j] != null)
                    {
                        meb[i, j].ProgFlagVisible = false;
                    }
                }
            }
        }
        /// <summary>
        /// Shows a marker on each key listed in the first mecKey.step entries of its col and row
        /// arrays; a repeated position just sets the same flag again. Each entry must lie within
        /// the 18 by 6 grid.
        /// </summary>
        public void ProgFlagInit(ME_Custom mecKey)
        {
            for (int i = 0; i < mecKey.step; i++)
            {
                int curCol = (int)mecKey.col[i];
                int curRow = (int)mecKey.row[i];
                if (meb[curCol, curRow] != null)
                {
                    meb[curCol, curRow].ProgFlagVisible = true;
                }
            }
        }
        /// <summary>
        /// Queues one settings packet on the connected device, so callers must have checked that
        /// conn_index is not -1. Bytes 0 and 1 are 8 and 9, byte 2 is the command, bytes 3 and 4
        /// hold the total step count low byte first, bytes 5 to 7 hold column, row and lock, and
        /// bytes 8 to 12 hold mode, the custom-colour flag and r, g, b. The parameters take row
        /// before column.
        /// </summary>
        public void SendMEData(ME_MODE mode, byte phy_row, byte phy_col, PROG_CMD prog_cmd, byte is_custom_rgb, byte r, byte g, byte b)
        {
            ushort allStep = GetAllStep();

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
            // Bytes 5 and 6 carry the key position, or the whole-board sentinel (255,255). Byte 7
            // is skipped for the sentinel, because key[255,255] would be out of range.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            if (!(phy_col == 255 && phy_row == 255))
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked;
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = is_custom_rgb;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = r;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = g;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = b;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        /// <summary>
        /// Writes the mode and the current colour into the model, for the whole board when
        /// NavigationViewModel's MixEnterEntire is set and otherwise for the key at the stored
        /// coordinates. It then sends the same values with PROG_SINGE_SET, and does nothing when no
        /// device is connected. The whole-board choice comes from NavigationViewModel, not from
        /// IsEntireSelected.
        /// </summary>
        public void ME_Save(ME_MODE mode)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                --MainWindowViewModel.Instance.EnabledLevel;
                if (NavigationViewModel.Instance.MixEnterEntire)
                {
                    NavigationViewModel.Instance.mixEnter.entireMode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.entireCustomRGB = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.entireR = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.entireG = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.entireB = CustomColor.Color.B;
                }
                else
                {
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].mode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].isCustomRGB = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].r = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].g = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].b = CustomColor.Color.B;
                }
                // Passes row before column, matching SendMEData's parameter order.
                this.SendMEData(mode, Instance.curKeyRowNum, Instance.curKeyColNum, PROG_CMD.PROG_SINGE_SET, IsCustomRGB, CustomColor.Color.R, CustomColor.Color.G, CustomColor.Color.B);
            }
        }
        /// <summary>
        /// Queues a three-byte packet 8, 9, 5 on the connected device. In this class it is called
        /// only after an import while conn_index is not -1.
        /// </summary>
        private void me_save()
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 5;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }


}
