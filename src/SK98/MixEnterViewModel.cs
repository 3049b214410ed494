/*
 * Backs the mixed-color key editor. It maps the grid of key buttons into an 18 by 6 array indexed
 * by column then row, plus one separate button for the whole board, and keeps them in step with
 * the per-key and whole-board records in NavigationViewModel.Instance.mixEnter. Clicking a key
 * makes it current and shows the mode selector. Selector commands then change that record and
 * queue a packet in the connected device's send buffer. The coordinates 255, 255 stand for the
 * whole-board button throughout, and LoadedCmd_Execute must run before anything that touches the
 * button array.
 */
using RenraDex.UserControl;
using Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK98
{
    public class MixEnterViewModel : ViewModelBase
    {
        static MixEnterViewModel instance;
        /// <summary>
        /// Created lazily on first read; other view models, such as the single-mode page, reach
        /// this editor only through this shared instance.
        /// </summary>
        public static MixEnterViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MixEnterViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }

        /// <summary>
        /// The selector starts hidden and appears only once a key is clicked.
        /// </summary>
        private Visibility _selectorVisible = Visibility.Hidden;
        /// <summary>
        /// FnMargin and AltMargin hand out these two positions in swapped order depending on the
        /// device's ROM version.
        /// </summary>
        private Thickness _fnMargin = new Thickness(481, 182, 0, 0);
        private Thickness _altMargin = new Thickness(528, 182, 0, 0);
        /// <summary>
        /// Binds the three commands to their handlers; the page commands come from ViewModelBase.
        /// </summary>
        public MixEnterViewModel()
        {
            #region InitializeCommand - - - - - - - - - - - - - -
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            RecUpDown = new RelayCommand(RecUpDown_Execute);
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
            #endregion
        }
        #region DelegateCommand (SendCommand) - - - - - - - - - - - - - -

        private RelayCommand _recUpDown;
        public RelayCommand RecUpDown
        {
            get { return _recUpDown; }
            set { _recUpDown = value; }
        }
        /// <summary>
        /// Shows the whole-board tip while the parameter is "1" and hides it for any other value,
        /// but only when the whole-board option is active; otherwise the call changes nothing.
        /// </summary>
        public void RecUpDown_Execute(object parameter)
        {
            if (NavigationViewModel.Instance.MixEnterEntire)
            {
                if (parameter.ToString() == "1")
                {
                    IsEntireTipShow = true;
                }
                else
                {
                    IsEntireTipShow = false;
                }
            }
        }

        private RelayCommand _keyUpDown;
        public RelayCommand KeyUpDown
        {
            get { return _keyUpDown; }
            set { _keyUpDown = value; }
        }
        /// <summary>
        /// Expects a comma-separated string whose first three parts are read as bytes: a button
        /// number, a row and a column. While the custom macro page holds a hook, the event is
        /// recorded there and the method returns before any tip handling.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            #region [侧键]消息
            Hook singleHook = null;

            if (ME_CustomViewModel.Instance.hook != null)
            {
                singleHook = ME_CustomViewModel.Instance.hook;
            }
            #endregion

            string[] bits = parameter.ToString().Split(new char[] { ',' });

            // 自定义多宏 - - - - - - - -
            if (singleHook != null)
            {
                byte btnNum = Convert.ToByte(bits[0]);
                byte row = Convert.ToByte(bits[1]);
                byte col = Convert.ToByte(bits[2]);
                // Each event fills the slot at writeAddr with a zero type, the delay read from the
                // hook's timer, the button number and the key position, then advances writeAddr.
                // The modulo wraps it, so a write into slot MAX_PROG_STEP - 1 moves writeAddr back
                // to 0.
                singleHook.clickKeyboardFIFO.data[singleHook.clickKeyboardFIFO.writeAddr].type = 0;
                singleHook.clickKeyboardFIFO.data[singleHook.clickKeyboardFIFO.writeAddr].delay = (ushort)singleHook.progTim.GetDelay();
                singleHook.clickKeyboardFIFO.data[singleHook.clickKeyboardFIFO.writeAddr].state = btnNum;
                singleHook.clickKeyboardFIFO.data[singleHook.clickKeyboardFIFO.writeAddr].row = row;
                singleHook.clickKeyboardFIFO.data[singleHook.clickKeyboardFIFO.writeAddr].col = col;
                singleHook.clickKeyboardFIFO.writeAddr++;
                singleHook.clickKeyboardFIFO.writeAddr %= singleHook.MAX_PROG_STEP;
                return;
            }

            // 混彩界面 - - - - - - - -
            if (CurPage == new Uri("View/KeyboardView/MixEnterView.xaml", UriKind.Relative))
            {
                // Reached only when CurPage equals the mixed-color page address by value, since
                // Uri overloads ==; the first part "1" shows the tip and anything else hides it.
                if (bits[0] == "1")
                {
                    ME_CustomViewModel.Instance.IsTipShow = true;

                }
                else
                {
                    ME_CustomViewModel.Instance.IsTipShow = false;
                }
            }
        }
        #endregion
        #region DependOn_Property (SendChangedCommand) - - - - - - - - - - - - - -

        /// <summary>
        /// Reads and writes go straight to the shared device configuration. newTaskID is bumped
        /// only when the value really changes, so assigning the same speed again leaves the counter
        /// alone; no change notification is raised here.
        /// </summary>
        public UInt16 MixEnterArgbSpeed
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

                    NavigationViewModel.Instance.newTaskID += 1;
                }
            }
        }

        /// <summary>
        /// Same pattern as MixEnterArgbSpeed for the spread speed, bumping the same counter.
        /// </summary>
        public UInt16 MixEnterSpreadSpeed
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

                    NavigationViewModel.Instance.newTaskID += 1;
                }
            }
        }
        #endregion
        #region NormalProperty (SendChangedCommand) - - - - - - - - - - - - - -
        public Thickness SelectorLocation { get { return _selectorLocation; } set { _selectorLocation = value; OnPropertyChanged("SelectorLocation"); } }
        public Visibility SelectorVisible { get { return _selectorVisible; } set { _selectorVisible = value; OnPropertyChanged("SelectorVisible"); } }
        /// <summary>
        /// Exposes the current key's bool flag as 1 or 0 for the byte-sized device record; on set,
        /// any nonzero byte means true. Both accessors dereference curKey, so a key must be
        /// selected first, and neither raises a change notification.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return Convert.ToByte(Instance.curKey.IsCustomRGB); }
            set
            {
                Instance.curKey.IsCustomRGB = Convert.ToBoolean(value);
            }
        }
        /// <summary>
        /// Passes straight through to the current key's brush; ME_Save reads the red, green and
        /// blue bytes from it.
        /// </summary>
        public SolidColorBrush CustomColor
        {
            get { return Instance.curKey.CustomColor; }
            set
            {
                Instance.curKey.CustomColor = value;
            }
        }
        public bool IsEntireSelected
        {
            get { return _isEntireSelected; }
            set
            {
                _isEntireSelected = value;
                OnPropertyChanged("IsEntireSelected");
            }
        }
        public bool IsEntireTipShow
        {
            get { return _isEntireTipShow; }
            set
            {
                _isEntireTipShow = value;
                OnPropertyChanged("IsEntireTipShow");
            }
        }
        /// <summary>
        /// When the last character of RomVer is "1", FnMargin gets the 481 position and AltMargin
        /// the 528 one; for any other last character the two are swapped. RomVer must hold at least
        /// one character for Substring to succeed.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "1")
                {
                    return _fnMargin;
                }
                else
                {
                    return _altMargin;
                }
            }
        }
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "1")
                {
                    return _altMargin;
                }
                else
                {
                    return _fnMargin;
                }
            }
        }
        #endregion
        #region CommandFunction - - - - - - - - - - - - - -
        private Thickness _selectorLocation = new Thickness(0, 0, 0, 0);
        private bool _isEntireSelected = false;
        private bool _isEntireTipShow = false;
        /// <summary>
        /// Filled by LoadedCmd_Execute and indexed [column, row]; cells with no button stay null,
        /// and every loop over it skips them.
        /// </summary>
        public MixEnterButton[,] meb;
        public MixEnterButton enb;
        /// <summary>
        /// Null until the first key click; the selector commands act on this key and on the
        /// coordinates below.
        /// </summary>
        public MixEnterButton curKey = null;
        /// <summary>
        /// Both coordinates are 255 while the whole-board button is current, which ReloadKey,
        /// Reset_SendCmd and ME_Save treat as the whole-board case.
        /// </summary>
        public byte curKeyRowNum;
        public byte curKeyColNum;
        /// <summary>
        /// The parameter must be the Grid holding the buttons; the foreach casts every child to
        /// MixEnterButton, so any other child type throws. Grid buttons go into meb by ColNum and
        /// RowNum, which must stay within 0 to 17 and 0 to 5. A whole-board button goes into enb,
        /// the last one winning if there are several. Stored data, if already loaded, is pushed
        /// into the buttons before the page opens.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            meb = new MixEnterButton[18, 6];
            foreach (MixEnterButton eachBtn in (parameter as System.Windows.Controls.Grid).Children)
            {
                if (!eachBtn.IsEntireButton)
                {
                    meb[eachBtn.ColNum, eachBtn.RowNum] = eachBtn;
                }
                else
                {
                    enb = eachBtn;
                }
            }
            if (NavigationViewModel.Instance.mixEnter != null)
            {
                InitUIParament();
            }
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Undoes the page state: deselects the current key, drops any sub-page, hides the selector
        /// and clears every program marker. SUB_CLOSE_OVER calls it with null, and the parameter is
        /// not read.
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
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The string is matched ignoring case; a string naming no member makes Enum.Parse
            // throw.
            MixEnterPageCmd pageCmd = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MixEnterPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixEnterPageCmd.LOCK:
                    // After the lock packet is queued, the selector closes through SELECTOR_RETURN.
                    Lock_SendCmd(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.SELECTOR_RETURN:
                    SelectorVisible_Hidden();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;
                // Restores the current key, or the whole board at 255, 255, to defaults and queues
                // the packet. It then closes the selector through SELECTOR_RETURN, which also
                // deselects the key.
                case MixEnterPageCmd.RESET:
                    Reset_SendCmd(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                // SINGLE, AREA and PROG only change the sub-page address and hide the selector;
                // nothing is saved.
                case MixEnterPageCmd.SINGLE:
                    CurPage = new Uri("View/KeyboardView/ME_SingleView.xaml", UriKind.Relative);
                    SelectorVisible_Hidden();
                    break;
                case MixEnterPageCmd.AREA:
                    CurPage = new Uri("View/KeyboardView/MeAreaView.xaml", UriKind.Relative);
                    SelectorVisible_Hidden();
                    break;
                // LAZER and RIPPLE save at once with no sub-page, then deselect the key and reload
                // it so the button shows the stored record.
                case MixEnterPageCmd.LAZER:
                    ME_Save(MixEnterButton.ME_MODE.LAZER);
                    if (Instance.curKey != null)
                    {
                        Instance.curKey.IsSelected = false;
                        Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                    }
                    SelectorVisible_Hidden();
                    break;
                case MixEnterPageCmd.RIPPLE:
                    ME_Save(MixEnterButton.ME_MODE.RIPPLE);
                    if (Instance.curKey != null)
                    {
                        Instance.curKey.IsSelected = false;
                        Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                    }
                    SelectorVisible_Hidden();
                    break;
                case MixEnterPageCmd.PROG:
                    CurPage = new Uri("View/KeyboardView/MixEnterView.xaml", UriKind.Relative);
                    SelectorVisible_Hidden();
                    break;
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    UnloadedCmd_Execute(null);
                    break;
            }
        }
        #endregion
        #region Basic - - - - - - - - - - - - - -
        public RelayCommand KeyCmd
        {
            get { return _keyCmd; }
            set { _keyCmd = value; }
        }

        private RelayCommand _keyCmd;
        /// <summary>
        /// Only buttons in the Common style respond. Before curKey moves, the old key's
        /// custom-color flag and brush are read through the properties, which still point at the
        /// old key. Their bindings are then cleared and the read values written back as plain
        /// values, so the old button keeps what it shows and no longer follows the binding.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if ((parameter as MixEnterButton).CurStyle == MixEnterButtonStyle.Common)
            {
                if (curKey != null)
                {
                    var isCustomRGB = Convert.ToBoolean(IsCustomRGB);
                    var customColor = CustomColor;
                    BindingOperations.ClearBinding(curKey, MixEnterButton.IsCustomRGBProperty);
                    curKey.IsCustomRGB = isCustomRGB;
                    BindingOperations.ClearBinding(curKey, MixEnterButton.CustomColorProperty);
                    curKey.CustomColor = customColor;
                }
                curKey = parameter as MixEnterButton;
                // The whole-board button gets the 255, 255 sentinel, while a grid key gets its own
                // coordinates; either way the selector then shows.
                if (curKey.IsEntireButton)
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
                SelectorVisible_Visible();
            }
        }

        /// <summary>
        /// Both helpers assign only on a real change, so PropertyChanged is not raised for a state
        /// the view already has.
        /// </summary>
        private void SelectorVisible_Visible()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        private void SelectorVisible_Hidden()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Clears the pressed state on all 108 cells, skipping empty ones; meb must already be
        /// filled.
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
        /// Loads every cell of the 18 by 6 grid from stored data, then the whole-board button
        /// through the 255, 255 sentinel.
        /// </summary>
        private void InitUIParament()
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
        /// Copies one stored record into its button: 255, 255 selects the whole-board record and
        /// enb, anything else key[curCol, curRow] and meb[curCol, curRow]. Nothing happens if the
        /// button or the stored data is missing. Flags accept only 1 or 0, and another stored value
        /// leaves the button's flag as it was, while color and mode are copied whenever the branch
        /// runs. For example, locked 1, isCustomRGB 0 and r, g, b of 255, 0, 255 give a locked
        /// button without custom color showing that brush.
        /// </summary>
        public void ReloadKey(int curCol, int curRow)
        {
            if (curCol == 255 && curRow == 255)
            {
                if (enb != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 1)
                    {
                        enb.IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 0)
                    {
                        enb.IsCustomRGB = false;
                    }
                    enb.CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.entireR, NavigationViewModel.Instance.mixEnter.entireG, NavigationViewModel.Instance.mixEnter.entireB));
                    enb.Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.entireMode;
                }
            }
            else
            {
                if (meb[curCol, curRow] != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 1)
                    {
                        meb[curCol, curRow].IsLocked = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 0)
                    {
                        meb[curCol, curRow].IsLocked = false;
                    }
                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 1)
                    {
                        meb[curCol, curRow].IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 0)
                    {
                        meb[curCol, curRow].IsCustomRGB = false;
                    }
                    meb[curCol, curRow].CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b));
                    meb[curCol, curRow].Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode;
                }
            }
        }
        /// <summary>
        /// Does nothing without a connection (conn_index -1). The first argument indexes the first
        /// dimension of the key array, and the caller passes the column there, so it lines up with
        /// meb[col, row]. The stored locked value flips between 1 and 0 together with the button;
        /// any other value is left as is and sent unchanged.
        /// </summary>
        private void Lock_SendCmd(byte row, byte col)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // EnabledLevel is lowered once for each queued packet, as Reset_SendCmd and
                // ME_Save also do.
                MainWindowViewModel.Instance.EnabledLevel -= 1;
                if (NavigationViewModel.Instance.mixEnter.key[row, col].locked == 1)
                {
                    NavigationViewModel.Instance.mixEnter.key[row, col].locked = 0;
                    meb[row, col].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.mixEnter.key[row, col].locked == 0)
                {
                    NavigationViewModel.Instance.mixEnter.key[row, col].locked = 1;
                    meb[row, col].IsLocked = true;
                }
                // The packet fills one row of the 512-row send buffer: bytes 0 to 2 are 8, 9, 0,
                // bytes 5 and 6 the two coordinates, and byte 7 the new locked value. The other
                // bytes of the row are not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[row, col].locked;
                // writeAddr then advances and wraps, so after row 511 the next packet goes into
                // row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Returns before changing anything when no device is connected. Otherwise it resets the
        /// stored record, queues a packet and reloads the button, so the view matches the reset
        /// data.
        /// </summary>
        private void Reset_SendCmd(byte row, byte col)
        {
            if (NavigationViewModel.Instance.conn_index == -1) return;
            MainWindowViewModel.Instance.EnabledLevel -= 1;
            if (row == 255 && col == 255)
            {
                // Reset sets SINGLE mode, turns off the custom color and stores 255,0,255. A single
                // key is also unlocked and gets a fresh program with rollDelay 200.
                NavigationViewModel.Instance.mixEnter.entireMode = (byte)MixEnterButton.ME_MODE.SINGLE;
                NavigationViewModel.Instance.mixEnter.entireCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.entireR = 255;
                NavigationViewModel.Instance.mixEnter.entireG = 0;
                NavigationViewModel.Instance.mixEnter.entireB = 255;
            }
            else
            {
                NavigationViewModel.Instance.mixEnter.key[row, col].mode = (byte)MixEnterButton.ME_MODE.SINGLE;
                NavigationViewModel.Instance.mixEnter.key[row, col].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[row, col].isCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.key[row, col].r = 255;
                NavigationViewModel.Instance.mixEnter.key[row, col].g = 0;
                NavigationViewModel.Instance.mixEnter.key[row, col].b = 255;
                NavigationViewModel.Instance.mixEnter.key[row, col].custom = new ME_Custom();
                NavigationViewModel.Instance.mixEnter.key[row, col].custom.rollDelay = 200;
            }
            // The total is recomputed after the reset, so a key leaving CUSTOM mode no longer
            // counts. It goes low byte first into bytes 3 and 4: a total of 300 gives 44 and 1.
            UInt16 allStep = GetAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            // Byte 2 is 1 here, where Lock_SendCmd and ME_Save send 0; bytes 5 and 6 carry the
            // coordinates, 255 and 255 for the whole board.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = row;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            ReloadKey(row, col);
        }
        /// <summary>
        /// Adds up the step counts of every key in CUSTOM mode, stores the total in mixEnter.allStep
        /// and returns it. The UInt16 sum wraps past 65535.
        /// </summary>
        public UInt16 GetAllStep()
        {
            UInt16 allStep = 0;
            for (int j = 0; j < 6; j++)
            {
                for (int i = 0; i < 18; i++)
                {
                    // Keys in other modes add nothing, even if their custom program still holds
                    // steps.
                    if (NavigationViewModel.Instance.mixEnter.key[i, j].mode == (byte)MixEnterButton.ME_MODE.CUSTOM)
                    {
                        allStep += NavigationViewModel.Instance.mixEnter.key[i, j].custom.step;
                    }
                }
            }
            NavigationViewModel.Instance.mixEnter.allStep = allStep;
            return allStep;
        }
        /// <summary>
        /// Hides the program marker on every button; meb must be filled, so this runs only after
        /// LoadedCmd_Execute.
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
        /// Marks the button at each of the first step positions in mecKey, read as column then row.
        /// A position with no button is skipped, and a key listed twice is simply marked again.
        /// </summary>
        public void ProgFlagInit(ME_Custom mecKey)
        {
            for (int i = 0; i < mecKey.step; i++)
            {
                int colKey = mecKey.col[i];
                int rowKey = mecKey.row[i];
                if (meb[colKey, rowKey] != null)
                {
                    meb[colKey, rowKey].ProgFlagVisible = true;
                }
            }
        }
        /// <summary>
        /// Returns without effect when no device is connected. The MixEnterEntire flag, not the
        /// current key, decides whether the whole-board record or key[curKeyColNum, curKeyRowNum]
        /// takes the mode, custom-color flag and color. All of these are read from curKey, which
        /// must therefore be set.
        /// </summary>
        public void ME_Save(MixEnterButton.ME_MODE mode)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel -= 1;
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
                // allStep is recomputed after the record changes, so a switch into or out of
                // CUSTOM mode is counted; bytes 3 and 4 carry it low byte first.
                UInt16 allStep = Instance.GetAllStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
                // Coordinates and lock state go into bytes 5 to 7 only for a grid key; with the
                // 255, 255 sentinel those bytes are not written. Bytes 8 to 12 then carry the
                // mode, the custom flag and red, green, blue.
                if (curKeyColNum != 255 || curKeyRowNum != 255)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = Instance.curKeyColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = Instance.curKeyRowNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].locked;
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = CustomColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = CustomColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = CustomColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion 
    }
}
