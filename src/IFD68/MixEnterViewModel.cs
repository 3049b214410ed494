/*
 * Drives a page that shows the keyboard as a 15 by 5 grid of MixEnterButton controls plus one
 * whole-board button. It keeps those buttons in step with the mixEnter model held by
 * NavigationViewModel. Clicking a common-style button makes it curKey and opens the selector
 * panel. Panel commands then lock, reset or save that key, or switch CurPage to a sub-page. Each
 * change goes first to the model, then as one record into the connection's 512-slot sendBuf ring,
 * and then back to the buttons through ReloadKey. Whole-board actions use column and row 255,255
 * in place of a grid position.
 */
using System;
using RenraDex.Helpers;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.IFD68
{
    public class MixEnterViewModel : ViewModelBase
    {
        #region 变量

        /// <summary>
        /// Created lazily on the first read of Instance; ME_SingleViewModel and ME_Save both reach
        /// this state through Instance, and the public setter can replace it.
        /// </summary>
        static MixEnterViewModel _Instance;
        public static MixEnterViewModel Instance
        {
            get
            {
                if (null == _Instance)
                {
                    _Instance = new MixEnterViewModel();
                }

                return _Instance;
            }
            set { _Instance = value; }
        }

        /// <summary>
        /// Buttons are indexed [column, row], 15 columns by 5 rows, and filled in
        /// LoadedCmd_Execute; a cell stays null where the grid has no button, which is why the
        /// loops over it check for null.
        /// </summary>
        public MixEnterButton[,] meb;
        /// <summary>
        /// The button flagged IsEntireButton; it stands for the whole board and is addressed as
        /// 255,255.
        /// </summary>
        public MixEnterButton enb;
        /// <summary>
        /// The last button clicked in common style; IsCustomRGB, CustomColor and ME_Save all read
        /// through it, so it must be set before they are used.
        /// </summary>
        public MixEnterButton curKey = null;

        /// <summary>
        /// Position of curKey, or 255 for both when curKey is the whole-board button; these are the
        /// coordinates that lock, reset and save put into their records.
        /// </summary>
        public byte curKeyRowNum = 0;
        public byte curKeyColNum = 0;

        private Visibility _SelectorVisible = Visibility.Hidden;
        private Thickness _SelectorLocation;

        /// <summary>
        /// The two margins the Fn and Alt keys trade between; see FnMargin.
        /// </summary>
        private Thickness locationA = new Thickness(481, 182, 0, 0);
        private Thickness locationB = new Thickness(528, 182, 0, 0);

        /// <summary>
        /// Set by KeyCmd_Execute: true while the whole-board button is the current key.
        /// </summary>
        private bool _IsEntireSelected = false;
        
        /// <summary>
        /// Toggled by RecUpDown_Execute while whole-board mode is on.
        /// </summary>
        private bool _IsEntireTipShow = false;
        #endregion

        /// <summary>
        /// Only the three commands declared in this class are created here; the load, unload and
        /// page handlers are overrides of ViewModelBase methods.
        /// </summary>
        public MixEnterViewModel()
            : base()
        {
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            RecUpDown = new RelayCommand(RecUpDown_Execute);
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }

        #region 绑定变量
        private RelayCommand _RecUpDown;
        public RelayCommand RecUpDown
        {
            get { return _RecUpDown; }
            set { _RecUpDown = value; }
        }

        /// <summary>
        /// Acts only while NavigationViewModel.MixEnterEntire is set: a parameter whose text is "0"
        /// shows the whole-board tip and any other value hides it, so the tip stays visible from a
        /// "0" call until the next non-"0" call.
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

        private RelayCommand _KeyUpDown;
        public RelayCommand KeyUpDown
        {
            get { return _KeyUpDown; }
            set { _KeyUpDown = value; }
        }

        /// <summary>
        /// Takes a text parameter "state,row,col"; for example "0,2,7" gives state 0, row 2 and
        /// column 7. Row comes before column here, the reverse of meb's [column, row] indexing.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            Hook hook = null;

            // When ME_CustomViewModel holds a hook, the key event is recorded into it instead of
            // toggling the tip.
            if (null != ME_CustomViewModel.Instance.hook)
            {
                hook = ME_CustomViewModel.Instance.hook;
            }

            string[] tempArray = parameter.ToString().Split(',');

            if (null != hook)
            {
                // The parameter needs three fields, and each must parse as a byte from 0 to 255,
                // else Convert.ToByte throws.
                byte downOrUp = Convert.ToByte(tempArray[0]);
                    
                byte rowNum = Convert.ToByte(tempArray[1]);
                byte colNum = Convert.ToByte(tempArray[2]);

                // Fills the slot at writeAddr with a type 0 step that carries the delay from
                // progTim, then advances writeAddr. The modulo by MAX_PROG_STEP makes the FIFO a
                // ring: a writeAddr one below MAX_PROG_STEP goes back to 0.
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = (ushort)hook.progTim.GetDelay();

                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = downOrUp;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = rowNum;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = colNum;


                hook.clickKeyboardFIFO.writeAddr++;
                hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;

                // Returning here leaves the tip untouched while a hook is recording.
                return;
            }

            // Uri's == compares values, so a freshly built relative Uri matches CurPage when both
            // name the same page.
            if (CurPage == new Uri("/Keyboard/IFD68/MP/ME_Custom.xaml", UriKind.Relative))
            {
                if (tempArray[0] == "0")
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


        #region 版本间隔
        /// <summary>
        /// The setter writes only on a real change and bumps newTaskID only then; setting the same
        /// value leaves both untouched. No change notification is raised.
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

        /// <summary>
        /// Same rule as MixEnterArgbSpeed, applied to meSpreadSpeed.
        /// </summary>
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


      
        /// <summary>
        /// Stored and announced to the view on every set.
        /// </summary>
        public Thickness SelectorLocation
        {
            get { return _SelectorLocation; }
            set { _SelectorLocation = value; NotifyPropertyChanged("SelectorLocation"); }
        }

        public Visibility SelectorVisible
        {
            get { return _SelectorVisible; }
            set
            {
                _SelectorVisible = value; 
                NotifyPropertyChanged("SelectorVisible"); 
            }
        }

        /// <summary>
        /// Exposes curKey's bool flag as a byte: true reads as 1 and false as 0, and on write any
        /// nonzero byte becomes true. This is the 0/1 form kept in the model and sent at byte 9 of
        /// a save record. Reading or writing needs curKey to be non-null.
        /// </summary>
        public byte IsCustomRGB
        {

            get { return Convert.ToByte(Instance.curKey.IsCustomRGB); }
            set { Instance.curKey.IsCustomRGB = Convert.ToBoolean(value); }
        }

        /// <summary>
        /// Passes straight through to curKey's brush, so it also needs curKey to be set.
        /// </summary>
        public System.Windows.Media.SolidColorBrush CustomColor
        {

            get { return Instance.curKey.CustomColor; }
            set { Instance.curKey.CustomColor = value; }
        }

        /// <summary>
        /// Raises a change notification on every set, even when the value is unchanged.
        /// </summary>
        public bool IsEntireSelected
        {
            get
            {
                return _IsEntireSelected;
            }
            set
            {
                _IsEntireSelected = value;
                NotifyPropertyChanged("IsEntireSelected");
            }
        }

        public bool IsEntireTipShow
        {
            get { return _IsEntireTipShow; }
            set { _IsEntireTipShow = value; NotifyPropertyChanged("IsEntireTipShow"); }
        }

        /// <summary>
        /// Chooses by the last character of RomVer: "0" places Fn at left 481 and any other
        /// character places it at left 528. AltMargin takes the other margin, so the two keys swap
        /// places. RomVer must be non-empty, since Substring with a start of -1 throws.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                string tempStr = NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1);
                if (tempStr == "0")
                {
                    return locationA;
                }
                else
                {
                    return locationB;
                }

            }
        }

        public Thickness AltMargin
        {
            get
            {
                string tempStr = NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1);
                if (tempStr == "0")
                {
                    return locationB;
                }
                else
                {
                    return locationA;
                }

            }
        }


        #endregion
        #region 命令
        /// <summary>
        /// The grid passed in must hold only MixEnterButton children, because the foreach casts
        /// each child and throws on any other. Grid keys go to meb[ColNum, RowNum], and a button
        /// with IsEntireButton goes to enb; if several have that flag, the last one wins.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            // A fresh array on each load, so buttons from an earlier load are dropped.
            meb = new MixEnterButton[15, 5];

            foreach (MixEnterButton key in (parameter as Grid).Children)
            {
                if (!key.IsEntireButton)
                {
                    meb[key.ColNum, key.RowNum] = key;
                }
                else
                {
                    enb = key;
                }
            }


            // With no model loaded yet, the buttons keep their own defaults.
            if (null != NavigationViewModel.Instance.mixEnter)
            {
                ReloadAllKeys();
            }

            // Runs the OPEN case, which sets IsEnabled.
            PageCmd.Execute("OPEN");

        }

        /// <summary>
        /// Returns the page to a neutral state: no selected key, no sub-page, selector hidden and
        /// no program flags. It also runs for SUB_CLOSE_OVER with a null parameter, which it does
        /// not read. ProgFlagClear reads meb, so a load must have run first.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (null != curKey)
            {
                curKey.IsSelected = false;
            }

            if (null != CurPage)
            {
                CurPage = null;
            }

            if (Visibility.Visible == SelectorVisible)
            {
                SelectorVisible = Visibility.Hidden;
            }


            ProgFlagClear();

        }





        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The string parameter is matched to MixEnterPageCmd ignoring case; an unknown name makes
        /// Enum.Parse throw ArgumentException.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            MixEnterPageCmd cmd = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MixEnterPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                // LOCK and RESET act on curKeyColNum and curKeyRowNum, then run SELECTOR_RETURN
                // through PageCmd to hide the panel and clear the selection.
                case MixEnterPageCmd.LOCK:
                    {
                        ME_Lock(curKeyColNum, curKeyRowNum);
                        PageCmd.Execute("SELECTOR_RETURN");
                    }
                    break;

                // Hides the panel and deselects, but curKey and its coordinates stay set, so later
                // reads of IsCustomRGB or CustomColor still go to that key.
                case MixEnterPageCmd.SELECTOR_RETURN:
                    CloseSelectorPanel();

                    if (null != curKey)
                    {
                        curKey.IsSelected = false;
                    }
                    break;



                case MixEnterPageCmd.RESET:
                    {
                        ME_Reset(curKeyColNum, curKeyRowNum);
                        PageCmd.Execute("SELECTOR_RETURN");
                    }
                    break;
                // SINGLE, AREA and PROG switch the frame to a sub-page and hide the panel but keep
                // curKey selected, so the sub-page acts on that key; ME_SingleViewModel deselects
                // it when it saves or closes.
                case MixEnterPageCmd.SINGLE:
                    CurPage = new Uri("/Keyboard/IFD68/ME_Single.xaml", UriKind.Relative);
                    CloseSelectorPanel();


                    break;
                case MixEnterPageCmd.AREA:
                    CurPage = new Uri("/Keyboard/IFD68/ME_Area.xaml", UriKind.Relative);
                    CloseSelectorPanel();


                    break;
                // Laser and ripple need no sub-page: the mode is saved at once, then the key is
                // deselected and redrawn from the model so it shows the saved mode.
                case MixEnterPageCmd.LAZER:
                case MixEnterPageCmd.RIPPLE:
                    {
                        if (MixEnterPageCmd.LAZER == cmd)
                        {
                            ME_Save(MixEnterButton.ME_MODE.LAZER);
                        }
                        else
                        {
                            ME_Save(MixEnterButton.ME_MODE.RIPPLE);
                        }

                        if (null != MixEnterViewModel.Instance.curKey)
                        {
                            MixEnterViewModel.Instance.curKey.IsSelected = false;
                            MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                        }

                        CloseSelectorPanel();
                    }
                    break;

                case MixEnterPageCmd.PROG:
                    CurPage = new Uri("/Keyboard/IFD68/MP/ME_Custom.xaml", UriKind.Relative);
                    CloseSelectorPanel();
                    break;
                // SUB_CLOSE does nothing, while SUB_CLOSE_OVER runs the full unload cleanup.
                case MixEnterPageCmd.SUB_CLOSE:
                    break;
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    UnloadedCmd_Execute(null);

                    break;
            }
        }
        #endregion

        #region Key
        private RelayCommand _KeyCmd;
        public RelayCommand KeyCmd
        {
            get { return _KeyCmd; }
            set { _KeyCmd = value; }
        }


        /// <summary>
        /// Buttons in any other style ignore the click. Before curKey moves on, the old key's
        /// IsCustomRGB and CustomColor bindings are cleared and their current values are set
        /// locally, so the old key keeps showing its colour once its bindings are gone.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if ((parameter as MixEnterButton).CurStyle == MixEnterButtonStyle.Common)
            {
                if (null != curKey)
                {
                    // The IsCustomRGB and CustomColor properties read curKey, which is still the
                    // previous key at this point; this is why the values are read before
                    // curKey is reassigned.
                    bool prevCustomRGB = Convert.ToBoolean(IsCustomRGB);
                    System.Windows.Media.SolidColorBrush prevCustomColor = CustomColor;

                    BindingOperations.ClearBinding(curKey, MixEnterButton.IsCustomRGBProperty);
                    curKey.IsCustomRGB = prevCustomRGB;

                    BindingOperations.ClearBinding(curKey, MixEnterButton.CustomColorProperty);
                    curKey.CustomColor = prevCustomColor;
                }

                curKey = parameter as MixEnterButton;

                // The whole-board button gets the 255,255 sentinel, which ReloadKey, ME_Reset and
                // ME_Save's record treat as the whole board.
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




                OpenSelectorPanel();
            }
        }


        /// <summary>
        /// Sets the value only when it differs, so a repeated open raises no extra change
        /// notification.
        /// </summary>
        private void OpenSelectorPanel()
        {
            if (Visibility.Visible != SelectorVisible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        /// <summary>
        /// The same guard as OpenSelectorPanel, for hiding.
        /// </summary>
        private void CloseSelectorPanel()
        {
            if (Visibility.Visible == SelectorVisible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Clears IsKeyDown on every grid button that is present; enb is not touched.
        /// </summary>
        public void KeyDownClear()
        {
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    if (null != meb[i, j])
                    {
                        meb[i, j].IsKeyDown = false;
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Visits all 75 cells, with empty ones skipped inside ReloadKey, then the whole-board
        /// button through 255,255.
        /// </summary>
        private void ReloadAllKeys()
        {
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    ReloadKey(i, j);
                }
            }

            ReloadKey(255, 255);
        }



        /// <summary>
        /// Copies one key's state from the model to its button. The model stores flags as bytes,
        /// and only 1 or 0 changes IsLocked or IsCustomRGB, so any other byte leaves the button's
        /// flag as it was. The colour is rebuilt from r, g and b, and mode is cast to ME_MODE.
        /// Nothing happens when the button or the model is missing.
        /// </summary>
        public void ReloadKey(int curCol, int curRow)
        {
            if ((255 == curCol) && (255 == curRow))
            {
                if ((null != enb) && (null != NavigationViewModel.Instance.mixEnter))
                {

                    if (1 == NavigationViewModel.Instance.mixEnter.entireCustomRGB)
                    {
                        enb.IsCustomRGB = true;
                    }
                    else if (0 == NavigationViewModel.Instance.mixEnter.entireCustomRGB)
                    {
                        enb.IsCustomRGB = false;
                    }


                    enb.CustomColor = new System.Windows.Media.SolidColorBrush(
                            System.Windows.Media.Color.FromRgb(
                                NavigationViewModel.Instance.mixEnter.entireR,
                                NavigationViewModel.Instance.mixEnter.entireG,
                                NavigationViewModel.Instance.mixEnter.entireB
                                )
                            );

                    enb.Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.entireMode;

                }
            }
            else if (null != meb[curCol, curRow] && (null != NavigationViewModel.Instance.mixEnter))
            {

                if (1 == NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked)
                {
                    meb[curCol, curRow].IsLocked = true;
                }
                else if (0 == NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked)
                {
                    meb[curCol, curRow].IsLocked = false;
                }

                if (1 == NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB)
                {
                    meb[curCol, curRow].IsCustomRGB = true;
                }
                else if (0 == NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB)
                {
                    meb[curCol, curRow].IsCustomRGB = false;
                }

                meb[curCol, curRow].CustomColor =
                    new System.Windows.Media.SolidColorBrush(
                        System.Windows.Media.Color.FromRgb(
                            NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r,
                            NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g,
                            NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b
                            )
                    );

                meb[curCol, curRow].Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode;

            }
        }

        #region Lock
        /// <summary>
        /// Toggles the lock byte between 0 and 1 in both the model and the button, then queues one
        /// record. With a lock byte other than 0 or 1 neither branch runs, and the current byte is
        /// sent unchanged. With conn_index -1 nothing changes.
        /// </summary>
        private void ME_Lock(byte colNum, byte rowNum)
        {
            if (-1 != NavigationViewModel.Instance.conn_index)
            {
                // EnabledLevel drops by one for each record queued here, in ME_Reset and in
                // ME_Save.
                MainWindowViewModel.Instance.EnabledLevel--;

                if (1 == NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].locked)
                {
                    NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].locked = 0;
                    meb[colNum, rowNum].IsLocked = false;
                }
                else if (0 == NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].locked)
                {
                    NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].locked = 1;
                    meb[colNum, rowNum].IsLocked = true;
                }

                // Record layout shared with reset and save: bytes 0 and 1 are 8 and 9, and byte 2
                // is 0 here, 1 in reset and 0 in save. Bytes 5 and 6 hold column and row, and byte
                // 7 holds the new lock byte.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = colNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = rowNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] =
                    NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].locked;

                // writeAddr advances one slot and wraps at 512, so slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

        }
        #endregion

        #region 恢复出厂
        /// <summary>
        /// Returns the target to defaults: mode SINGLE, custom colour off and colour 255,0,255. A
        /// grid key is also unlocked and gets a fresh ME_Custom with rollDelay 200, which discards
        /// its recorded program.
        /// </summary>
        private void ME_Reset(byte colNum, byte rowNum)
        {
            // As in lock and save, with conn_index -1 nothing changes and nothing is queued.
            if (-1 == NavigationViewModel.Instance.conn_index) return;
            MainWindowViewModel.Instance.EnabledLevel--;
            ushort allStep;

            if ((255 == colNum) && (255 == rowNum))
            {
                NavigationViewModel.Instance.mixEnter.entireMode = (byte)MixEnterButton.ME_MODE.SINGLE;
                NavigationViewModel.Instance.mixEnter.entireCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.entireR = (byte)255;
                NavigationViewModel.Instance.mixEnter.entireG = (byte)0;
                NavigationViewModel.Instance.mixEnter.entireB = (byte)255;
            }
            else
            {
                NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].mode = (byte)MixEnterButton.ME_MODE.SINGLE;
                NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].isCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].r = (byte)255;
                NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].g = (byte)0;
                NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].b = (byte)255;

                NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].custom = new ME_Custom();
                NavigationViewModel.Instance.mixEnter.key[colNum, rowNum].custom.rollDelay = 200;

            }

            // Recomputed after the reset so a key leaving custom mode no longer counts. The total
            // is written low byte first; for example, 300 gives 44 in byte 3 and 1 in byte 4.
            allStep = GetAllStep();

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = colNum;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = rowNum;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;


            // Redraws the reset key, or the whole-board button when the position is 255,255.
            ReloadKey(colNum, rowNum);
        }

        #endregion

        #region 获取所有单独剧本的剧本总数
        /// <summary>
        /// Sums custom.step over every grid key whose mode is CUSTOM; for example, two custom keys
        /// with 3 and 5 steps give 8. Keys in other modes add nothing even if they hold a program.
        /// The sum is also stored in mixEnter.allStep, and each key in CUSTOM mode needs a non-null
        /// custom.
        /// </summary>
        public ushort GetAllStep()
        {
            ushort allStep = 0;

            for (int j = 0; j < 5; j++)
            {
                for (int i = 0; i < 15; i++)
                {
                    if (MixEnterButton.ME_MODE.CUSTOM == (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[i, j].mode)
                    {
                        allStep += NavigationViewModel.Instance.mixEnter.key[i, j].custom.step;
                    }
                }
            }

            NavigationViewModel.Instance.mixEnter.allStep = allStep;

            return allStep;
        }
        #endregion

        #region 标志
        #region ProgFlagClear
        /// <summary>
        /// Hides the program flag on every grid button that is present.
        /// </summary>
        public void ProgFlagClear()
        {
            for (int j = 0; j < 5; j++)
            {
                for (int i = 0; i < 15; i++)
                {
                    if (null != meb[i, j])
                    {
                        meb[i, j].ProgFlagVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the flag on the key named by each of the first mecKey.step entries of its col and
        /// row arrays; a key used by several steps is simply set again.
        /// </summary>
        public void ProgFlagInit(ME_Custom mecKey)
        {
            for (int stepCount = 0; stepCount < mecKey.step; stepCount++)
            {
                int colNum = mecKey.col[stepCount];
                int rowNum = mecKey.row[stepCount];

                if (null != meb[colNum, rowNum])
                {
                    meb[colNum, rowNum].ProgFlagVisible = true;
                }
            }
        }
        #endregion
        #endregion

        #region 保存基础编程
        /// <summary>
        /// NavigationViewModel.MixEnterEntire decides whether the model's whole-board fields or the
        /// per-key fields are written, while the record's position bytes come from curKeyColNum and
        /// curKeyRowNum. Mode, flag and colour are read from curKey through IsCustomRGB and
        /// CustomColor, so curKey must be set. With conn_index -1 nothing changes and nothing is
        /// queued.
        /// </summary>
        public void ME_Save(MixEnterButton.ME_MODE mode)
        {

            if (-1 != NavigationViewModel.Instance.conn_index)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                ushort allStep;





                if (NavigationViewModel.Instance.MixEnterEntire)
                {
                    NavigationViewModel.Instance.mixEnter.entireMode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.entireCustomRGB = Instance.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.entireR = Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.entireG = Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.entireB = Instance.CustomColor.Color.B;
                }
                else
                {
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].mode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].isCustomRGB = Instance.IsCustomRGB;

                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].r = Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].g = Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].b = Instance.CustomColor.Color.B;

                }

                // The step total is taken after the mode is written, so changing a key into or
                // out of custom mode is reflected in this command.
                allStep = Instance.GetAllStep();

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;



                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);

                // For the whole board the position bytes carry the 255,255 sentinel and the lock
                // byte is 0.
                if ((255 != curKeyColNum) || (255 != curKeyRowNum))
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = Instance.curKeyColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = Instance.curKeyRowNum;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].locked;
                }
                else
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = Instance.curKeyColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = Instance.curKeyRowNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = 0;
                }

                // Bytes 8 to 12 carry the mode, the 0/1 custom flag and the R, G and B of curKey's
                // colour.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = CustomColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = CustomColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = CustomColor.Color.B;


                // The same 512-slot wrap as in lock and reset.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
