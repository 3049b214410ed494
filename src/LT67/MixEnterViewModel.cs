/*
 * Drives a per-key lighting page for a 15-by-5 key grid. When the page loads it collects the
 * buttons into a grid indexed by column and row, plus one whole-board button. It copies the
 * per-key and whole-board settings held in NavigationViewModel.Instance.mixEnter onto those
 * buttons, and turns page commands into edits of that model and packets queued in the connected
 * device's send ring. A click on a Common-style button makes it curKey, stores its coordinates
 * (255,255 for the whole-board button) and shows the selector overlay; LOCK, RESET, LAZER and
 * RIPPLE then act on those stored coordinates. LoadedCmd must run before anything that reads meb,
 * and the send paths index fastConnList with conn_index.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// 混动灯键显示视图模型
    /// </summary>
    public class MixEnterViewModel : ViewModelBase
    {
        #region 单例模式
        /// <summary>
        /// Backing field for the shared instance. It is created on first read of Instance and can
        /// be replaced through the setter.
        /// </summary>
        private static MixEnterViewModel instance = null;
        /// <summary>
        /// Lazily created shared instance that the property proxies and the save and send paths
        /// read. The constructor is public, so other instances can exist, but IsCustomRGB,
        /// CustomColor, ME_Save and the LAZER and RIPPLE cases still go through this one.
        /// </summary>
        public static MixEnterViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MixEnterViewModel();
                return instance;
            }
            set { instance = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// 构造函数
        /// </summary>
        public MixEnterViewModel()
        {
            // All three commands are built here, before any binding can read them. Their setters
            // exist, but nothing here replaces them.
            KeyCmd = new RelayCommand((o) => KeyCmd_Execute(o));
            RecUpDown = new RelayCommand((o) => RecUpDown_Execute(o));
            KeyUpDown = new RelayCommand((o) => KeyUpDown_Execute(o));
        }
        #endregion

        #region RecUpDown 绑定至录制按钮的PreviewMouseDown和PreviewMouseUp
        /// <summary>
        /// 录制绑定命令
        /// </summary>
        private RelayCommand recUpDown;
        /// <summary>
        /// Command meant for the record button's press and release. Its argument is the press state
        /// as a string.
        /// </summary>
        public RelayCommand RecUpDown
        {
            get { return recUpDown; }
            set { recUpDown = value; }
        }

        /// <summary>
        /// 此命令用于显示整体录制提示
        /// </summary>
        /// <param name="parameter">传入按下或者抬起（字符串“1”或者“0”）</param>
        public void RecUpDown_Execute(object parameter)
        {
            // The tip only follows the press while the whole-board setting is on; otherwise
            // IsEntireTipShow keeps its last value.
            if (NavigationViewModel.Instance.MixEnterEntire)
            {
                // "1" shows the tip. Any other text, including "0", hides it.
                if (parameter.ToString() == "1")
                    IsEntireTipShow = true;
                else
                    IsEntireTipShow = false;
            }
        }
        #endregion

        #region KeyUpDown 绑定至键盘上所有button的PreviewMouseUp和PreviewMouseDown
        /// <summary>
        /// 键盘绑定命令
        /// </summary>
        private RelayCommand keyUpDown;
        /// <summary>
        /// Command meant for every key button's press and release. Its argument is one
        /// comma-separated string.
        /// </summary>
        public RelayCommand KeyUpDown
        {
            get { return keyUpDown; }
            set { keyUpDown = value; }
        }

        /// <summary>
        /// 此命令用于记录按键轨迹
        /// </summary>
        /// <param name="parameter">传入按下或者抬起（字符串“1”或者“0”）</param>
        public void KeyUpDown_Execute(object parameter)
        {
            // A recording hook, if ME_CustomViewModel has one, takes priority over the tip branch
            // below.
            Hook hook = null;
            if (ME_CustomViewModel.Instance.hook != null)
            {
                hook = ME_CustomViewModel.Instance.hook;
            }
            // Expected form is "state,row,col". The recording branch reads all three fields, so it
            // needs at least three; the tip branch reads only the first.
            string[] paras = parameter.ToString().Split(',');
            if (hook != null)
            {
                //通用数据
                byte state = Convert.ToByte(paras[0]);
                // Both coordinates are parsed as bytes, so each field must be a whole number from
                // 0 to 255, or Convert.ToByte throws.
                byte phyRow = Convert.ToByte(paras[1]);
                byte phyCol = Convert.ToByte(paras[2]);
                //操作列表
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0;
                // The delay comes from the hook's timer and is cut to 16 bits. Each recorded step
                // stores the time since the previous event together with the press state and key
                // position.
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = (ushort)hook.progTim.GetDelay();
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = phyRow;
                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = phyCol;
                // The write position moves forward and wraps at MAX_PROG_STEP, so the buffer
                // behaves as a ring. With 100 slots, for example, writing at 99 sends the next
                // write to 0.
                hook.clickKeyboardFIFO.writeAddr++;
                hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
            else if (CurPage == new Uri("View/LT67/MixEnterProgPage.xaml", UriKind.Relative))
            {
                // With no hook, on the programming page, a press shows ME_CustomViewModel's tip
                // and a release hides it. The Uri compared here matches the one the PROG case
                // assigns, which has no leading slash.
                if (paras[0] == "1")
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

        #region ArgbSpeed ArgbSpeed
        /// <summary>
        /// Reads and writes straight through to the device config. A new value also bumps
        /// newTaskID; writing the same value does nothing. No change notification is raised from
        /// here.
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
        #endregion

        #region SpreadSpeed SpreadSpeed
        /// <summary>
        /// Same pattern as MixEnterArgbSpeed, for the spread speed: the config is written and
        /// newTaskID advances only when the value differs.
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
        #endregion

        #region 选择框的Thickness和Visibility属性

        /// <summary>
        /// Margin used to place the selector overlay. Each assignment raises a change notification.
        /// </summary>
        private Thickness selectorLocation = new Thickness();
        public Thickness SelectorLocation
        {
            get { return selectorLocation; }
            set { selectorLocation = value; OnPropertyChanged("SelectorLocation"); }
        }

        /// <summary>
        /// Starts hidden. ShowTheSelector and SelectorReturn switch it between Visible and Hidden.
        /// </summary>
        private Visibility selectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get { return selectorVisible; }
            set { selectorVisible = value; OnPropertyChanged("SelectorVisible"); }
        }
        /// <summary>
        /// Exposes the selected key's custom-colour flag as a byte, 1 for true and 0 for false. On
        /// write, any nonzero byte becomes true. It always goes through Instance.curKey, so a key
        /// must be selected first.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return Convert.ToByte(Instance.curKey.IsCustomRGB); }
            set { Instance.curKey.IsCustomRGB = Convert.ToBoolean(value); }
        }
        /// <summary>
        /// Passes through to the selected key's brush on Instance.curKey. ME_Save reads its R, G
        /// and B channels.
        /// </summary>
        public SolidColorBrush CustomColor
        {
            get { return Instance.curKey.CustomColor; }
            set { Instance.curKey.CustomColor = value; }
        }

        /// <summary>
        /// 整体选择变量
        /// </summary>
        private bool isEntireSelected = false;
        /// <summary>
        /// True while the whole-board button is the current selection. KeyCmd_Execute sets it on
        /// every Common-style click.
        /// </summary>
        public bool IsEntireSelected
        {
            get { return isEntireSelected; }
            set { isEntireSelected = value; OnPropertyChanged("IsEntireSelected"); }
        }

        /// <summary>
        /// 整体录制提示变量
        /// </summary>
        private bool isEntireTipShow = false;
        /// <summary>
        /// Set by RecUpDown_Execute while the record button is held and the whole-board setting is
        /// on.
        /// </summary>
        public bool IsEntireTipShow
        {
            get { return isEntireTipShow; }
            set { isEntireTipShow = value; OnPropertyChanged("IsEntireTipShow"); }
        }
        #endregion

        #region 更换指示灯Fn Alt的Margin
        /// <summary>
        /// Fn and Alt indicators trade their two horizontal positions, 481 and 528, when FnAltSwap
        /// is set; the vertical offset stays at 182. Nothing here raises a change notification, so
        /// a swap appears only when the binding is read again.
        /// </summary>
        public Thickness FnMargin
        {
            get
            {
                Thickness fnMargin = NavigationViewModel.Instance.FnAltSwap ? new Thickness(481, 182, 0, 0) : new Thickness(528, 182, 0, 0);
                return fnMargin;
            }
        }

        /// <summary>
        /// Mirror of FnMargin: without the swap Alt sits at 481, with it at 528.
        /// </summary>
        public Thickness AltMargin
        {
            get
            {
                Thickness altMargin = NavigationViewModel.Instance.FnAltSwap ? new Thickness(528, 182, 0, 0) : new Thickness(481, 182, 0, 0);
                return altMargin;
            }
        }
        #endregion

        #region LoadedCmd 页面被加载时执行命令
        /// <summary>
        /// 页面被加载时执行的命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // A new 15-column by 5-row grid is built on every load. Each button goes into its
            // ColNum, RowNum cell, and positions with no button stay null, which the loops below
            // allow for.
            meb = new MixEnterButton[15, 5];
            // The parameter must be a Grid whose children are all MixEnterButton, since each child
            // is used as one without a type check.
            foreach (var item in (parameter as System.Windows.Controls.Grid).Children)
            {
                if (!(item as MixEnterButton).IsEntireButton)
                {
                    meb[(item as MixEnterButton).ColNum, (item as MixEnterButton).RowNum] = item as MixEnterButton;
                }
                else
                {
                    // The button marked IsEntireButton is kept apart as enb. If several are
                    // marked, the last one wins.
                    enb = item as MixEnterButton;
                }
            }
            // Buttons are refreshed from the model only if the model exists; otherwise they keep
            // their XAML defaults.
            if (NavigationViewModel.Instance.mixEnter != null)
            {
                ReloadAllKey();
            }
            // Sent through PageCmd so that the OPEN case enables the page, after the grid is
            // ready.
            PageCmd.Execute("OPEN");
        }
        #endregion

        #region UnloadedCmd 页面从加载状态转为非加载状态时调用
        /// <summary>
        /// 页面从加载状态转为非加载状态时调用
        /// </summary>
        /// <param name="parameter">参数(上层显示用户控件传入)</param>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Leaving the page deselects the key and closes any sub-page and the overlay, so a
            // later load starts without a selection.
            if (curKey != null)
                curKey.IsSelected = false;
            if (CurPage != null)
                CurPage = null;
            if (SelectorVisible == Visibility.Visible)
                SelectorVisible = Visibility.Hidden;
            // Needs meb from an earlier LoadedCmd. SUB_CLOSE_OVER also reaches this path, passing
            // null.
            ProgFlagClear();
        }
        #endregion

        #region PageCmd 页面加载时绑定的命令
        /// <summary>
        /// Always true, so every page command can run.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The string is matched to an enum name without regard to case, so "lock" also selects
            // LOCK. Text that matches no name makes Enum.Parse throw.
            MixEnterPageCmd cmd = (MixEnterPageCmd)Enum.Parse(typeof(MixEnterPageCmd), parameter as string, true);
            switch (cmd)
            {
                case MixEnterPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case MixEnterPageCmd.LOCK:
                    // Acts on the coordinates stored by the last key click, then closes the
                    // overlay and deselects through a nested SELECTOR_RETURN.
                    AutoLockTheKey(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.SELECTOR_RETURN:
                    // Hides the overlay and clears the highlight on the selected key. curKey stays
                    // set, so its coordinates remain for the next command.
                    SelectorReturn();
                    if (curKey != null)
                        curKey.IsSelected = false;
                    break;
                case MixEnterPageCmd.RESET:
                    // Resets the stored position (or the whole board for 255,255), then closes and
                    // deselects as LOCK does.
                    ResetTheKey(curKeyColNum, curKeyRowNum);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;
                case MixEnterPageCmd.SINGLE:
                    // Opens a sub-page while the key stays selected, so it can edit curKey.
                    CurPage = new Uri("/Keyboard/LT67/MixEnterSinglePage.xaml", UriKind.Relative);
                    SelectorReturn();
                    break;
                case MixEnterPageCmd.AREA:
                    CurPage = new Uri("/Keyboard/LT67/MixEnterAreaPage.xaml", UriKind.Relative);
                    SelectorReturn();
                    break;
                case MixEnterPageCmd.LAZER:
                    // Saves the selected mode into the model and queues it for the device. The
                    // button is then deselected and reloaded, so it shows what was saved.
                    ME_Save(ME_MODE.LAZER);
                    if (Instance.curKey != null)
                    {
                        Instance.curKey.IsSelected = false;
                        Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                    }
                    SelectorReturn();
                    break;
                case MixEnterPageCmd.RIPPLE:
                    // Same flow as LAZER, with the RIPPLE mode.
                    ME_Save(ME_MODE.RIPPLE);
                    if (Instance.curKey != null)
                    {
                        Instance.curKey.IsSelected = false;
                        Instance.ReloadKey(Instance.curKeyColNum, Instance.curKeyRowNum);
                    }
                    SelectorReturn();
                    break;
                case MixEnterPageCmd.PROG:
                    // This Uri has no leading slash, unlike SINGLE and AREA. KeyUpDown_Execute
                    // compares against this exact form.
                    CurPage = new Uri("View/LT67/MixEnterProgPage.xaml", UriKind.Relative);
                    SelectorReturn();
                    break;
                case MixEnterPageCmd.SUB_CLOSE_OVER:
                    // Runs the same cleanup as leaving the page.
                    UnloadedCmd_Execute(null);
                    break;
                case MixEnterPageCmd.EXPORT:
                    // Writes the ME_M1 memory block to the chosen file through MemToBinFile with
                    // true. Cancelling the dialog writes nothing.
                    SaveFileDialog saveDialog = new SaveFileDialog();
                    saveDialog.Filter = "抠抠配置文件(*.xml)|*.xml";
                    if (saveDialog.ShowDialog() == true)
                    {
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.ME_M1, true, saveDialog.FileName);
                    }
                    break;
                case MixEnterPageCmd.IMPORT:
                    // The window's enabled level is lowered before the dialog opens. On cancel or
                    // a failed read it is raised again, but only while it is below zero. On
                    // success with a keyboard connected it stays lowered through the reload and
                    // send; without one it is raised again after the reload.
                    MainWindowViewModel.Instance.EnabledLevel--;
                    OpenFileDialog openDialog = new OpenFileDialog();
                    openDialog.Filter = "抠抠配置文件(*.xml)|*.xml";
                    if (openDialog.ShowDialog() == true)
                    {
                        if (NavigationViewModel.Instance.BinFileToMem(NavigationViewModel.MEM_NUM.ME_M1, openDialog.FileName))
                        {
                            // After the file is read into memory, MemToBinFile is called again
                            // with false and no file name, before the buttons are reloaded.
                            NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.ME_M1, false, null);
                            // Refreshes every button and the whole-board button from the imported
                            // data. It relies on meb from LoadedCmd.
                            ReloadAllKey();
                            if (NavigationViewModel.Instance.conn_index != -1)
                                SendAllData();
                            else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                MainWindowViewModel.Instance.EnabledLevel++;
                        }
                        else
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                MainWindowViewModel.Instance.EnabledLevel++;
                            }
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
                default: break;
            }
        }
        #endregion
        #region KeyCmd 键盘按键的绑定命令
        /// <summary>
        /// 键盘按键的绑定命令
        /// </summary>
        private RelayCommand keyCmd;
        /// <summary>
        /// Command meant for each key button's click. Its argument is the clicked MixEnterButton
        /// itself.
        /// </summary>
        public RelayCommand KeyCmd
        {
            get { return keyCmd; }
            set { keyCmd = value; }
        }
        public void KeyCmd_Execute(object parameter)
        {
            // Only a button in Common style reacts. A second click on a button that is already
            // selected does not reopen the overlay.
            if ((parameter as MixEnterButton).CurStyle == MixEnterButtonStyle.Common)//第二次点击已选中按钮，不再弹出上层
            {
                // Before the selection moves, the outgoing key's bindings for colour flag and
                // brush are removed and their current values are set directly. This way the next
                // selection's editors do not drive the old key.
                if (curKey != null)
                {
                    // The flag is captured before ClearBinding, because clearing a binding drops
                    // the value it supplied.
                    bool curCustomRGB = Convert.ToBoolean(IsCustomRGB);
                    BindingOperations.ClearBinding(curKey, MixEnterButton.IsCustomRGBProperty);
                    curKey.IsCustomRGB = curCustomRGB;
                    BindingOperations.ClearBinding(curKey, MixEnterButton.CustomColorProperty);
                    curKey.CustomColor = CustomColor;
                }
                // The new key becomes the target of IsCustomRGB, CustomColor and every later page
                // command.
                curKey = parameter as MixEnterButton;
                if (curKey.IsEntireButton)
                {
                    // 255,255 marks the whole-board button. ReloadKey, ResetTheKey and SendMEData
                    // all treat that pair as meaning the whole board, not a cell.
                    curKeyRowNum = 255;
                    curKeyColNum = 255;
                    IsEntireSelected = true;
                }
                else
                {
                    // Grid coordinates are stored as bytes so they can go straight into outgoing
                    // packets.
                    curKeyRowNum = curKey.RowNum;
                    curKeyColNum = curKey.ColNum;
                    IsEntireSelected = false;
                }
                // Opens the overlay, or leaves it as it is if already shown.
                ShowTheSelector();
            }
        }
        /// <summary>
        /// 显示上层
        /// </summary>
        private void ShowTheSelector()
        {
            // Only an actual change is assigned, so a click while the overlay is open raises no
            // extra notification.
            if (SelectorVisible != Visibility.Visible)
                SelectorVisible = Visibility.Visible;
            else
                return;
        }
        /// <summary>
        /// 关闭上层
        /// </summary>
        private void SelectorReturn()
        {
            // Hides the overlay only if it is visible.
            if (SelectorVisible == Visibility.Visible)
                SelectorVisible = Visibility.Hidden;
        }
        #endregion

        #region kb存储器相关变量
        /// <summary>
        /// Indexed [column, row], 15 by 5, filled by LoadedCmd_Execute. Cells without a button are
        /// null.
        /// </summary>
        public MixEnterButton[,] meb;   //按钮列表
        /// <summary>
        /// Whole-board button. It is null until a load finds one.
        /// </summary>
        public MixEnterButton enb;      //整体按钮按键
        /// <summary>
        /// Last clicked Common-style button. It is null until the first click.
        /// </summary>
        public MixEnterButton curKey;   //选中点击的按键
        #region current key column and row
        /// <summary>
        /// Row of curKey, or 255 for the whole-board button.
        /// </summary>
        public byte curKeyRowNum;       //点击的KEY的Row(纵)
        /// <summary>
        /// Column of curKey, or 255 for the whole-board button.
        /// </summary>
        public byte curKeyColNum;       //点击的KEY的Col(横)
        #endregion
        #endregion

        #region Response Function
        #region 按键操作

        /// <summary>
        /// Key为选中和按下模式，清除按下状态时调用
        /// </summary>
        public void KeyDownClear()
        {
            // Walks every cell of the 15-by-5 grid and skips empty ones, clearing the pressed
            // look.
            for (int colCnt = 0; colCnt < 15; colCnt++)
            {
                for (int rowCnt = 0; rowCnt < 5; rowCnt++)
                {
                    if (meb[colCnt, rowCnt] != null)
                        meb[colCnt, rowCnt].IsKeyDown = false;
                }
            }
        }

        #region 重新加载键盘所有按键
        /// <summary>
        /// Refreshes all 75 grid positions, then the whole-board button through the 255,255 pair.
        /// </summary>
        private void ReloadAllKey()
        {
            for (int colCnt = 0; colCnt < 15; colCnt++)
            {
                for (int rowCnt = 0; rowCnt < 5; rowCnt++)
                {
                    // Passing the loop counters as column and row matches the [column, row] layout
                    // shared by meb and mixEnter.key.
                    ReloadKey(colCnt, rowCnt);
                }
            }
            ReloadKey(255, 255);
        }
        /// <summary>
        /// Copies one model entry onto its button. The pair 255,255 selects the whole-board entry;
        /// any other pair must be a valid grid index.
        /// </summary>
        public void ReloadKey(int curCol, int curRow)
        {
            if (curCol == 255 && curRow == 255)
            {
                if (enb != null && NavigationViewModel.Instance.mixEnter != null)
                {
                    // Only 1 and 0 are mapped. Any other stored value leaves the button's flag as
                    // it was.
                    if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 1)
                    {
                        enb.IsCustomRGB = true;
                    }
                    else if (NavigationViewModel.Instance.mixEnter.entireCustomRGB == 0)
                    {
                        enb.IsCustomRGB = false;
                    }
                    // Builds a new opaque brush from the stored R, G and B bytes; for example 255,
                    // 0, 255 gives a magenta brush.
                    enb.CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.entireR,
                        NavigationViewModel.Instance.mixEnter.entireG, NavigationViewModel.Instance.mixEnter.entireB));
                    // The stored mode byte is cast straight to the button's enum, so the number
                    // must match one of its values.
                    enb.Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.entireMode;
                }
            }
            else if (meb[curCol, curRow] != null && NavigationViewModel.Instance.mixEnter != null)
            {
                // Lock and colour-flag bytes follow the same rule: 1 sets, 0 clears, anything else
                // leaves the button unchanged.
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
                else if(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].isCustomRGB == 0)
                {
                    meb[curCol, curRow].IsCustomRGB = false;
                }
                // Colour and mode are always overwritten, unlike the two flags above.
                meb[curCol, curRow].CustomColor = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixEnter.key[curCol, curRow].r,
                    NavigationViewModel.Instance.mixEnter.key[curCol, curRow].g, NavigationViewModel.Instance.mixEnter.key[curCol, curRow].b));
                meb[curCol, curRow].Mode = (MixEnterButton.ME_MODE)NavigationViewModel.Instance.mixEnter.key[curCol, curRow].mode;
            }
        }


        #endregion

        #region 下发技术参数
        /// <summary>
        /// 请求锁定按键
        /// </summary>
        /// <param name="col">横坐标</param>
        /// <param name="row">纵坐标</param>
        private void AutoLockTheKey(byte col, byte row)
        {
            // Nothing changes without a connection. When connected, the enabled level is lowered
            // and not raised again here.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // Flips the lock byte between 0 and 1 and shows the new state on the button. Any
                // other stored value is left as it is but still sent.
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
                //02 10工具正向请求，不需要应答；
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                // Packets go into the row of sendBuf.data at writeAddr. Bytes 0 to 2 form the
                // header, 5 and 6 carry column and row, and 7 carries the new lock byte.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9; //类型；混动灯
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1; //LOCK
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = col; //物理列
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = row; //物理行
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[col, row].locked;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Slots form a 512-entry ring, so writing at 511 moves the next write to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// 请求复位按键
        /// </summary>
        /// <param name="col">横坐标</param>
        /// <param name="row">纵坐标</param>
        private void ResetTheKey(byte col, byte row)
        {
            // Returns at once without a connection, so neither the model nor the buttons change.
            if (NavigationViewModel.Instance.conn_index == -1) return;
            MainWindowViewModel.Instance.EnabledLevel--;
            if (col == 255 && row == 255)
            {
                // Whole-board defaults: mode 1, custom colour off, colour R 255, G 0, B 255.
                NavigationViewModel.Instance.mixEnter.entireMode = 1;
                NavigationViewModel.Instance.mixEnter.entireCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.entireR = 0xff;
                NavigationViewModel.Instance.mixEnter.entireG = 0;
                NavigationViewModel.Instance.mixEnter.entireB = 0xff;
            }
            else
            {
                // Per-key defaults match the whole-board ones. The key is also unlocked, and its
                // custom data is replaced by a fresh ME_Custom with rollDelay 200, which
                // GetAllStep then counts from.
                NavigationViewModel.Instance.mixEnter.key[col, row].mode = 1;
                NavigationViewModel.Instance.mixEnter.key[col, row].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[col, row].isCustomRGB = 0;
                NavigationViewModel.Instance.mixEnter.key[col, row].r = 0xff;
                NavigationViewModel.Instance.mixEnter.key[col, row].g = 0;
                NavigationViewModel.Instance.mixEnter.key[col, row].b = 0xff;
                NavigationViewModel.Instance.mixEnter.key[col, row].custom = new ME_Custom();
                NavigationViewModel.Instance.mixEnter.key[col, row].custom.rollDelay = 200;
            }
            // The total is computed after the reset, so a key just moved off mode 5 no longer
            // counts.
            ushort totalStep = GetAllStep();
            // Bytes 3 and 4 hold the total low byte first. For example, 300 steps is sent as 44
            // and then 1.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)totalStep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(totalStep >> 8);
            //02 10工具正向请求，不需要应答；
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9; //类型；混动灯
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 2; //RESET
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = col; //物理列
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = row; //物理行
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            // Updates the button from the model after the packet is queued.
            ReloadKey(col, row);
        }
        /// <summary>
        /// 获取本地键盘总步数
        /// </summary>
        /// <returns>返回总步数</returns>
        public ushort GetAllStep()
        {
            // Sums the custom step counts of every grid key whose mode is 5. Other modes add
            // nothing, and the whole-board entry is not included.
            ushort totalStep = 0;
            for (int rowCnt = 0; rowCnt < 5; rowCnt++)
            {
                for (int colCnt = 0; colCnt < 15; colCnt++)
                {
                    if (NavigationViewModel.Instance.mixEnter.key[colCnt, rowCnt].mode == 5)
                    {
                        // The running sum is a ushort, so it wraps past 65535.
                        totalStep += NavigationViewModel.Instance.mixEnter.key[colCnt, rowCnt].custom.step;
                    }
                }
            }
            // The total is also stored in the model, as well as returned.
            NavigationViewModel.Instance.mixEnter.allStep = totalStep;
            return totalStep;
        }
        #endregion

        #region Prog辅助指示灯
        /// <summary>
        /// 清零辅助指示灯
        /// </summary>
        public void ProgFlagClear()
        {
            // Uses the array's own dimensions to clear the marker on every button present.
            for (int colCnt = 0; colCnt < meb.GetLength(0); colCnt++)
            {
                for (int rowCnt = 0; rowCnt < meb.GetLength(1); rowCnt++)
                {
                    if (meb[colCnt, rowCnt] != null)
                        meb[colCnt, rowCnt].ProgFlagVisible = false;
                }
            }
        }
        /// <summary>
        /// 用于自定义指示灯加载的时候，确认哪些位置需要埋辅助指示灯
        /// </summary>
        /// <param name="mecKey">自定义变量</param>
        public void ProgFlagInit(ME_Custom mecKey)
        {
            // Marks the position of each of the first step recorded entries. Each stored column
            // and row must fall within meb's 15 by 5 bounds.
            for (int stepCnt = 0; stepCnt < mecKey.step; stepCnt++)
            {
                int curCol = mecKey.col[stepCnt];
                int curRow = mecKey.row[stepCnt];
                if (meb[curCol, curRow] != null)
                    meb[curCol, curRow].ProgFlagVisible = true;
            }
        }

        /// <summary>
        /// 混动灯 -- 发送消息
        /// </summary>
        /// <param name="mode">模式，详见ME_MODE</param>
        /// <param name="phy_row">物理行</param>
        /// <param name="phy_col">物理列</param>
        /// <param name="prog_cmd">下发状态</param>
        /// <param name="is_custom_rgb">是否自定义RGB</param>
        /// <param name="r">通常情况下R颜色值,0~FF</param>
        /// <param name="g">通常情况下G颜色值,0~FF</param>
        /// <param name="b">通常情况下B颜色值,0~FF</param>
        public void SendMEData(ME_MODE mode, byte phy_row, byte phy_col, PROG_CMD prog_cmd, byte is_custom_rgb, byte r, byte g, byte b)
        {
            #region 02 10 8 9
            // The total is refreshed first, so bytes 3 and 4 carry the current step count. The row
            // of sendBuf.data at writeAddr holds one packet.
            ushort totalStep = Instance.GetAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            // Byte 2 carries the command chosen by the caller.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(totalStep);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(totalStep >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // The lock byte is read only for a single key. For the 255,255 whole-board pair, byte
            // 7 is not written here.
            if (phy_col != 0xff || phy_row != 0xff)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked;
            }
            // Bytes 8 to 12 carry mode, colour flag and R, G, B.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = is_custom_rgb;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = r;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = g;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = b;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            #endregion
        }
        #endregion

        #region 发送混动灯实时数据
        /// <summary>
        /// 自定义指示灯重写保存功能
        /// </summary>
        public void ME_Save(ME_MODE mode)
        {
            // Nothing happens without a connection. When connected, the enabled level is lowered
            // and not raised again here.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // The global whole-board setting, not the selected button, decides whether the
                // whole-board entry or the selected key's entry is written.
                if (NavigationViewModel.Instance.MixEnterEntire == true)
                {
                    NavigationViewModel.Instance.mixEnter.entireMode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.entireCustomRGB = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.entireR = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.entireG = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.entireB = CustomColor.Color.B;

                }
                else
                {
                    // Uses the coordinates stored by the last click, which must be a real grid
                    // cell here.
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].mode = (byte)mode;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].isCustomRGB = IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].r = CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].g = CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[Instance.curKeyColNum, Instance.curKeyRowNum].b = CustomColor.Color.B;
                }
                // Row is passed before column to match SendMEData's parameter order. For the whole
                // board both are 255.
                SendMEData(mode, Instance.curKeyRowNum, Instance.curKeyColNum, PROG_CMD.PROG_SINGE_SET, IsCustomRGB, CustomColor.Color.R, CustomColor.Color.G, CustomColor.Color.B);
            }
        }

        /// <summary>
        /// 发送所有混动灯实时数据
        /// </summary>
        private void SendAllData()
        {
            // Queues a header-only packet with command byte 5 in the slot at writeAddr. Callers
            // check conn_index first, since this indexes fastConnList with it.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 5;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            // Moves to the next of the 512 slots, wrapping to 0 after 511.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        #endregion
        #endregion
        #endregion
    }
}
