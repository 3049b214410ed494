/*
 * Keeps the Pro96 mixed-lighting key grid in step with the lighting settings held in
 * NavigationViewModel.Instance.mixEnter, and queues HID packets for each change. On load it
 * gathers the grid's buttons into an 18-by-6 array plus a separate whole-board button, refreshes
 * them from the stored settings and opens the single-colour page. Clicking a key makes it curKey
 * and records its column and row, or 255,255 for the whole-board button. Save, lock and reset then
 * use that position to update the stored settings and write one packet into the current
 * connection's 512-slot send ring. ReloadKey copies stored values back onto the buttons after a
 * change. Key up and down events are either appended to the hook's recording FIFO or used to show
 * a tip.
 */
using RenraDex.UserControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace RenraDex.Keyboard.Pro96
{
    public class MixEnterViewModel : Helpers.ViewModelBase
    {
        // Singleton
        static MixEnterViewModel _instance;
        public static MixEnterViewModel Instance
        { 
            get
            {
                if (_instance == null)
                    _instance = new MixEnterViewModel();
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
       
        private Visibility selectorRctVisible1 = Visibility.Hidden;

        /// <summary>
        /// Two label margins that FnMargin and AltMargin swap between, depending on the last
        /// character of NavigationViewModel.Instance.RomVer.
        /// </summary>
        private Thickness spaceFnLable1 = new Thickness(481, 182, 0, 0);
        private Thickness spaceFnLable2 = new Thickness(528, 182, 0, 0);
        /// <summary>
        /// Buttons indexed [column, row], 18 columns by 6 rows. A slot with no button stays null,
        /// so the loops over it check for null.
        /// </summary>
        public MixEnterButton[,] meb;
        /// <summary>
        /// The whole-board button, kept out of meb and addressed by the position 255,255.
        /// </summary>
        public MixEnterButton enb;
        /// <summary>
        /// The button most recently accepted by KeyCmd_Execute. It is null until the first click
        /// and is not cleared on unload, only deselected.
        /// </summary>
        public MixEnterButton curKey;
        /// <summary>
        /// Position of curKey, or 255 in both for the whole-board button. Save, lock and reset read
        /// these instead of curKey.
        /// </summary>
        public byte curKeyRowNum;
        public byte curKeyColNum;

        public MixEnterViewModel()
        {
            KeyCmd = new Helpers.RelayCommand(KeyCmd_Execute);
            RecUpDown = new Helpers.RelayCommand(RecUpDown_Execute);
            KeyUpDown = new Helpers.RelayCommand(KeyUpDown_Execute);
        }

        public Helpers.RelayCommand RecUpDown { get; set; }
        /// <summary>
        /// Acts only while whole-board editing is on: "0" shows the whole-board tip and any other
        /// value hides it.
        /// </summary>
        public void RecUpDown_Execute(object parameter)
        {
            if (NavigationViewModel.Instance.MixEnterEntire)
            {
                if (parameter.ToString() == "0")
                {
                    IsEntireTipShow = true;
                }
                else
                {
                    IsEntireTipShow = false;
                }
            }

        }

        public Helpers.RelayCommand KeyUpDown { get; set; }
        /// <summary>
        /// The parameter is "state,row,col", e.g. "1,3,7" gives state 1, row 3, column 7. While a
        /// hook exists it records the event; otherwise it only toggles the custom page's tip.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            Hook hook = null;
            if (ME_CustomViewModel.Instance.hook != null)
            {
                hook = ME_CustomViewModel.Instance.hook;
            }

            string[] strKeyUpDownFlag = parameter.ToString().Split(',');
            
            // The three parts are converted only when recording, so outside recording a malformed
            // parameter is not parsed as bytes. Each part must fit a byte, or Convert.ToByte
            // throws.
            if(hook != null)
            {
                byte state = Convert.ToByte(strKeyUpDownFlag[0]);
                byte row = Convert.ToByte(strKeyUpDownFlag[1]);
                byte col = Convert.ToByte(strKeyUpDownFlag[2]);

                // Fills the slot at writeAddr with a type-0 entry whose delay comes from the
                // hook's timer.
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = (ushort)hook.progTim.GetDelay();
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;

                // Advances the write position and wraps it at MAX_PROG_STEP, so the FIFO is a
                // ring; e.g. with 100 steps, position 99 moves to 0. The return skips the tip
                // handling below.
                hook.clickKeyboardFIFO.writeAddr++;
                hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                return;
            }

            // Uri equality compares the address, so this matches the page set by the PROG command;
            // on any other page the event is ignored.
            if(CurPage == new Uri("Pages/Keyboard/Pro96/MixEnter/ME_Custom.xaml", UriKind.Relative))
            {
                if (strKeyUpDownFlag[0] == "0")
                {
                    ME_CustomViewModel.Instance.IsTipShow = true;
                }
                else
                {
                    ME_CustomViewModel.Instance.IsTipShow = false;
                }

            }
        }


        /// <summary>
        /// Reads and writes the shared device config directly and raises no change notification.
        /// newTaskID is incremented only when the value differs, so setting the same speed again
        /// leaves it unchanged.
        /// </summary>
        public ushort MixEnterArgbSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.meArgbSpeed;
            }
            set
            {
                if (NavigationViewModel.Instance.devCfg.meArgbSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meArgbSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }

        public ushort MixEnterSpreadSpeed
        {
            get
            {
                return NavigationViewModel.Instance.devCfg.meSpreadSpeed;
            }
            set
            {
                if (NavigationViewModel.Instance.devCfg.meSpreadSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meSpreadSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }

        private Thickness selectorLocation = new Thickness(0, 0, 0, 0);
        /// <summary>
        /// Setting the property always raises a change notification, even when the value is the
        /// same.
        /// </summary>
        public Thickness SelectorLocation
        {
            get { return selectorLocation; }
            set
            {
                selectorLocation = value;
                OnPropertyChanged("SelectorLocation");
            }
        }
        public Visibility SelectorVisible
        {
            get { return selectorRctVisible1; }
            set
            {
                selectorRctVisible1 = value;
                OnPropertyChanged("SelectorVisible");
            }
        }


        /// <summary>
        /// Passes through to curKey, mapping false/true to 0/1, so curKey must be set before this
        /// is read or written. ME_Save uses it for the packet's custom-colour flag.
        /// </summary>
        public byte IsCustomRGB      //特定按键自定义RGB
        {
            get
            {
                return Convert.ToByte(MixEnterViewModel.Instance.curKey.IsCustomRGB);
            }
            set
            {
                MixEnterViewModel.Instance.curKey.IsCustomRGB = Convert.ToBoolean(value);
            }
        }

        /// <summary>
        /// Also passes through to curKey, so it needs a selected key. ME_Save takes the R, G and B
        /// bytes from this brush's colour.
        /// </summary>
        public SolidColorBrush CustomColor//按键自定义RGB颜色
        {
            get
            {
                return MixEnterViewModel.Instance.curKey.CustomColor;
            }
            set
            {
                MixEnterViewModel.Instance.curKey.CustomColor = value;
            }
        }

        private bool isEntireSelected = false;
        /// <summary>
        /// True while the whole-board button is the current key; set by KeyCmd_Execute.
        /// </summary>
        public bool IsEntireSelected      //整体选中
        {
            get
            {
                return isEntireSelected;
            }
            set
            {
                isEntireSelected = value;
                OnPropertyChanged("IsEntireSelected");
            }
        }
        private bool isEntireTipShow = false;
        public bool IsEntireTipShow      //整体选中Tip
        {
            get
            {
                return isEntireTipShow;
            }
            set
            {
                isEntireTipShow = value;
                OnPropertyChanged("IsEntireTipShow");
            }
        }

        /// <summary>
        /// When RomVer ends in "0", Fn takes the 481 margin and Alt the 528 one; for any other last
        /// character they swap. An empty RomVer makes Substring throw.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "0")
                {
                    return this.spaceFnLable1;
                }
                else
                {
                    return this.spaceFnLable2;
                }
            }
        }
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "0")
                {
                    return this.spaceFnLable2;
                }
                else
                {
                    return this.spaceFnLable1;
                }
            }
        }

        #region LoadedUnloaded
        /// <summary>
        /// Rebuilds the button array on every load, so buttons from an earlier load are dropped.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            meb = new MixEnterButton[18, 6];
            // Every child of the grid must be a MixEnterButton, or the cast in the foreach throws.
            // If several whole-board buttons exist, the last one wins.
            foreach (MixEnterButton TheButton in (parameter as Grid).Children)
            {
                if (TheButton.IsEntireButton == false)
                {
                    // ColNum must be below 18 and RowNum below 6, or indexing throws.
                    meb[TheButton.ColNum, TheButton.RowNum] = TheButton;
                }
                else
                {
                    enb = TheButton;
                }
            }
            // Without stored settings the buttons keep whatever they already show.
            if (NavigationViewModel.Instance.mixEnter != null)
            {
                ReloadAllKey();
            }
            // The page command runs after the buttons are collected, so the single-colour page
            // opens over a filled grid.
            PageCmd.Execute("SINGLE");//默认打开单色
        }

        #endregion

        /// <summary>
        /// Clears selection, page and selector, then the program flags. ProgFlagClear reads meb, so
        /// this needs a prior load.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (curKey != null)
                curKey.IsSelected = false;
            if (CurPage != null)
                CurPage = null;
            if (SelectorVisible == Visibility.Visible)
                SelectorVisible = Visibility.Hidden;
            ProgFlagClear();
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        #region PageCmd
        public override void PageCmd_Execute(object parameter)
        {
            // Parsed case-insensitively, like the single page's commands; unknown text throws.
            MixEnterPageCmd pageCommand = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (string)parameter, true);
            switch (pageCommand)
            {
                case MixEnterPageCmd.OPEN:
                    {
                        IsEnabled = true;
                    }
                    break;
                // Toggles the current key's lock and queues it, then returns to the single-colour
                // page.
                case MixEnterPageCmd.LOCK:
                    {
                        LockCmd_Execute(curKeyColNum, curKeyRowNum);
                        PageCmd.Execute("SINGLE");
                    }
                    break;
                // Hides the selector and deselects, but keeps curKey and its position.
                case MixEnterPageCmd.SELECTOR_RETURN:
                    {
                        SelectorCtrl(false);
                        if (curKey != null)
                            curKey.IsSelected = false;
                    }
                    break;
                // Restores defaults for the current position, which may be the whole board, then
                // returns to the single-colour page.
                case MixEnterPageCmd.RESET:
                    {
                        ResetCmd_Execute(curKeyColNum, curKeyRowNum);
                        PageCmd.Execute("SINGLE");
                    }
                    break;
                // Each page switch also hides the selector, so a page opens with no key marked.
                case MixEnterPageCmd.SINGLE:
                    {
                        CurPage = new Uri("Pages/Keyboard/Pro96/MixEnter/ME_SingleColorSet.xaml", UriKind.Relative);
                        SelectorCtrl(false);
                    }
                    break;
                case MixEnterPageCmd.AREA:
                    {
                        CurPage = new Uri("Pages/Keyboard/Pro96/MixEnter/ME_Area.xaml", UriKind.Relative);
                        SelectorCtrl(false);
                    }
                    break;
                // pageCommand is LAZER in this case, so the save uses LAZER mode. Saving comes
                // before the redraw so the button shows the new mode.
                case MixEnterPageCmd.LAZER:
                    {
                        if (pageCommand == MixEnterPageCmd.LAZER)
                            ME_Save(MixEnterButton.ME_MODE.LAZER);
                        else
                            ME_Save(MixEnterButton.ME_MODE.RIPPLE);
                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }
                        SelectorCtrl(false);
                    }
                    break;
                // pageCommand is RIPPLE here, so the save uses RIPPLE mode, followed by the same
                // deselect and redraw as LAZER.
                case MixEnterPageCmd.RIPPLE:
                    {
                        if (pageCommand == MixEnterPageCmd.LAZER)
                            ME_Save(MixEnterButton.ME_MODE.LAZER);
                        else
                            ME_Save(MixEnterButton.ME_MODE.RIPPLE);
                        if (MixEnterViewModel.Instance.curKey != null)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }
                        SelectorCtrl(false);
                    }
                    break;
                case MixEnterPageCmd.PROG:
                    {
                        CurPage = new Uri("Pages/Keyboard/Pro96/MixEnter/ME_Custom.xaml", UriKind.Relative);
                        SelectorCtrl(false);
                    }
                    break;
                // Runs the same cleanup as an unload.
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    {
                        UnloadedCmd_Execute(null);
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion
        #region KeyCmd
        public Helpers.RelayCommand KeyCmd { get; set; }
        public void KeyCmd_Execute(object parameter)
        {
            // Only buttons in the Common style can be selected; clicks on other styles are
            // ignored.
            if ((parameter as MixEnterButton).CurStyle == MixEnterButtonStyle.Common)
            {
                // The previous key's values are read through the pass-through properties before
                // each binding is cleared. ClearBinding also clears the property's value, so the
                // old button would otherwise fall back to its default. The captured values are
                // then set back as local values.
                if (curKey != null)
                {
                    //解除绑定
                    bool curCustomRGB = Convert.ToBoolean(IsCustomRGB);
                    BindingOperations.ClearBinding(curKey, MixEnterButton.IsCustomRGBProperty);
                    curKey.IsCustomRGB = curCustomRGB;
                    BindingOperations.ClearBinding(curKey, MixEnterButton.CustomColorProperty);
                    curKey.CustomColor = CustomColor;
                }

                curKey = parameter as MixEnterButton;

                // The whole-board button takes the 255,255 position, which ReloadKey,
                // ResetCmd_Execute and ME_Save treat as the whole board.
                if (curKey.IsEntireButton == true)
                {
                    curKeyRowNum = 255;
                    curKeyColNum = 255;
                    IsEntireSelected = true;
                }
                else
                {
                    curKeyRowNum = curKey.RowNum;
                    curKeyColNum = curKey.ColNum;
                    IsEntireSelected = false;
                }

                // Shows the selector for every accepted click, including a click on the key
                // already selected.
                SelectorCtrl(true);
            }
        }
        #endregion

        #region Ohters
        /// <summary>
        /// Changes visibility only when needed, so repeated calls raise no extra change
        /// notifications.
        /// </summary>
        private void SelectorCtrl(bool Seleced)
        {
            if (Seleced)
            {
                if (SelectorVisible != Visibility.Visible)
                    SelectorVisible = Visibility.Visible;
            }
            else
            {
                if (SelectorVisible == Visibility.Visible)
                    SelectorVisible = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Clears the pressed state on every button in the grid; the whole-board button is not
        /// touched.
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
        /// Refreshes all 108 grid positions, then the whole-board button through the 255,255
        /// position.
        /// </summary>
        void ReloadAllKey()
        {
            for (int i = 0; i < 18; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    ReloadKey(i, j);
                }
            }
            ReloadKey(255, 255);
        }

        /// <summary>
        /// Copies the stored settings for one position onto its button; 255,255 selects the
        /// whole-board button. Nothing happens when the button or the stored settings are missing.
        /// </summary>
        public void ReloadKey(int curCol, int curRow)
        {
            if (curCol == 255 && curRow == 255)
            {
                if (enb != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    // Only 1 and 0 are mapped; any other stored value leaves the button's flag as
                    // it was. Colour and mode are always copied.
                    if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 1)
                    {
                        enb.IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 0)
                        enb.IsCustomRGB = false;
                    enb.CustomColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixEnter.entireR, NavigationViewModel.Instance.mixEnter.entireG, NavigationViewModel.Instance.mixEnter.entireB));
                    enb.Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.entireMode;
                }
            }
            else
            {
                // meb must already exist, since the array itself is indexed before the null test.
                if (meb[curCol, curRow] != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 1)
                    {
                        meb[curCol, curRow].IsLocked = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 0)
                        meb[curCol, curRow].IsLocked = false;
                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 1)
                    {
                        meb[curCol, curRow].IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 0)
                        meb[curCol, curRow].IsCustomRGB = false;
                    meb[curCol, curRow].CustomColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b));
                    meb[curCol, curRow].Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode;
                }
            }
        }

        /// <summary>
        /// Does nothing without a connection (conn_index -1). It flips a stored lock of 0 or 1 and
        /// mirrors it on the button, and any other stored value is sent unchanged. col and row must
        /// lie inside the grid.
        /// </summary>
        void LockCmd_Execute(byte col, byte row)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                --MainWindowViewModel.Instance.EnabledLevel;
                if (NavigationViewModel.Instance.mixEnter.key[col, row].locked == 1)
                {
                    NavigationViewModel.Instance.mixEnter.key[col, row].locked = 0;
                    meb[col, row].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.mixEnter.key[col, row].locked == 0)
                {
                    NavigationViewModel.Instance.mixEnter.key[col, row].locked = 1;
                    meb[col, row].IsLocked = true;
                }
                // One packet is one row of the ring: bytes 0 and 1 are 8 and 9, byte 2 is 0, bytes
                // 5 and 6 are the position and byte 7 is the lock. Only these bytes are written
                // here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[col, row].locked;
                // Advances to the next slot and wraps at 512, e.g. slot 511 moves to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Without a connection it returns before changing anything. Otherwise it restores mode 1,
        /// no custom colour and the colour 255,0,255 for the whole board or one key, queues a reset
        /// packet and redraws.
        /// </summary>
        void ResetCmd_Execute(byte col, byte row)
        {
            if (NavigationViewModel.Instance.conn_index == -1) return;
            --MainWindowViewModel.Instance.EnabledLevel;
            if (col == 255 && row == 255)
            {
                NavigationViewModel.Instance.mixEnter.entireMode = Convert.ToByte(1);
                NavigationViewModel.Instance.mixEnter.entireCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.entireR = 255;
                NavigationViewModel.Instance.mixEnter.entireG = 0;
                NavigationViewModel.Instance.mixEnter.entireB = 255;
            }
            else
            {
                NavigationViewModel.Instance.mixEnter.key[col, row].mode = Convert.ToByte(1);
                NavigationViewModel.Instance.mixEnter.key[col, row].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[col, row].isCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.key[col, row].r = 255;
                NavigationViewModel.Instance.mixEnter.key[col, row].g = 0;
                NavigationViewModel.Instance.mixEnter.key[col, row].b = 255;
                // A fresh program replaces the key's old one, and its roll delay starts at 200.
                NavigationViewModel.Instance.mixEnter.key[col, row].custom = new ME_Custom();
                NavigationViewModel.Instance.mixEnter.key[col, row].custom.rollDelay = 200;
            }

            // The total is recomputed after the reset because a key that was in mode 5 no longer
            // counts; e.g. if it held 12 of 40 steps, the total becomes 28.
            UInt16 AllStep = GetAllStep();//更新AllStep在MixEnter_Save会使用到
            // The step total goes little-endian into bytes 3-4, e.g. 300 becomes 44 and 1; byte 2
            // = 1 marks this packet as a reset.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)AllStep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(AllStep >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
            // Bytes 5 and 6 carry the position; 255,255 means the whole board.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = row;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            // The redraw runs last, so the button shows the values just restored.
            ReloadKey(col, row);
        }
        /// <summary>
        /// Adds up the program steps of every key stored in mode 5 and stores the sum in
        /// mixEnter.allStep as well as returning it. For example, two mode-5 keys with 10 and 25
        /// steps give 35. Keys in other modes add nothing, whatever their step count.
        /// </summary>
        public UInt16 GetAllStep()
        {
            UInt16 AllStep = 0;
            for (int row = 0; row < 6; row++)
            {
                for (int col = 0; col < 18; col++)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[col, row].mode == 5)
                    {
                        AllStep += NavigationViewModel.Instance.mixEnter.key[col, row].custom.step;
                    }
                }
            }
            NavigationViewModel.Instance.mixEnter.allStep = AllStep;
            return AllStep;
        }

        /// <summary>
        /// Hides the program marker on every grid button; meb must have been built by a load.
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
        /// Marks each key listed in the first step entries of the program's col and row arrays. A
        /// key listed twice is simply marked again, and the listed positions must lie inside the
        /// grid.
        /// </summary>
        public void ProgFlagInit(ME_Custom mecKey)
        {
         
            for (int i = 0; i < mecKey.step; i++)
            {
                int iCol = mecKey.col[i];
                int iRow = mecKey.row[i];
                if (meb[iCol, iRow] != null)
                {
                        meb[iCol, iRow].ProgFlagVisible = true;// 绑定的按键上 添加控制显示的值
                }
            }
        }

        /// <summary>
        /// Does nothing without a connection. Whether the whole board or one key is stored depends
        /// on NavigationViewModel.Instance.MixEnterEntire, while the packet position always comes
        /// from curKeyColNum and curKeyRowNum. The colour and flag are read from curKey, so a key
        /// must be selected.
        /// </summary>
        public void  ME_Save(MixEnterButton.ME_MODE mode)//可以通过mode来区分 当前 按键还是整体设置使用了某个灯光模式
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                --MainWindowViewModel.Instance.EnabledLevel;
                #region Instance.KeyCmd_Execute
                // In whole-board mode only the whole-board fields change; the per-key settings are
                // left as they were.
                if (NavigationViewModel.Instance.MixEnterEntire)
                {
                    NavigationViewModel.Instance.mixEnter.entireMode = Convert.ToByte(mode);
                    NavigationViewModel.Instance.mixEnter.entireCustomRGB = Convert.ToByte(IsCustomRGB);
                    NavigationViewModel.Instance.mixEnter.entireR = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.entireG = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.entireB = CustomColor.Color.B;
                }
                else
                {
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].mode = Convert.ToByte(mode);
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].isCustomRGB = Convert.ToByte(IsCustomRGB);
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].r = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].g = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].b = CustomColor.Color.B;
                }
                #endregion
                // The step total is taken after the mode is written, so it matches the stored modes.
                UInt16 AllStep = Instance.GetAllStep();//更新AllStep在MixEnter_Save会使用到
                #region MixEnter_Save
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)AllStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(AllStep >> 8);
                // Bytes 5 and 6 carry the column and row, or 255,255 for the whole board. The
                // lock state in byte 7 is read for a single key only; for the whole board it is 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = Instance.curKeyColNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = Instance.curKeyRowNum;
                if (curKeyColNum != 255 || curKeyRowNum != 255)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].locked;
                }
                else
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0;
                }

                // Bytes 8 to 12 carry the mode, the custom-colour flag and the R, G and B values,
                // taken from the same properties that were just stored.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = Convert.ToByte(mode);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = CustomColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = CustomColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = CustomColor.Color.B;
                // Advancing the write position publishes the packet; the 512 wrap keeps it inside
                // the ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                #endregion
            }
        }

        #endregion
    }
}
