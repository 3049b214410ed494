/*
 * Holds the state of a lighting editor. That state is a grid of 14 by 5 key buttons plus one
 * whole-board button, the picked key, and the visibility of the selector and tips. A key click
 * picks a key, with 255,255 marking the whole board. Page commands then save, reset or lock it.
 * Each of these edits the shared model in NavigationViewModel.Instance.mixEnter and, when a device
 * is connected, queues one packet in that device's 512-slot send ring. ReloadKey copies the model
 * back onto the buttons. LoadedCmd must run first because it fills the grid that the other methods
 * index.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using RenraDex.UserControl;
using Helpers;

namespace RenraDex.Keyboard.GD64SE
{
    public class MixEnterViewModel : ViewModelBase
    {
        private static MixEnterViewModel vInstance;
        private RelayCommand rcRecUpDown;
        private RelayCommand rcKeyUpDown;
        /// <summary>
        /// Starts hidden; KeyCmd shows it when a key is picked and EffectBtnReturn hides it again.
        /// </summary>
        Visibility selectorVisible = Visibility.Hidden;
        Thickness selectorLocation;
        /// <summary>
        /// True only while the whole-board button is the picked key.
        /// </summary>
        bool isEntireSelected;
        bool isEntireTipShow;

        /// <summary>
        /// Created on first read and replaceable through the setter; ME_SingleViewModel and the
        /// save path reach this view model only through here.
        /// </summary>
        public static MixEnterViewModel Instance
        {
            get
            {
                if (vInstance == null)
                    vInstance = new MixEnterViewModel();
                return MixEnterViewModel.vInstance;
            }
            set
            {
                MixEnterViewModel.vInstance = value;
            }
        }
        /// <summary>
        /// All three commands are built here, so they exist before any view binds to them.
        /// </summary>
        public MixEnterViewModel()
        {
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            RecUpDown = new RelayCommand(RecUpDown_Execute);
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }
        public RelayCommand RecUpDown
        {
            get { return rcRecUpDown; }
            set { rcRecUpDown = value; }
        }
        /// <summary>
        /// Acts only while the whole board is being edited (MixEnterEntire). A parameter that
        /// prints as "0" shows the whole-board tip, and any other value hides it. For example, "0"
        /// then "1" shows the tip, then hides it.
        /// </summary>
        public void RecUpDown_Execute(object parameter)
        {
            if (NavigationViewModel.Instance.MixEnterEntire)
            {
                if ((parameter.ToString()) == "0")
                {
                    IsEntireTipShow = true;
                }
                else
                {
                    IsEntireTipShow = false;
                }
            }
        }
        public RelayCommand KeyUpDown
        {
            get { return rcKeyUpDown; }
            set { rcKeyUpDown = value; }
        }
        /// <summary>
        /// The parameter is a comma list "state,row,col"; for example, "1,2,10" gives state 1, row
        /// 2 and column 10. With a hook present, the event is recorded in the hook's ring.
        /// Otherwise, on the custom page, the first field shows or hides that page's tip, as
        /// RecUpDown does for the board.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            Hook hook = null;
            if (ME_CustomViewModel.Instance.hook != null)
                hook = ME_CustomViewModel.Instance.hook;
            string[] str;
            str = parameter.ToString().Split(',');
            if (hook != null)
            {
                byte state = Convert.ToByte(str[0]);
                byte row = Convert.ToByte(str[1]);
                byte col = Convert.ToByte(str[2]);
                // All fields of one entry go into the slot at writeAddr: type 0, the delay read
                // from progTim cast to fit the ushort field, then state, row and col.
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = (ushort)hook.progTim.GetDelay();
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col;
                // Advancing, then taking the remainder, wraps the position: if MAX_PROG_STEP were
                // 100, slot 99 would be followed by slot 0.
                hook.clickKeyboardFIFO.writeAddr++;
                hook.clickKeyboardFIFO.writeAddr %= (hook.MAX_PROG_STEP);
            } 
            else if(CurPage == new Uri("UserControl/GD64SE_ME_Custom.xaml", UriKind.Relative))
            { 
                if (str[0] == "0")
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
        /// Passes through to devCfg. A write that changes the value also increments newTaskID once,
        /// while writing the same value leaves both untouched.
        /// </summary>
        public ushort MixEnterArgbSpeed
        {
            get { return NavigationViewModel.Instance.devCfg.meArgbSpeed; }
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
        /// Same pattern as MixEnterArgbSpeed, for meSpreadSpeed.
        /// </summary>
        public ushort MixEnterSpreadSpeed
        {
            get { return NavigationViewModel.Instance.devCfg.meSpreadSpeed; }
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
        /// Raises a change notice on every set, even when the value repeats.
        /// </summary>
        public Thickness SelectorLocation
        {
            get { return selectorLocation; }
            set 
            { 
                this.selectorLocation = value;
                OnPropertyChanged("SelectorLocation");
            }
        }
        /// <summary>
        /// Every set raises a notice; LocateKeyCursor and EffectBtnReturn check the current value
        /// first, so they only write when it changes.
        /// </summary>
        public Visibility SelectorVisible
        {
            get { return selectorVisible; }
            set
            {
                this.selectorVisible = value;
                OnPropertyChanged("SelectorVisible");
            }
        } 
        /// <summary>
        /// Byte view of the picked key's flag, matching the model's byte fields: true reads as 1
        /// and false as 0, and writing any nonzero byte sets true. Reads and writes go through
        /// curKey, so a key must have been picked first.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return Convert.ToByte(Instance.curKey.IsCustomRGB); }
            set { Instance.curKey.IsCustomRGB = Convert.ToBoolean(value); }
        }
        /// <summary>
        /// Reads and writes the picked key's brush directly; ME_Save takes the red, green and blue
        /// bytes for the model and the packet from it.
        /// </summary>
        public SolidColorBrush CustomColor
        {
            get { return Instance.curKey.CustomColor; }
            set { Instance.curKey.CustomColor = value; }
        }
        /// <summary>
        /// Plain notifying property; KeyCmd sets it on each pick.
        /// </summary>
        public bool IsEntireSelected
        {
            get { return isEntireSelected; }
            set
            {
                isEntireSelected = value;
                OnPropertyChanged("IsEntireSelected");
            }
        }
        /// <summary>
        /// Plain notifying property driven by RecUpDown.
        /// </summary>
        public bool IsEntireTipShow
        {
            get { return isEntireTipShow; }
            set 
            { 
                this.isEntireTipShow = value;
                OnPropertyChanged("IsEntireTipShow");
            }
        }
        /// <summary>
        /// Key buttons indexed [column, row], 14 columns by 5 rows; cells with no button stay null,
        /// and the loops over the grid skip them.
        /// </summary>
        public MixEnterButton[, ] meb;
        /// <summary>
        /// The single whole-board button, addressed elsewhere as column 255, row 255.
        /// </summary>
        public MixEnterButton enb;
        public MixEnterButton curKey;
        /// <summary>
        /// Indices of the picked key, or 255 and 255 while the whole-board button is picked;
        /// ME_Save and the RESET and LOCK commands use them.
        /// </summary>
        public byte curKeyRowNum;
        public byte curKeyColNum;
        RelayCommand rcKeyCmd;
        /// <summary>
        /// The two fixed positions that FnMargin and AltMargin swap between.
        /// </summary>
        Thickness fnMargin = new Thickness() { Left = 481, Top = 182 };
        Thickness altMargin = new Thickness() {Left = 528, Top = 182 };
        public Thickness FnMargin
        {
            // If RomVer ends in "0", Fn gets (481,182) and Alt gets (528,182). Any other last
            // character swaps them; for example, a RomVer ending in "1" puts Fn at Left 528.
            get
            {
                if(NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "0")
                    return fnMargin;
                else
                    return altMargin;
            }
        }
        public Thickness AltMargin
        {
            get
            {
                // Mirror of FnMargin, so the two never return the same position.
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "0")
                    return altMargin;
                else
                    return fnMargin;
            }
 
        }
        /// <summary>
        /// The parameter must be the Grid holding the buttons, and foreach casts each child to
        /// MixEnterButton. Each button goes to the cell named by its ColNum and RowNum, while the
        /// flagged whole-board button goes to enb instead.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            // A new array on each load, so buttons from an earlier load are dropped before the new
            // ones are placed.
            meb = new MixEnterButton[14, 5];
            foreach (MixEnterButton obj in (parameter as Grid).Children)
            {
                if (!obj.IsEntireButton)
                    meb[obj.ColNum, obj.RowNum] = obj;
                else
                    enb = obj;
            }
            // With no model yet, the buttons keep their own values until a later ReloadKey.
            if (NavigationViewModel.Instance.mixEnter != null)
                InitMixEnterKeys();
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Leaves the page clean for the next load: it deselects the key, clears the subpage, hides
        /// the selector and removes the programming flags. SUB_CLOSE_OVER reuses it.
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
        /// <summary>
        /// Parses the command name ignoring case. LAZER and RIPPLE save the picked key or the whole
        /// board in that mode. SINGLE, AREA and PROG switch the subpage held in CurPage and hide
        /// the selector.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            MixEnterPageCmd cmd;
            cmd = (MixEnterPageCmd)System.Enum.Parse(typeof(MixEnterPageCmd), parameter as string, true);
            switch (cmd)
            {
                case MixEnterPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixEnterPageCmd.LAZER:
                case MixEnterPageCmd.RIPPLE:
                    {
                        if (cmd == MixEnterPageCmd.LAZER)
                            ME_Save(MixEnterButton.ME_MODE.LAZER);
                        else
                            ME_Save(MixEnterButton.ME_MODE.RIPPLE);
                        // The reload shows on the button what ME_Save stored; it still runs when
                        // no device is connected and nothing was stored.
                        if (Instance.curKey != null)
                        {
                            Instance.curKey.IsSelected = false;
                            Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                        }
                        EffectBtnReturn();
                    }
                    break;
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    UnloadedCmd_Execute(null);
                    break;
                case MixEnterPageCmd.RESET:
                    // Reset and Lock use whatever key was last picked; Lock does nothing
                    // when the whole board is selected.
                    ResetBtn(curKeyColNum, curKeyRowNum);
                    // After the change, SELECTOR_RETURN is requested to hide the selector and
                    // deselect the key.
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.LOCK:
                    LockBtn(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.SELECTOR_RETURN:
                    {
                        EffectBtnReturn();
                        if (curKey != null)
                            curKey.IsSelected = false;
                    }
                    break;
                case MixEnterPageCmd.SINGLE:
                    // Opening a subpage keeps the picked key, whose indices the subpage's save
                    // passes on to ME_Save.
                    CurPage = new Uri("UserControl/GD64SE_ME_Single.xaml", UriKind.Relative);
                    EffectBtnReturn();
                    break;
                case MixEnterPageCmd.AREA:
                    CurPage = new Uri("UserControl/GD64SE_ME_Area.xaml", UriKind.Relative);
                    EffectBtnReturn();
                    break;
                case MixEnterPageCmd.PROG:
                    CurPage = new Uri("UserControl/GD64SE_ME_Custom.xaml", UriKind.Relative);
                    EffectBtnReturn();
                    break;
            }
        }
        public RelayCommand KeyCmd
        {
            get { return rcKeyCmd; }
            set { rcKeyCmd = value; }
        }
        /// <summary>
        /// Only buttons in the Common style can be picked. Before curKey moves, the old key's
        /// IsCustomRGB and CustomColor are read through this view model. Their bindings are then
        /// cleared, and the values are written back as local values. Reading first matters because
        /// clearing a binding drops the bound value. The getters also read curKey, so this must run
        /// before curKey changes.
        /// </summary>
        public void KeyCmd_Execute(object parameter)
        {
            if ((parameter as MixEnterButton).CurStyle == MixEnterButtonStyle.Common)
            { 
                if(curKey != null)
                {
                    bool curCustomRGB = Convert.ToBoolean(IsCustomRGB);
                    BindingOperations.ClearBinding(curKey, MixEnterButton.IsCustomRGBProperty);
                    curKey.IsCustomRGB = curCustomRGB;
                    BindingOperations.ClearBinding(curKey, MixEnterButton.CustomColorProperty);
                    curKey.CustomColor = CustomColor;
                }
                curKey = parameter as MixEnterButton;
                // The whole-board button has no grid cell, so 255 in both indices marks it;
                // ReloadKey, LockBtn and ME_Save test for that pair.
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

                LocateKeyCursor();
            }
        }
        /// <summary>
        /// Writes only when hidden, so no change notice is raised while the selector is already
        /// shown.
        /// </summary>
        void LocateKeyCursor()
        {
            if (SelectorVisible != Visibility.Visible)
                SelectorVisible = Visibility.Visible;
        }
        void EffectBtnReturn()
        {
            if (SelectorVisible == Visibility.Visible)
                SelectorVisible = Visibility.Hidden;
        }

        /// <summary>
        /// Clears IsKeyDown on every grid button; the whole-board button is not touched.
        /// </summary>
        public void KeyDownClear()
        {
            for (int i = 0; i < 14; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    if (meb[i, j] != null)
                        meb[i, j].IsKeyDown = false;
                }
            }
        }


        /// <summary>
        /// Rows in the outer loop and columns in the inner loop, then the whole-board button last
        /// through the 255 pair.
        /// </summary>
        void InitMixEnterKeys()
        {
            for (int j = 0; j < 5; j++)
            {
                for (int k = 0; k < 14; k++)
                {
                    ReloadKey(k, j);
                }
            }
            ReloadKey(255, 255);
        }
        /// <summary>
        /// Copies one key's stored settings onto its button. A locked or custom-RGB byte other than
        /// 0 or 1 leaves that button flag as it was. The colour is built from the stored r, g and
        /// b, and the mode is cast straight to ME_MODE.
        /// </summary>
        public void ReloadKey(int curCol, int curRow)
        {
            // The 255 pair is tested before meb is indexed, because meb has no such cell.
            if (curCol == 255 && curRow == 255)
            {
                if (enb != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 1)
                        enb.IsCustomRGB = true;
                    else if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 0)
                        enb.IsCustomRGB = false;
                    enb.CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.entireR, NavigationViewModel.Instance.mixEnter.entireG, NavigationViewModel.Instance.mixEnter.entireB));
                    enb.Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.entireMode;
                }
            }
            else
            {
                // The model's key array and meb share [column, row] order.
                if (meb[curCol, curRow] != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 1)
                        meb[curCol, curRow].IsLocked = true;
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 0)
                        meb[curCol, curRow].IsLocked = false;
                    if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 1)
                        meb[curCol, curRow].IsCustomRGB = true;
                    else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 0)
                        meb[curCol, curRow].IsCustomRGB = false;
                    meb[curCol, curRow].CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b));
                    meb[curCol, curRow].Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode;

                }
            }
        }
         
        /// <summary>
        /// Toggles the lock of key (a, b) in both the model and its button, then queues one packet.
        /// Bytes 0 and 1 are fixed, byte 2 is 0, bytes 5 and 6 hold the column and row, and byte 7
        /// holds the new lock value. A stored lock byte other than 0 or 1 is left as is and sent
        /// unchanged. Bytes 3 and 4 are not written here.
        /// </summary>
        void LockBtn(byte a, byte b)
        {
            // With no connected device (index -1) or the whole board selected, nothing changes
            // and nothing is queued.
            if (NavigationViewModel.Instance.conn_index == -1 || (a == 255 && b == 255))
                return;
            // Lowered once for each queued command, as in ResetBtn and ME_Save.
            MainWindowViewModel.Instance.EnabledLevel--;
            if (NavigationViewModel.Instance.mixEnter.key[a, b].locked == 1)
            {
                NavigationViewModel.Instance.mixEnter.key[a, b].locked = 0;
                meb[a, b].IsLocked = false;
            }
            else if (NavigationViewModel.Instance.mixEnter.key[a, b].locked == 0)
            {
                NavigationViewModel.Instance.mixEnter.key[a, b].locked = 1;
                meb[a, b].IsLocked = true;
            }
            // Every field is written at the current writeAddr, so one packet fills a single slot
            // before the position moves on.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = a;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = b;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[a, b].locked;
            // The send ring has 512 slots, so slot 511 is followed by slot 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        /// <summary>
        /// Restores defaults for key (a, b) or, for (255, 255), the whole board: mode 1, no custom
        /// RGB and colour 255,0,255. A single key is also unlocked and gets a new ME_Custom with
        /// rollDelay 200. Byte 2 of the packet is 1 here, where save and lock write 0.
        /// </summary>
        void ResetBtn(byte a, byte b)
        {
            // As in lock and save, with conn_index -1 nothing changes and nothing is queued.
            if (NavigationViewModel.Instance.conn_index == -1) return;
            MainWindowViewModel.Instance.EnabledLevel--;
            ushort allStep;
            if (a == 255 && b == 255)
            {
                NavigationViewModel.Instance.mixEnter.entireMode = 1;
                NavigationViewModel.Instance.mixEnter.entireCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.entireR = 255;
                NavigationViewModel.Instance.mixEnter.entireG = 0;
                NavigationViewModel.Instance.mixEnter.entireB = 255;
            }
            else
            {
                NavigationViewModel.Instance.mixEnter.key[a, b].mode = 1;
                NavigationViewModel.Instance.mixEnter.key[a, b].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[a, b].isCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.key[a, b].r = 255;
                NavigationViewModel.Instance.mixEnter.key[a, b].g = 0;
                NavigationViewModel.Instance.mixEnter.key[a, b].b = 255;
                // The new ME_Custom replaces the key's programmed steps. With mode now 1, the
                // total below no longer counts this key either way.
                NavigationViewModel.Instance.mixEnter.key[a, b].custom = new ME_Custom();
                NavigationViewModel.Instance.mixEnter.key[a, b].custom.rollDelay = 200;
            }
            allStep = GetAllStep();
            // The step total goes into bytes 3 and 4 low byte first: 300 becomes 44, then 1.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(allStep);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = a;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = b;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            // Pushes the restored values onto the key's button, or onto the whole-board button for
            // (255, 255).
            ReloadKey(a, b);
        }
        /// <summary>
        /// Sums custom.step over keys whose mode is 5; for example, two such keys with 3 and 4
        /// steps give 7. Keys in other modes add nothing, even if they hold steps.
        /// </summary>
        public ushort GetAllStep()
        {
            ushort Step = 0;
            for (int j = 0; j < 5; j++)
            {
                for (int k = 0; k < 14; k++)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[k, j].mode == 5)
                        Step += NavigationViewModel.Instance.mixEnter.key[k, j].custom.step;
                }
            }
            // Kept in the model as well as returned, so allStep is refreshed on each save and
            // reset.
            NavigationViewModel.Instance.mixEnter.allStep = Step;
            return Step;
        }

        /// <summary>
        /// Hides the programming flag on every grid button; the whole-board button is not touched.
        /// </summary>
        public void ProgFlagClear()
        {
            for (int j = 0; j < 5; j++)
            {
                for (int k = 0; k < 14; k++)
                {
                    if (meb[k, j] != null)
                        meb[k, j].ProgFlagVisible = false;
                }
            }
        }
        /// <summary>
        /// Shows the flag on each key named by the first step entries of col and row. For example,
        /// step 2 with col {3, 7} and row {1, 1} marks (3,1) and (7,1). It needs the grid that
        /// LoadedCmd builds.
        /// </summary>
        public void ProgFlagInit(ME_Custom mecKey)
        {
            for (int k = 0; k < mecKey.step; k++)
            {
                int col = mecKey.col[k];
                int row = mecKey.row[k];
                if (meb[col, row] != null)
                    meb[col, row].ProgFlagVisible = true;
            }
        }
        /// <summary>
        /// Stores the current mode, custom-RGB flag and colour in the model, for the whole board
        /// when MixEnterEntire is set and otherwise for the picked key, then queues one packet.
        /// Bytes 0 and 1 are fixed and byte 2 is 0. Bytes 3 and 4 hold the step total low byte
        /// first, and bytes 5 to 7 hold the key and its lock. Byte 8 holds the mode, byte 9 the
        /// custom-RGB flag, and bytes 10 to 12 red, green and blue.
        /// </summary>
        public void ME_Save(MixEnterButton.ME_MODE mode)
        {
            if (NavigationViewModel.Instance.conn_index == -1)
                return;

            ushort allStep;
            // Lowered only after the connection check, so a save with no device leaves it
            // unchanged.
            MainWindowViewModel.Instance.EnabledLevel--;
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
            // The total is taken after the mode changes, so a key that just switched to or from
            // mode 5 is counted the new way.
            allStep = Instance.GetAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(allStep);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
            // For the whole board, bytes 5 and 6 carry the 255 marker, as in ResetBtn; byte 7
            // is not written.
            if (curKeyColNum != 255 || curKeyRowNum != 255)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = Instance.curKeyColNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = Instance.curKeyRowNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].locked;
            }
            else
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = 255;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = 255;
            }
            // Bytes 8 to 12 come from the editor's current values, the same ones just stored in
            // the model above.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = IsCustomRGB;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = CustomColor.Color.R;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = CustomColor.Color.G;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = CustomColor.Color.B;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
    }
}
