/*
 * Drives the mix-enter lighting page for a 17-column by 6-row grid of keys plus one button that
 * stands for the whole board. On load it collects the page's buttons into a grid indexed by column
 * and row, then paints each one from the shared mixEnter configuration held by
 * NavigationViewModel. Clicking a key makes it the current key and shows the effect selector. Page
 * commands then lock, reset or save that key; each of these edits the shared configuration,
 * appends one packet to the send ring of the fastConnList entry at conn_index, and redraws the
 * key. Key up and down events are either recorded into the custom page's hook FIFO or used to
 * toggle a tip.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK87
{
    public class MixEnterViewModel : ViewModelBase
    {
        #region Singleton 单例模式
        private static MixEnterViewModel instance = null;
        /// <summary>
        /// 单例入口
        /// </summary>
        public static MixEnterViewModel Instance
        {
            get
            {
                // The instance is created on first read. A value assigned through the setter
                // replaces it, and assigning null makes the next read build a new one.
                if (instance == null)
                    instance = new MixEnterViewModel();
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        #endregion
        #region Constructor
        public MixEnterViewModel()
        {
            // Each instance builds its own commands, so replacing Instance also gives bindings a
            // new set of commands.
            KeyCmd = new RelayCommand(KeyCmd_Execute);
            RecUpDown = new RelayCommand(RecUpDown_Execute);
            KeyUpDown = new RelayCommand(KeyUpDown_Execute);
        }
        #endregion

        #region Upload Sequence
        public RelayCommand RecUpDown { get; set; }
        /// <summary>
        /// Reacts only while NavigationViewModel.MixEnterEntire is set. A parameter of "0" shows
        /// the whole-board tip and any other text hides it; with the flag clear, the tip keeps its
        /// current state.
        /// </summary>
        public void RecUpDown_Execute(object parameter)
        {
            if (NavigationViewModel.Instance.MixEnterEntire)
            {
                if (parameter.ToString() == "0")
                    IsEntireTipShow = true;
                else
                    IsEntireTipShow = false;
            }
        }


        public RelayCommand KeyUpDown { get; set; }
        /// <summary>
        /// Takes a parameter of the form "isDown,row,col", for example "1,3,10" for state 1 at row
        /// 3, column 10. When ME_CustomViewModel holds a hook, the event is recorded as a program
        /// step. Otherwise it only drives the custom page's tip.
        /// </summary>
        public void KeyUpDown_Execute(object parameter)
        {
            Hook h = null;
            if (ME_CustomViewModel.Instance.hook != null)
            {
                h = ME_CustomViewModel.Instance.hook;
            }
            // The split happens before the hook check. Without a hook only strs[0] is read, so a
            // single-field parameter works on that path.
            string[] strs = parameter.ToString().Split(',');
            if (h != null)
            {
                // Convert.ToByte throws on text that is not a whole number from 0 to 255.
                byte isDown = System.Convert.ToByte(strs[0]);
                byte rowNum = System.Convert.ToByte(strs[1]);
                byte colNum = System.Convert.ToByte(strs[2]);
                // All five fields go into the slot at writeAddr before the index moves, so they
                // land in the same entry. The delay comes from the hook's progTim.
                h.clickKeyboardFIFO.data[h.clickKeyboardFIFO.writeAddr].type = 0;
                h.clickKeyboardFIFO.data[h.clickKeyboardFIFO.writeAddr].delay = (ushort)h.progTim.GetDelay();
                h.clickKeyboardFIFO.data[h.clickKeyboardFIFO.writeAddr].state = isDown;
                h.clickKeyboardFIFO.data[h.clickKeyboardFIFO.writeAddr].row = rowNum;
                h.clickKeyboardFIFO.data[h.clickKeyboardFIFO.writeAddr].col = colNum;
                h.clickKeyboardFIFO.writeAddr++;
                // The index wraps modulo MAX_PROG_STEP, so the event after slot MAX_PROG_STEP - 1
                // is written to slot 0.
                h.clickKeyboardFIFO.writeAddr %= h.MAX_PROG_STEP;
            }
            else
            {
                // Uri equality compares the URI values. A new Uri built from the same relative
                // path therefore matches CurPage while the custom page is shown.
                if (CurPage == new Uri("Keyboard/WaveMixPage/MixEnterCustomPage.xaml", UriKind.Relative))
                {
                    if (strs[0] == "0")
                        ME_CustomViewModel.Instance.IsTipShow = true;
                    else
                        ME_CustomViewModel.Instance.IsTipShow = false;
                }
            }
        }
        #endregion
        #region Property
        /// <summary>
        /// MixEnter界面在设备状态下的灯效亮度动态参数
        /// </summary>
        public ushort MixEnterArgbSpeed
        {
            // Reads and writes go straight to devCfg, and the property keeps no copy of its own.
            get { return NavigationViewModel.Instance.devCfg.meArgbSpeed; }
            set
            {
                // Only a changed value increments newTaskID. Setting the same speed again leaves
                // both devCfg and newTaskID untouched.
                if (NavigationViewModel.Instance.devCfg.meArgbSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meArgbSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }
        /// <summary>
        /// MixEnter界面在设备状态下的灯效扩散动态参数
        /// </summary>
        public ushort MixEnterSpreadSpeed
        {
            get { return NavigationViewModel.Instance.devCfg.meSpreadSpeed; }
            set
            {
                // Follows the same rule as MixEnterArgbSpeed: an equal value changes nothing.
                if (NavigationViewModel.Instance.devCfg.meSpreadSpeed != value)
                {
                    NavigationViewModel.Instance.devCfg.meSpreadSpeed = value;
                    NavigationViewModel.Instance.newTaskID++;
                }
            }
        }

        private Thickness selectorLocation;
        /// <summary>
        /// 波浪界面选择灯效框的位置
        /// </summary>
        public Thickness SelectorLocation
        {
            get { return selectorLocation; }
            set
            {
                // The change notification is raised on every set, even when the value is the same.
                selectorLocation = value;
                RaisePropertyChanged("SelectorLocation");
            }
        }

        private Visibility selectorVisible = Visibility.Hidden;
        /// <summary>
        /// 灯效选择框的可见性
        /// </summary>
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
        /// Fn and Alt swap places depending on the ROM version. When the last character of RomVer
        /// is "0", Fn sits at left 481 and Alt at 528. Any other last character puts Fn at 528 and
        /// Alt at 481.
        /// </summary>
        private Thickness fnMargin = new Thickness(481, 182, 0, 0);
        public Thickness FnMargin
        {
            get
            {
                // The margin is computed on every read, so it follows the RomVer current at the
                // time the binding reads it.
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "0")
                    return fnMargin;
                else
                    return new Thickness(528, 182, 0, 0);
            }
        }

        /// <summary>
        /// Mirrors FnMargin, so the two buttons never share a position.
        /// </summary>
        private Thickness altMargin = new Thickness(528, 182, 0, 0);
        public Thickness AltMargin
        {
            get
            {
                if (NavigationViewModel.Instance.RomVer.Substring(NavigationViewModel.Instance.RomVer.Length - 1, 1) == "0")
                    return altMargin;
                else
                    return new Thickness(481, 182, 0, 0);
            }
        }


        public byte IsCustomRGB
        {
            // Exposes the current key's bool flag as a byte, 1 for true and 0 for false, so
            // ME_Save can copy it straight into the configuration and the packet. Setting any
            // non-zero byte turns the flag on. Both accessors go through curKey, so a key must be
            // selected first.
            get { return System.Convert.ToByte(Instance.curKey.IsCustomRGB); }
            set { Instance.curKey.IsCustomRGB = System.Convert.ToBoolean(value); }
        }

        public SolidColorBrush CustomColor
        {
            // Passes the current key's brush through without copying it. ME_Save reads its Color
            // channels.
            get { return Instance.curKey.CustomColor; }
            set { Instance.curKey.CustomColor = value; }
        }

        /// <summary>
        /// 波浪界面整个按钮是否被选中
        /// </summary>
        private bool isEntireSelected;
        /// <summary>
        /// KeyCmd_Execute sets this to true when the whole-board button becomes the current key,
        /// and to false for any grid key.
        /// </summary>
        public bool IsEntireSelected
        {
            get { return isEntireSelected; }
            set
            {
                isEntireSelected = value;
                RaisePropertyChanged("IsEntireSelected");
            }
        }

        private bool isEntireTipShow;
        /// <summary>
        /// RecUpDown_Execute sets this while whole-board mode is on.
        /// </summary>
        public bool IsEntireTipShow
        {
            get { return isEntireTipShow; }
            set
            {
                isEntireTipShow = value;
                RaisePropertyChanged("IsEntireTipShow");
            }
        }
        #endregion

        #region UI组件
        /// <summary>
        /// 波浪界面按钮(mix_enter_all，mix_enter_wave等)的数组
        /// </summary>
        public MixEnterButton[,] meb;
        /// <summary>
        /// 波浪界面控制整个按钮亮灭的按钮
        /// </summary>
        public MixEnterButton enb;
        /// <summary>
        /// 当前波浪界面选中按钮
        /// </summary>
        public MixEnterButton curKey;
        /// <summary>
        /// 当前波浪界面选中按钮的行信息
        /// </summary>
        public byte curKeyRowNum;
        /// <summary>
        /// 当前波浪界面选中按钮的列信息
        /// </summary>
        public byte curKeyColNum;

        /// <summary>
        /// 波浪界面加载，收集按钮并重新加载灯效
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // The grid is rebuilt on every load, which drops button references from any earlier
            // load. Each key is stored at [ColNum, RowNum], so ColNum must be 0 to 16 and RowNum 0
            // to 5.
            meb = new MixEnterButton[17, 6];   // 波浪按钮列，波浪按钮行
            // Every child of the grid is treated as a MixEnterButton. The one flagged
            // IsEntireButton goes to enb, and if several are flagged, the last one wins. When two
            // keys share a column and row, the later one stays in the grid.
            foreach (var item in (parameter as Grid).Children)
            {
                if (!(item as MixEnterButton).IsEntireButton)
                {
                    MixEnterButton me_b = item as MixEnterButton;
                    meb[me_b.ColNum, me_b.RowNum] = me_b;
                }
                else
                {
                    enb = item as MixEnterButton;
                }
            }

            // Without a loaded mixEnter configuration, the buttons keep their designed look.
            if (NavigationViewModel.Instance.mixEnter != null)
            {
                MixEnterReload();
            }
            // Routed through the page command so that OPEN enables the page. The parse ignores
            // case, so "Open" matches OPEN.
            PageCmd.Execute("Open");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Clears the selection, the subpage and the selector so the next load starts with
            // nothing chosen. ProgFlagClear reads meb, so this relies on a load having run first.
            if (curKey != null)
                curKey.IsSelected = false;
            if (CurPage != null)
                CurPage = null;
            if (SelectorVisible == Visibility.Visible)
                SelectorVisible = Visibility.Hidden;
            ProgFlagClear();
        }

        /// <summary>
        /// 激活按钮CanExecute
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool PageCmd_CanExecute(object parameter)
        {
            // Every page command may run at any time.
            return true;
        }

        /// <summary>
        /// 波浪界面中间按钮命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so command strings such as "Selector_Return" match
            // SELECTOR_RETURN.
            MixEnterPageCmd type = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), (string)parameter, true);
            switch (type)
            {
                case MixEnterPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixEnterPageCmd.LOCK:
                    // Lock_MEB toggles the stored lock of the current key. The SELECTOR_RETURN
                    // that follows hides the selector and deselects the key.
                    Lock_MEB(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("Selector_Return");
                    break;
                case MixEnterPageCmd.SELECTOR_RETURN:
                    SelectorReturn();
                    if (curKey != null)
                        curKey.IsSelected = false;
                    break;
                case MixEnterPageCmd.RESET:
                    // 复位
                    Reset(curKeyColNum, curKeyRowNum);
                    // Reset writes the defaults and redraws the key before the selector is hidden
                    // and the key deselected.
                    PageCmd.Execute("Selector_Return");
                    break;
                case MixEnterPageCmd.SINGLE:
                    // SINGLE, AREA and PROG only open a subpage through CurPage and hide the
                    // selector. The key stays selected so the subpage can save to it later.
                    CurPage = new Uri("Keyboard/SinglePage/MixEnterSinglePage.xaml", UriKind.Relative);
                    SelectorReturn();
                    break;
                case MixEnterPageCmd.AREA:
                    CurPage = new Uri("Keyboard/SinglePage/MixEnterAreaPage.xaml", UriKind.Relative);
                    SelectorReturn();
                    break;
                case MixEnterPageCmd.LAZER:
                case MixEnterPageCmd.RIPPLE:
                    // LAZER and RIPPLE need no subpage: the mode is saved at once, then the key is
                    // deselected and redrawn from the stored configuration.
                    if (type == MixEnterPageCmd.LAZER)
                        ME_Save(MixEnterButton.ME_MODE.LAZER);
                    else
                        ME_Save(MixEnterButton.ME_MODE.RIPPLE);
                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    SelectorReturn();
                    break;
                case MixEnterPageCmd.PROG:
                    CurPage = new Uri("Keyboard/WaveMixPage/MixEnterCustomPage.xaml", UriKind.Relative);
                    SelectorReturn();
                    break;
                case MixEnterPageCmd.SUB_CLOSE:
                    break;
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    // SUB_CLOSE_OVER runs the full unload cleanup, while SUB_CLOSE does nothing.
                    UnloadedCmd_Execute(null);
                    break;
                default:
                    break;
            }
        }

        public RelayCommand KeyCmd { get; set; }
        /// <summary>
        /// 波浪灯效键按下事件（选择该键）
        /// </summary>
        /// <param name="parameter"></param>
        public void KeyCmd_Execute(object parameter)
        {
            // Only keys in Common style can be selected; other styles ignore the click.
            if ((parameter as MixEnterButton).CurStyle == RenraDex.UserControl.MixEnterButtonStyle.Common)
            {

                // Before the selection moves, the outgoing key's values are captured through
                // IsCustomRGB and CustomColor, which still read curKey. Clearing a WPF binding
                // also clears the property's local value. The captured values are therefore
                // written back, so the old button keeps its look.
                if (curKey != null)
                {
                    var isCustomRGB = System.Convert.ToBoolean(IsCustomRGB);
                    var customColor = CustomColor;
                    System.Windows.Data.BindingOperations.ClearBinding(curKey, UserControl.MixEnterButton.IsCustomRGBProperty);
                    curKey.IsCustomRGB = isCustomRGB;
                    System.Windows.Data.BindingOperations.ClearBinding(curKey, UserControl.MixEnterButton.CustomColorProperty);
                    curKey.CustomColor = customColor;
                }
                // The parameter must be a MixEnterButton. From here on, curKey, IsCustomRGB and
                // CustomColor all refer to it.
                curKey = parameter as MixEnterButton;
                if (curKey.IsEntireButton)
                {
                    // 0xff in both indices marks the whole-board button; ReloadKey, Reset and
                    // ME_Save all test for this pair.
                    curKeyRowNum = 0xff;
                    curKeyColNum = 0xff;
                    IsEntireSelected = true;
                }
                else
                {
                    curKeyRowNum = curKey.RowNum;
                    curKeyColNum = curKey.ColNum;
                    IsEntireSelected = false;
                }
                // Shows the effect selector if it is hidden.
                SetCustomBinding();
            }
        }

        /// <summary>
        /// 设置编辑界面的灯光选择框弹出
        /// </summary>
        private void SetCustomBinding() //兼容预览
        {
            // Checking first avoids raising a change notification when the selector is already
            // visible.
            if (SelectorVisible != Visibility.Visible)
                SelectorVisible = Visibility.Visible;
        }

        private void SelectorReturn()
        {
            // Checking first avoids a change notification when the selector is already hidden.
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }


        public void KeyDownClear()
        {
            // Walks all 17 × 6 cells, skipping empty ones. meb must already have been built by
            // LoadedCmd_Execute.
            for (int i = 0; i < 17; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    if (meb[i, j] != null)
                        (meb[i, j] as MixEnterButton).IsKeyDown = false;
                }
            }
        }

        #endregion

        #region 灯效加载，初始化和保存
        /// <summary>
        /// MixEnterReload方法实现对当前波浪界面UI的重新加载
        /// </summary>
        private void MixEnterReload()
        {
            // Redraws all 102 grid cells, then the whole-board button through the 0xff pair.
            for (int i = 0; i < 17; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    ReloadKey(i, j);
                }
            }
            ReloadKey(0xff, 0xff);
        }
        /// <summary>
        /// 通过输入的波浪灯效按键列，按键行，实现灯效加载
        /// </summary>
        /// <param name="curCol">按键列</param>
        /// <param name="curRow">按键行</param>
        public void ReloadKey(int curCol, int curRow)
        {
            // Column and row both 0xff select the whole-board button. Any other pair is used
            // directly as an index into meb and mixEnter.key, so it must lie within 17 × 6.
            if (curCol == 0xff && curRow == 0xff)
            {
                if (enb != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    // Stored flags are bytes: 1 sets true, 0 sets false, and any other value
                    // leaves the button's flag unchanged. The color is rebuilt from the stored R,
                    // G and B, and the stored mode byte is cast to ME_MODE.
                    if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 1)
                        (enb as MixEnterButton).IsCustomRGB = true;
                    else if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 0)
                        (enb as MixEnterButton).IsCustomRGB = false;
                    (enb as MixEnterButton).CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.entireR, NavigationViewModel.Instance.mixEnter.entireG, NavigationViewModel.Instance.mixEnter.entireB));
                    (enb as MixEnterButton).Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.entireMode;
                }
            }
            else
            {
                // Cells without a button are skipped, and so is everything when no configuration
                // is loaded.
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

        private void Lock_MEB(byte curCol, byte curRow)
        {
            // With conn_index -1, nothing is toggled or queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Lock_MEB, Reset and ME_Save each lower EnabledLevel once per call that queues a
                // packet.
                MainWindowViewModel.Instance.EnabledLevel--;
                // Toggles the stored lock: 1 becomes 0 and 0 becomes 1, and the button follows.
                // Any other stored value is left as it is but is still sent in byte 7.
                if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 1)
                {
                    NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked = 0;
                    meb[curCol, curRow].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked == 0)
                {
                    NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked = 1;
                    meb[curCol, curRow].IsLocked = true;
                }

                // Fills the slot at writeAddr in the send ring. Bytes 0 to 2 are 8, 9 and 0,
                // followed by column, row and the new lock value in bytes 5 to 7.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;  //灯光
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = curCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = curRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[curCol, curRow].locked;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // writeAddr wraps at 512, so the slot after 511 is 0. The index moves only after
                // all bytes of the slot are written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// a is used as the column index and b as the row index, as in ReloadKey. Passing 0xff for
        /// both resets the whole-board entry instead of a key.
        /// </summary>
        private void Reset(byte a, byte b)
        {
            // As in Lock_MEB and ME_Save, with conn_index -1 nothing changes and nothing is queued.
            if (NavigationViewModel.Instance.conn_index == -1) return;
            ushort allStep;
            MainWindowViewModel.Instance.EnabledLevel--;
            if (a == 0xff && b == 0xff)
            {
                // Only the whole-board fields are reset here; the per-key entries, including their
                // locks and programs, stay as they were.
                NavigationViewModel.Instance.mixEnter.entireMode = 1;
                NavigationViewModel.Instance.mixEnter.entireCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.entireR = 255;
                NavigationViewModel.Instance.mixEnter.entireG = 0;
                NavigationViewModel.Instance.mixEnter.entireB = 255;
            }
            else
            {
                // A key reset also unlocks the key and replaces its custom program with a new
                // ME_Custom whose rollDelay is 200, so any recorded steps are dropped.
                NavigationViewModel.Instance.mixEnter.key[a, b].mode = 1;
                NavigationViewModel.Instance.mixEnter.key[a, b].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[a, b].isCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.key[a, b].r = 255;
                NavigationViewModel.Instance.mixEnter.key[a, b].g = 0;
                NavigationViewModel.Instance.mixEnter.key[a, b].b = 255;
                NavigationViewModel.Instance.mixEnter.key[a, b].custom = new ME_Custom();
                NavigationViewModel.Instance.mixEnter.key[a, b].custom.rollDelay = 200;
            }
            // The total is recounted after the reset, because a key that was in mode 5 no longer
            // adds its steps.
            allStep = GetAllStep();
            // allStep is sent low byte first, in byte 3, then the high byte in byte 4. For
            // example, 300 gives 44 and 1.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;  //灯光
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            // Byte 2 is 1 here, where Lock_MEB and ME_Save write 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = a;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = b;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            // Redraws from the new defaults; with the pair 0xff, 0xff this redraws the whole-board
            // button.
            ReloadKey(a, b);
        }

        /// <summary>
        /// Sums custom.step over every key whose stored mode is 5, scanning row by row. The total
        /// is both cached in mixEnter.allStep and returned. For example, two such keys with 12 and
        /// 30 steps give 42. Every mode-5 key needs a non-null custom.
        /// </summary>
        public ushort GetAllStep()
        {
            ushort allStep = 0;
            for (int j = 0; j < 6; j++)
            {
                for (int i = 0; i < 17; i++)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[i, j].mode == 5)
                    {
                        allStep += NavigationViewModel.Instance.mixEnter.key[i, j].custom.step;
                    }
                }
            }
            NavigationViewModel.Instance.mixEnter.allStep = allStep;
            return allStep;
        }

        /// <summary>
        /// Hides the program marker on every grid button. UnloadedCmd_Execute calls this on unload.
        /// </summary>
        public void ProgFlagClear()
        {
            for (int i = 0; i < 17; i++)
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
        /// Marks the cells listed in the first step entries of mecKey.col and mecKey.row, so both
        /// arrays need at least step entries, each within 17 × 6. Markers already shown are not
        /// cleared, so ProgFlagClear must run first for a fresh view.
        /// </summary>
        public void ProgFlagInit(ME_Custom mecKey)
        {
            for (int i = 0; i < mecKey.step; i++)
            {
                int col = mecKey.col[i];
                int row = mecKey.row[i];
                if (meb[col, row] != null)
                {
                    meb[col, row].ProgFlagVisible = true;
                }
            }
        }


        /// <summary>
        /// 波浪界面保存
        /// </summary>
        public void ME_Save(MixEnterButton.ME_MODE mode)
        {
            // Stores the mode and the current key's color settings, then queues one packet.
            // Nothing happens when conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // The MixEnterEntire flag, not the current key, decides whether the whole-board
                // entry or the current key's entry is written.
                if (NavigationViewModel.Instance.MixEnterEntire)
                {
                    NavigationViewModel.Instance.mixEnter.entireMode = (byte)mode;
                    // IsCustomRGB and CustomColor read curKey, so a key must be selected even when
                    // saving to the whole-board entry.
                    NavigationViewModel.Instance.mixEnter.entireCustomRGB = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.entireR = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.entireG = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.entireB = CustomColor.Color.B;
                }
                else
                {
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = CustomColor.Color.B;
                }
                // The total is recounted after the mode is stored, so a key just switched to mode
                // 5 counts toward it.
                ushort allStep = MixEnterViewModel.Instance.GetAllStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;  //灯光
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;   //总步数
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
                // Column, row and lock are written only for a grid key. For the 0xff pair, this
                // call leaves bytes 5 to 7 unset.
                if (curKeyColNum != 0xff || curKeyRowNum != 0xff)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = MixEnterViewModel.Instance.curKeyColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = MixEnterViewModel.Instance.curKeyRowNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked;
                }
                // Bytes 8 to 12 carry the saved mode, the custom-RGB flag and R, G, B, read from
                // the current key just as they were stored above.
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
