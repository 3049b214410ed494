/*
 * Drives the full-keyboard programming page: a shared instance keeps a grid of key button
 * controls, tracks the selected key and shows a selector overlay beside it. Page commands from the
 * selector lock or reset a key, open sub-pages for remapping, macros, media or layer keys, and
 * import or export memory files. Key settings live in NavigationViewModel.Instance.fullKeyProg and
 * are indexed by physical row and column. KeyList.PhyToAppIndex converts that pair to the grid
 * index before any control is touched. Device changes are written as records into the connected
 * device's 512-slot send ring, after MainWindowViewModel's EnabledLevel is lowered.
 * LoadedCmd_Execute must fill pkb before the clear and flag methods run, because they walk pkb
 * without a null check.
 */
using System;
using static RenraDex.Keyboard.M96F.NavigationViewModel;
using System.Windows;
using System.Windows.Controls;
using RenraDex.UserControl;
using Microsoft.Win32;

namespace RenraDex.Keyboard.M96F
{
    /// <summary>
    /// 全键编程模型类
    /// </summary>
    public class FullKeyProgViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Select is given 1, so Record follows as 2; KeyMode stores one of these values.
        /// </summary>
        public enum KBMode
        {
            Select = 1,
            Record
        }

        #region Property and Field

        /// <summary>
        /// 单例
        /// </summary>
        private static FullKeyProgViewModel instance;

        /// <summary>
        /// 单例
        /// </summary>
        public static FullKeyProgViewModel Instance
        {
            // The instance is created on first read. The setter can swap in another object, and
            // later reads return that object until it is replaced again.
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
        /// FN键坐标
        /// </summary>
        private Thickness onscreen = new Thickness(566, 237, 0, 0);

        /// <summary>
        /// CTRL键坐标
        /// </summary>
        private Thickness onscreen2 = new Thickness(513, 237, 0, 0);

        /// <summary>
        /// 物理阵列的实际大小，准确来说是矩阵：X=6 Y=19
        /// </summary>
        public ProgKeyboardButton[,] pkb;

        /// <summary>
        /// 被选中的物理按键对应的UI控件指针
        /// </summary>
        public ProgKeyboardButton curKey;

        /// <summary>
        /// 被选中的物理按键的物理行
        /// </summary>
        public byte curPhyRow;

        /// <summary>
        /// 被选中的物理按键的物理列
        /// </summary>
        public byte curPhyCol;

        /// <summary>
        /// 按键编程状态
        /// </summary>
        public KBMode KeyMode { get; set; }
       
        /// <summary>
        /// FN或CTRL放在选择器左边
        /// </summary>
        public Thickness FnMargin
        {
            // When FnCtrlSwap is set, the FN label takes the CTRL position (513,237) and
            // CtrlMargin returns the FN position (566,237), so the two labels trade places;
            // otherwise each keeps its own.
            get
            {
                if (NavigationViewModel.Instance.FnCtrlSwap)
                    return onscreen2;
                else
                    return onscreen;
            }
        }

        /// <summary>
        /// CTRL或FN放在选择器左边
        /// </summary>
        public Thickness CtrlMargin
        {
            get
            {
                if (NavigationViewModel.Instance.FnCtrlSwap)
                    return onscreen;
                else
                    return onscreen2;
            }
        }

        /// <summary>
        /// 选择器位置
        /// </summary>
        private Thickness selectorLocation;

        /// <summary>
        /// 选择器位置
        /// </summary>
        public Thickness SelectorLocation
        {
            get
            {
                return selectorLocation;
            }
            // Raising the change notification is what makes the bound selector move when
            // KeyCmd_Execute sets a new location.
            set
            {
                selectorLocation = value;
                OnPropertyChanged(nameof(SelectorLocation));
            }
        }

        /// <summary>
        /// 选择器显隐性
        /// </summary>
        private Visibility selectorVisible = Visibility.Hidden;

        /// <summary>
        /// 选择器显隐性
        /// </summary>
        public Visibility SelectorVisible
        {
            get
            {
                return selectorVisible;
            }
            // SelectorShow and SelectorHide compare before they assign, so this notification fires
            // only when the visibility really changes.
            set
            {
                selectorVisible = value;
                OnPropertyChanged(nameof(SelectorVisible));
            }
        }

        /// <summary>
        /// 存储区号
        /// </summary>
        public byte KeyMemNum { get { return NavigationViewModel.Instance.devCfg.keyMemNum; } }

        /// <summary>
        /// 当前操作的层级键索引
        /// </summary>
        public int cur_layer_key_index = -1;

        /// <summary>
        /// 四组层级键
        /// </summary>
        private string[] layer_key_text = new string[4];

        /// <summary>
        /// 控件绑定层级键
        /// </summary>
        public string[] LayerKeyText
        {
            // The four strings are rebuilt from NavigationViewModel's layer_key slots on every
            // read, and the same backing array is refilled and returned each time. A slot whose
            // is_actived is 1 shows the KeyList.keyStr label at its stored row and column. Any
            // other value shows the prompt text instead.
            get
            {
                for (int i = 0; i < 4; i++)
                {
                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                    {
                        int phyRow = NavigationViewModel.Instance.layer_key[i].row;
                        int phyCol = NavigationViewModel.Instance.layer_key[i].col;
                        layer_key_text[i] = KeyList.keyStr[phyRow, phyCol].ToString();
                    }
                    else
                    {
                        layer_key_text[i] = "设置层级键";
                    }
                }
                return layer_key_text;
            }         
        }

        /// <summary>
        /// 控件绑定层级键匹配标志
        /// </summary>
        public bool IsLayerKeyChecked
        {
            // This always yields false; UnloadedCmd_Execute raises its change notification so
            // bound controls read it again.
            get
            {
                return false;
            }
        }
        #endregion


        #region IOC

        /// <summary>
        /// 按键按下松开命令
        /// </summary>
        private Helpers.RelayCommand keyUpDown;

        /// <summary>
        /// 按键命令
        /// </summary>
        private Helpers.RelayCommand keyCmd;

        /// <summary>
        /// 内存区域命令
        /// </summary>
        private Helpers.RelayCommand memCmd;

        /// <summary>
        /// 层级键命令
        /// </summary>
        private Helpers.RelayCommand keyLayerCmd;

        /// <summary>
        /// 构造函数
        /// </summary>
        public FullKeyProgViewModel()
        {
            // Each command is built only from an execute delegate, so the handlers below are the
            // only code that runs when the bound controls fire.
            KeyLayerCmd = new Helpers.RelayCommand(KeyLayerCmd_Execute);
            MemCmd = new Helpers.RelayCommand(MemCmd_Execute);
            KeyCmd = new Helpers.RelayCommand(KeyCmd_Execute);
            KeyUpDown = new Helpers.RelayCommand(KeyUpDown_Execute);
        }


        /// <summary>
        /// 按键按下松开命令
        /// </summary>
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
        /// 按键按下松开命令执行
        /// </summary>
        /// <param name="parameter">和键盘外设连接的按键用xml解释class保存一个，这个是传输数据</param>
        public void KeyUpDown_Execute(object parameter)
        {
            /// 页面指针不为空表示当前处于特殊界面
            if (CurPage != null)
            {
                /// 最常见的情况是处于钩子编程模式
                Hook hook = null;
                // The hooks are checked in a fixed order: Mod, then Prog, then KeyLayer. The first
                // one that is not null receives the key events, even if a later one is also set.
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

                // The parameter's text is split on commas before the hook check, so the parameter
                // must not be null whenever a sub-page is open. With a hook, fields 0, 1 and 2
                // must each parse as a byte (0–255), or Convert.ToByte throws. For example,
                // "1,3,5" gives state 1, row 3 and col 5.
                string[] keystate = parameter.ToString().Split(',');
                if (hook != null)
                {
                    byte state = Convert.ToByte(keystate[0]);
                    byte row = Convert.ToByte(keystate[1]);
                    byte col = Convert.ToByte(keystate[2]);
                    // One record is filled at the current write slot: type 0, the delay read from
                    // progTim, then the state, row and column taken from the parameter.
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].type = 0x0;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].state = state;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].row = row;
                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.writeAddr].col = col; //按键编程写内存的时候需要使用应用阵列编号
                    // The write index moves forward and wraps at MAX_PROG_STEP. If that limit were
                    // 8, a write at slot 7 would send the next write to slot 0 and overwrite the
                    // oldest entry.
                    hook.clickKeyboardFIFO.writeAddr++;
                    hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
                }
                else
                {
                    /// 否则如果当前页面是宏编程界面，而这里没有钩子，则根据按键状态显隐宏编程界面里的提示框。
                    if (CurPage == new Uri("Keyboard/Common/View/Prog/ProgModePage.xaml", UriKind.Relative))
                    {
                        // In this branch the first field is compared as text: only "一" shows the
                        // tip, and any other value hides it. The same field is read as a number in
                        // the hook branch above.
                        if (keystate[0] == "一")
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

        /// <summary>
        /// 按键命令类型，用于区分键编程类型和按键类型
        /// </summary>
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

        /// <summary>
        /// 内存命令类型，用于区分内存
        /// </summary>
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

        /// <summary>
        /// 层级键命令类型，用于区分层级键
        /// </summary>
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
        /// 按键命令执行，当按键在全键编程界面中处于某种状态时按下确定执行
        /// </summary>
        /// <param name="parameter">物理按键对应的横纵坐标</param>
        public void KeyCmd_Execute(object parameter)
        {
            /// 如果已经处于Mod界面、Prog界面、组合键自定义界面、组合自定义界面之中，按键的功能会被屏蔽
            /// 请注意每个键值的小界面都是相同的数据类型
            if (CurPage == null &&
                (parameter as ProgKeyboardButton).CurStyle == KeyStyle.Normal &&
                (parameter as ProgKeyboardButton).IsSelected == true)
            {
                // The selector opens only when no sub-page is open, the button style is Normal and
                // the button is already selected. A parameter that is not a ProgKeyboardButton
                // makes the as-cast yield null, and the first property read then throws.
                curKey = parameter as ProgKeyboardButton;
                curPhyRow = curKey.PhyRow;
                curPhyCol = curKey.PhyCol;
                // The selector is placed from the key's centre, shifted by 50−95 = −45
                // horizontally and 28−95 = −67 vertically. A key at margin (100,50) and size 40×40
                // puts the selector at (75,3).
                SelectorLocation = new Thickness(curKey.Margin.Left + curKey.Width / 2 + 50 - 95,
                                                 curKey.Margin.Top + curKey.Height / 2 + 28 - 95, 0, 0);
                SelectorShow();
            }
        }

        /// <summary>
        /// 层级键命令执行
        /// </summary>
        /// <param name="parameter">按钮索引</param>
        public void KeyLayerCmd_Execute(object parameter)
        {
            // The selector is hidden and the current key deselected before the sub-page opens.
            // KeyCmd_Execute then ignores clicks while CurPage is set.
            SelectorHide();
            if (curKey != null)
            {
                curKey.IsSelected = false;          
            }          
            // The parameter is converted to an index into the four layer slots; for example, the
            // string "2" gives slot 2.
            cur_layer_key_index = Convert.ToInt32(parameter);         
            /// 不管编程按键类型为何，层级键的界面可以以组合自定义界面的方式加载，但是编程类型会更改
            CurPage = new Uri("Keyboard/M96F/View/CusProgLayerPage.xaml", UriKind.Relative);
        }

        /// <summary>
        /// 内存命令执行，当按键在全键编程界面中切换内存区时执行
        /// </summary>
        /// <param name="parameter">MAIN_MEM表示出厂配置；MEM_1表示用户自定义配置1；MEM_2表示用户自定义配置2</param>
        public void MemCmd_Execute(object parameter)
        {
            // Any memory switch first closes the open sub-page and the selector. It clears
            // selection only when the grid exists, because KeySelectedClear walks pkb directly.
            CurPage = null;
            SelectorHide();
            if (pkb != null) KeySelectedClear();
            string par = parameter.ToString();
            switch (par)
            {
                // Each memory number matches either a long name or a short character. Only numbers
                // 0 and 1 also point fullKeyProg at the M1 or M2 data and reload every key.
                // Numbers 2 and 3 set only the number, and an unmatched string changes nothing
                // here.
                case "MAIN_MEM":
                case "出厂":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 0;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
                    ReloadAllKey();
                    break;
                case "MEM_1":
                case "一":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 1;
                    NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
                    ReloadAllKey();
                    break;
                case "MEM_2":
                case "二":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 2;
                    break;
                case "MEM_3":
                case "三":
                    NavigationViewModel.Instance.devCfg.keyMemNum = 3;
                    break;
            }
            /// 当MATCH成分大于1的情况下，是键盘切换了内存区域
            if (parameter.ToString().Length > 1)
            {
                // The test uses string length, not the matched case. "MEM_1" (5 characters) and
                // "出厂" (2 characters) bump newTaskID. "一" (1 character) instead raises the
                // KeyMemNum notification.
                NavigationViewModel.Instance.newTaskID++;
            }
            else
            {
                OnPropertyChanged(nameof(KeyMemNum));
            }
        }
        #endregion

        #region Cmd Methods

        /// <summary>
        /// 显示选择器
        /// </summary>
        private void SelectorShow()
        {
            // Hidden rather than Collapsed is used for hiding below, so in WPF the selector keeps
            // its layout space while invisible.
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        /// <summary>
        /// 隐藏选择器
        /// </summary>
        private void SelectorHide()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 上锁
        /// </summary>
        /// <param name="phyRow">物理行</param>
        /// <param name="phyCol">物理列</param>
        private void Locking(byte phyRow, byte phyCol)
        {
            // Locking runs only while a device is connected (conn_index not −1). The UI is
            // disabled one level before the record is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                byte uiRow = phyRow;
                byte uiCol = phyCol;
                KeyList.PhyToAppIndex(ref uiRow, ref uiCol); //为了显示锁，需要换算UI控件的下标
                // The flag toggles between 1 and 0, and the lock icon follows. Any other stored
                // value matches neither branch, so the flag and icon stay unchanged, but the
                // record below is still queued.
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                    pkb[uiRow, uiCol].IsLocked = false;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 1;
                    pkb[uiRow, uiCol].IsLocked = true;
                }
                //注意：以下两行以shift合并进单片机危险
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol; // 物理列
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow; // 物理行
                // The lock flag is shifted into the high nibble, so locked 1 sends 0x10 and locked
                // 0 sends 0x00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked << 4);
                // The send index wraps at 512, so a record written at slot 511 moves the index
                // back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// 重置改键的钩子数据为默认数据（钩子数据默认全部无效）
        /// </summary>
        /// <param name="phyRow">物理行</param>
        /// <param name="phyCol">物理列</param>
        public void Key_ModReset(byte phyRow, byte phyCol)
        {
            // Interval, mode, mouse fields and type are zeroed. The remap target row and column
            // are set to the key's own application position, read from its control, so the key
            // maps to itself. pkb must therefore be filled before this runs.
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.interval = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode = 0;
            byte uiRow = phyRow;
            byte uiCol = phyCol;
            KeyList.PhyToAppIndex(ref uiRow, ref uiCol); //为了显示锁，需要换算UI控件的下标
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyCol = pkb[uiRow, uiCol].AppCol;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.keyRow = pkb[uiRow, uiCol].AppRow;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseButton = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseWheel = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseX = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mouseY = 0;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.type = 0;
        }

        /// <summary>
        /// 重置宏的钩子数据为默认数据（钩子数据默认全部无效）
        /// </summary>
        /// <param name="phyRow">物理行</param>
        /// <param name="phyCol">物理列</param>
        public void Key_ProgReset(byte phyRow, byte phyCol)
        {
            // Step is set to 0 along with nulling the arrays. ProgFlagInit reads keyCol, keyRow
            // and type only up to step, so zero steps keeps it from touching the null arrays. The
            // roll delay returns to 30.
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
        /// 重置媒体的钩子为默认数据（钩子数据默认全部无效）
        /// </summary>
        /// <param name="phyRow">物理行</param>
        /// <param name="phyCol">物理列</param>
        public void Key_MediaReset(byte phyRow, byte phyCol)
        {
            // The media slot goes back to index 1 with data 0.
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.index = 1;
            NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].media.data = 0;
        }

        /// <summary>
        /// 重置某个键的所有功能为默认数据
        /// </summary>
        /// <param name="phyRow">物理行</param>
        /// <param name="phyCol">物理列</param>
        public void ResetKey(byte phyRow, byte phyCol)
        {
            // Reset requires a connected device and lowers the enabled level, as Locking does.
            // Mode is set to 0 before the totals are recounted. UpdateAllStep counts only mode-1
            // keys, so this key's old macro steps drop out of the new total.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked = 0;
                Key_ModReset(phyRow, phyCol);
                Key_ProgReset(phyRow, phyCol);
                Key_MediaReset(phyRow, phyCol);
                //由于重置按键可能会修改到全键编程的总步数，所以先
                ushort allStep = UpdateAllStep();
                // The total step count goes into bytes 4 and 5, low byte first. A total of 300
                // (0x012C) sends 0x2C then 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)allStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(allStep >> 8); // 全键编程总步数
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x3;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phyCol; // 物理列
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phyRow; // 物理行
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // Reloading last refreshes this key's lock icon and mode badge from the data that
                // was just reset.
                ReloadKey(phyRow, phyCol);
            }
        }

        /// <summary>
        /// 更新编程总步数
        /// </summary>
        public ushort UpdateAllStep()
        {
            // Only keys in macro mode (mode 0x01) add their step counts. For example, two macro
            // keys with 10 and 25 steps give 35, and all other keys add nothing. The sum is a
            // ushort, so in C# it wraps past 65535. The result is stored in fullKeyProg.allStep
            // and also returned.
            ushort allStep = 0;
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 18; j++)
                {
                    if (NavigationViewModel.Instance.fullKeyProg.key[i, j].mode == 0x01)
                    {
                        allStep += NavigationViewModel.Instance.fullKeyProg.key[i, j].prog.step;
                    }
                }
            }
            NavigationViewModel.Instance.fullKeyProg.allStep = allStep;
            return allStep;
        }

        /// <summary>
        /// 完全重加载自定义键盘阵列UI界面
        /// </summary>
        private void ReloadAllKey()
        {
            // This walks physical rows 0–5 and columns 0–17. ReloadKey converts each pair to the
            // grid index and skips pairs that have no control.
            for (byte i = 0; i < 6; i++)
            {
                for (byte j = 0; j < 18; j++)
                {
                    ReloadKey(i, j);
                }
            }
        }


        /// <summary>
        /// 清除按键阵列控件当前选中的按键，主要用于显隐选择器的时候
        /// </summary>
        public void KeySelectedClear()
        {
            // The whole 6×19 grid is walked, and null slots are skipped, since not every grid
            // position holds a key. pkb itself must already be set, or GetLength throws.
            for (int i = 0; i < pkb.GetLength(0); i++)
            {
                for (int j = 0; j < pkb.GetLength(1); j++)
                {
                    if (pkb[i, j] != null)
                    {
                        pkb[i, j].IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// 清除按键阵列控件当前按下的按键
        /// </summary>
        public void KeyDownClear()
        {
            // This uses the same full-grid walk with null slots skipped; only the pressed state is
            // cleared, not selection or flags.
            for (int i = 0; i < pkb.GetLength(0); i++)
            {
                for (int j = 0; j < pkb.GetLength(1); j++)
                {
                    if (pkb[i, j] != null)
                    {
                        pkb[i, j].IsKeyDown = false;
                    }
                }
            }
        }

        /// <summary>
        /// 清除按键阵列控件的所有全键编程标志
        /// </summary>
        public void ProgFlagClear()
        {
            // Every macro marker is hidden. UnloadedCmd_Execute calls this, so leaving the page
            // always clears the markers.
            for (int i = 0; i < pkb.GetLength(0); i++)
            {
                for (int j = 0; j < pkb.GetLength(1); j++)
                {
                    if (pkb[i, j] != null)
                    {
                        pkb[i, j].ProgFlagVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// 重建键盘全键编程按键标志位
        /// </summary>
        /// <param name="progKey">一个按键的2.4k模式下的M1编程数据</param>
        public void ProgFlagInit(ProgKey progKey)
        {
            // For each recorded step below progKey.step, a step of type 0 marks the key at its
            // stored row and column. Those values index pkb directly. Steps of other types add no
            // marker, and grid gaps are skipped by the null check.
            for (int i = 0; i < progKey.step; i++)
            {
                int col = progKey.keyCol[i];
                int row = progKey.keyRow[i];
                if ((progKey.type[i] == 0) && pkb[row, col] != null)
                    pkb[row, col].ProgFlagVisible = true;
            }
        }

        /// <summary>
        /// 刷新按键配置
        /// </summary>
        /// <param name="phyRow">物理行</param>
        /// <param name="phyCol">物理列</param>
        public void ReloadKey(byte phyRow, byte phyCol)
        {
            byte row = phyRow;
            byte col = phyCol;
            // The data is addressed by physical position, but the control is found at the
            // converted application position.
            KeyList.PhyToAppIndex(ref row, ref col); //注意，30+11的pkb要求传入的是一个应用下标，所以这里数据结构又要换过来
            // Nothing happens until the grid is loaded, the position holds a control and a
            // configuration exists. This lets memory switches run before the page has loaded.
            if(pkb != null && pkb[row, col] != null && NavigationViewModel.Instance.fullKeyProg != null)
            { 
                // Only the values 1 and 0 change the lock icon; any other value leaves it as it
                // was.
                if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 1)
                {
                    pkb[row, col].IsLocked = true;
                }
                else if (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].locked == 0)
                {
                    pkb[row, col].IsLocked = false;
                }
                // Mode 0 shows Normal, Change or Hot according to the remap sub-mode 0, 1 or 2.
                // Mode 1 shows Prog and mode 2 shows Media. Unmatched values leave the control's
                // Mode unchanged.
                switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mode)
                {
                    case 0x00:
                        switch (NavigationViewModel.Instance.fullKeyProg.key[phyRow, phyCol].mod.mode)
                        {
                            case 0x00:
                                pkb[row, col].Mode = ProgMode.Normal;
                                break;
                            case 0x01:
                                pkb[row, col].Mode = ProgMode.Change;
                                break;
                            case 0x02:
                                pkb[row, col].Mode = ProgMode.Hot;
                                break;
                        }
                        break;
                    case 0x01:
                        pkb[row, col].Mode = ProgMode.Prog;
                        break;
                    case 0x02:
                        pkb[row, col].Mode = ProgMode.Media;
                        break;
                }
            }
        }

        /// <summary>
        /// 按键编程状态发送
        /// </summary>
        private void Key_PlayRecord()
        {
            // The record carries 0x8, 0x3, 0x5 and the current memory number in byte 3. There is
            // no connection check here, so callers must confirm conn_index is not −1 first, as the
            // IMPORT branch does.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x5;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = NavigationViewModel.Instance.devCfg.keyMemNum;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        #endregion
        #region Base Methods
        /// <summary>
        /// A new 6×19 grid is built on every load. Each Grid child must be a ProgKeyboardButton, or
        /// the foreach cast throws. Each child is stored at its AppRow and AppCol, so a later child
        /// with the same position replaces an earlier one.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            /// Grid(parameter)::Children会调用加载的Children中的LoadedCmd_Execute，这里只能执行一次，
            /// 不过为了界面可以随时刷新用的。
            /// FullKeyProgView中有这个属性赋值行为，因此可以保证不会影响到界面随时刷新
            this.pkb = new ProgKeyboardButton[6, 19];
            foreach (ProgKeyboardButton pk in (parameter as Grid).Children)
            {
                this.pkb[pk.AppRow, pk.AppCol] = pk;
            }

            /// 刷新按键
            if (NavigationViewModel.Instance.fullKeyProg != null)
            {
                ReloadAllKey();
            }
            // After the grid is indexed, loading finishes by issuing the OPEN command.
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// The cleanup closes any sub-page, deselects the key, hides the selector and clears macro
        /// markers. SUB_CLOSE_OVER calls it with a null parameter, which it never reads.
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
            OnPropertyChanged(nameof(IsLayerKeyChecked));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an enum member, matched case-insensitively, so
            // "lock" selects LOCK. An unknown name makes Enum.Parse throw.
            FullKeyProgPageCmd enum_par = (FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true);
            switch (enum_par)
            {
                case FullKeyProgPageCmd.OPEN:
                    IsEnabled = true;
                    break;
                case FullKeyProgPageCmd.LOCK:
                    // LOCK and RESET read the position stored on the shared Instance and then
                    // re-enter through PageCmd. SELECTOR_RETURN then hides the selector and
                    // deselects the key.
                    Locking(Instance.curPhyRow,  Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;

                case FullKeyProgPageCmd.SELECTOR_RETURN:
                    SelectorHide();
                    if (curKey != null)
                    {
                        curKey.IsSelected = false;
                    }
                    break;

                case FullKeyProgPageCmd.RESET:
                    ResetKey(Instance.curPhyRow, Instance.curPhyCol);
                    PageCmd.Execute("SELECTOR_RETURN");
                    break;

                case FullKeyProgPageCmd.MOD:
                    // MOD, PROG and MEDIA open their sub-page and hide the selector but leave
                    // curKey selected. The sub-page stays set until MemCmd, unload or
                    // SUB_CLOSE_OVER clears CurPage.
                    CurPage = new Uri("Keyboard/Common/View/Mod/ModModePage.xaml", UriKind.Relative);
                    SelectorHide();
                    break;

                case FullKeyProgPageCmd.PROG:
                    CurPage = new Uri("Keyboard/Common/View/Prog/ProgModePage.xaml", UriKind.Relative);
                    SelectorHide();
                    break;

                case FullKeyProgPageCmd.MEDIA:
                    CurPage = new Uri("Keyboard/M96F/View/MediaModePage.xaml", UriKind.Relative);
                    SelectorHide();
                    break;

                /// 当匹配这句的时候，就会执行编程某个键的逻辑
                case FullKeyProgPageCmd.SUB_CLOSE_OVER:
                    // Closing a sub-page reuses the unload cleanup, so curKey is deselected and
                    // every macro marker cleared.
                    UnloadedCmd_Execute(null);
                    break;

                case FullKeyProgPageCmd.EXPORT:
                    /// 打开文件浏览器
                    SaveFileDialog sfd = new SaveFileDialog();
                    // Only .ggd files are offered. The current memory number is cast to MEM_NUM
                    // and written only when the dialog returns true; cancelling writes nothing.
                    sfd.Filter = "固件编程|*.ggd";
                    if (sfd.ShowDialog() == true)
                    {
                        NavigationViewModel.Instance.MemToBinFile((MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, true, sfd.FileName);
                    }
                    break;

                case FullKeyProgPageCmd.IMPORT:
                    // The enabled level is lowered before the dialog opens, so every exit path
                    // below has to decide whether to raise it again.
                    MainWindowViewModel.Instance.EnabledLevel--;
                    OpenFileDialog ofd = new OpenFileDialog();
                    ofd.Filter = "固件编程|*.ggd";
                    if (ofd.ShowDialog() == true)
                    {
                        // After a successful read, MemToBinFile is called with false and no file
                        // name, and all keys are reloaded before any device record is sent.
                        if (NavigationViewModel.Instance.BinFileToMem((MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, ofd.FileName))
                        {
                            NavigationViewModel.Instance.MemToBinFile((MEM_NUM)NavigationViewModel.Instance.devCfg.keyMemNum, false, null);
                            ReloadAllKey();
                            // With a device connected, the current memory number is queued by
                            // Key_PlayRecord. Without one, the level lowered above is raised
                            // again, but only while it is below zero.
                            if (NavigationViewModel.Instance.conn_index != -1)
                                Key_PlayRecord();
                            else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                MainWindowViewModel.Instance.EnabledLevel++;
                        }
                        else
                        {
                            // On a failed import or a cancelled dialog, the level lowered above is
                            // restored, but only while it is below zero. A successful import
                            // to a connected device leaves it lowered.
                            if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                MainWindowViewModel.Instance.EnabledLevel++;
                        }
                    }
                    else
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            MainWindowViewModel.Instance.EnabledLevel++;
                    }
                    break;
            }

        }
        #endregion
    }
}
