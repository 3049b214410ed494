/*
 * Lets the user choose what one programmable key sends in modifier mode: a keyboard key (captured
 * by a hook or clicked on the on-screen board) or a single mouse action. OPEN copies the key's
 * stored setting into _mod_key, shows its label in DesContent, starts the worker thread on first
 * use and creates a Hook. The worker drains the hook's two FIFOs and passes each entry to a
 * handler, which updates _mod_key and the pressed state on the UI thread. SAVE writes _mod_key
 * into the shared key table and queues a packet in the device's send ring; CLOSE and unload
 * discard it. OPEN must run before the mouse command or the handlers, since _mod_key gets its
 * value there.
 */
using System;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows;
using System.Timers;

namespace RenraDex.Keyboard.LT64
{
    /// <summary>
    /// 把全键编程键的修饰键功能暂时独立出来
    /// </summary>
    public class ModModeViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Makes OnPropertyChanged public, so the setters below and outside code can raise change
        /// notification by property name.
        /// </summary>
        public void RaisePropChanged(string name) => OnPropertyChanged(name);
        /// <summary>
        /// The getter creates an instance on first read if none has been assigned. The constructor
        /// is public, so other instances can still exist alongside this one.
        /// </summary>
        public static ModModeViewModel Instance
        {
            get
            {
                if (Instance1 == null)
                    Instance1 = new ModModeViewModel();
                return Instance1;
            }
            set => Instance1 = value;
        }

        private static ModModeViewModel Instance1;

        /// <summary>
        /// Only the mouse command is wired here; the loaded, unloaded and page commands come from
        /// the base class overrides below.
        /// </summary>
        public ModModeViewModel()
        {
            ModMouseCmd = new Helpers.RelayCommand(ModMouseCmd_Execute);
        }

        /// <summary>
        /// Created on OPEN and set back to null on SAVE, CLOSE and unload. The worker thread reads
        /// it once per pass, so nulling it stops event processing from the next pass on.
        /// </summary>
        public Hook hook = null;                  // 钩子

        // 是否停止钩子
        private bool _IsHookStop = false;
        /// <summary>
        /// While true, both handlers ignore their events, but the worker still advances the FIFO
        /// read positions, so events that arrive during the pause are consumed and lost.
        /// </summary>
        public bool IsHookStop
        {
            get => _IsHookStop;
            set => _IsHookStop = value;
        }


        private string _DesContent;
        /// <summary>
        /// Label of the current choice, taken from KeyList.keyStr for keys or KeyList.mouseStr for
        /// mouse actions. The hook handlers set it from the worker thread.
        /// </summary>
        public string DesContent
        {
            get => _DesContent;
            set
            {
                _DesContent = value; RaisePropChanged("DesContent");
            }
        }


        private bool _IsHot = false;
        /// <summary>
        /// Setting true also resets Interval to 24. OPEN therefore assigns the stored interval
        /// after setting IsHot, or the saved value would be replaced. Setting false leaves Interval
        /// as it is.
        /// </summary>
        public bool IsHot
        {
            get => _IsHot;
            set
            {
                _IsHot = value; if (_IsHot == true)
                {
                    Interval = 24;
                }
                RaisePropChanged("IsHot");
            }
        }

        private ushort _Interval;
        /// <summary>
        /// Saved into _mod_key.interval only when IsHot is true, and sent to the device as two
        /// bytes, low byte first.
        /// </summary>
        public ushort Interval
        {
            get => _Interval;
            set
            {
                _Interval = value; RaisePropChanged("Interval");
            }
        }

        /// <summary>
        /// Loading the page runs the same path as an explicit "Open" page command.
        /// </summary>
        public override void LoadedCmd_Execute(Object parameter)
        {
            PageCmd.Execute("Open");
        }

        /// <summary>
        /// The hook is released first, so no captured key can change _mod_key while the rest of the
        /// state is cleared.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // 清钩子
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            // 关闭镜像检测
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Runs only when a connection is selected and its device object exists. It pairs
                // with the HOOK_OP_CMD sent on OPEN.
                if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                }
            }

            if (FullKeyProgViewModel.Instance.curKey != null)
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;

            // Only IsHot is reset here; Interval keeps its last value until the next OPEN.
            if (IsHot == true)
                IsHot = false;

            // 清数据
            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        /// <summary>
        /// The string parameter is matched case-insensitively, so "Open" selects OPEN. An unknown
        /// name makes Enum.Parse throw, and a non-string parameter fails the cast.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true))
            {
                case ModModePageCmd.OPEN:
                    // 复份当前值
                    _mod_key = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();

                    // type 0 means a keyboard key; keyRow and keyCol index the KeyList.keyStr grid
                    // directly.
                    if (_mod_key.type == 0)   // key
                    {
                        DesContent = KeyList.keyStr[_mod_key.keyRow, _mod_key.keyCol].ToString();
                    }
                    else   // 鼠标
                    {
                        // Mouse fields are checked in a fixed order: button, wheel, X, Y, and the
                        // first nonzero one sets the label. If all are zero, DesContent keeps its
                        // previous text. The signed casts read the stored raw values, so wheel 255
                        // becomes -1 (wheel down) and mouseX 65528 becomes -8 (left).
                        if (_mod_key.mouseButton != 0)
                        {
                            DesContent = KeyList.mouseStr[_mod_key.mouseButton];
                        }
                        else if (_mod_key.mouseWheel != 0)
                        {
                            // 正负数之分
                            if ((sbyte)_mod_key.mouseWheel > 0)
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                            else // 负数
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                        }
                        else if (_mod_key.mouseX != 0)
                        {
                            // 正负数之分
                            if ((Int16)_mod_key.mouseX > 0)
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                            else    // 负数
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                        }
                        else if (_mod_key.mouseY != 0)
                        {
                            // 正负数之分
                            if ((Int16)_mod_key.mouseY > 0)
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                            else    // 负数
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                        }
                    }

                    // mode 2 is the mode SAVE writes when IsHot is on. IsHot is assigned before
                    // Interval because its setter overwrites Interval with 24.
                    if (_mod_key.mode == 2)
                    {
                        IsHot = true;
                        Interval = _mod_key.interval;
                    }
                    else
                        IsHot = false;


                    // 置为修饰键模式，固件端认识此命令后，会不断回送当前的键值，以供dialog实时显示
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    {
                        // This line reads conn_index without checking it against -1, unlike the
                        // unload path.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }

                    // 开线程
                    if (timWork == null)
                    {
                        // The worker thread and its event are created only once and are reused by
                        // every later OPEN.
                        SubThread_Init();
                    }
                    

                    // 这两个MODE的钩子开启只需一个即可
                    hook = new Hook(HookMode.KB);

                    // Lets the worker start polling. Nothing here resets the event, so after the
                    // first OPEN the worker keeps looping every millisecond; while hook is null,
                    // each pass only sleeps.
                    timEvent.Set();

                    IsEnabled = true;
                    break;

                // The hook is released before saving, so a late key press cannot change _mod_key
                // while it is written. Unlike CLOSE, this case leaves IsEnabled as it is.
                case ModModePageCmd.SAVE:
                    // 清钩子
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }

                    Mod_ModeProgSave();

                    if (FullKeyProgViewModel.Instance.curKey != null)
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
                // Discards the edit: _mod_key is not written back, and the table keeps what OPEN
                // copied.
                case ModModePageCmd.CLOSE:
                    IsEnabled = false;

                    // 清钩子
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }

                    if (FullKeyProgViewModel.Instance.curKey != null)
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;

                    break;
                default:
                    break;
            }
        }



        #region "命令"

        private Helpers.RelayCommand _ModMouseCmd;
        public Helpers.RelayCommand ModMouseCmd { get => _ModMouseCmd; set => _ModMouseCmd = value; }


        /// <summary>
        /// Working copy of the key's modifier setting. It is taken as a Clone from the key table on
        /// OPEN and written back as a Clone on SAVE, so edits here reach the table only through
        /// SAVE.
        /// </summary>
        ModKey _mod_key;

        /// <summary>
        /// Sets type 1 and clears every mouse field first, so exactly one action is stored. This
        /// matches the single-field check order used on OPEN. keyRow and keyCol are left as they
        /// were. An unrecognised parameter leaves all mouse fields zero and DesContent unchanged; a
        /// null parameter throws at ToString.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            _mod_key.type = 1;
            _mod_key.mouseButton = 0;
            _mod_key.mouseWheel = 0;
            _mod_key.mouseY = 0;
            _mod_key.mouseX = 0;

            switch (parameter.ToString())
            {
                case "LeftButton":
                    // Buttons are stored as 1, 2 and 4 and used directly as indexes into
                    // KeyList.mouseStr.
                    _mod_key.mouseButton = 1;
                    DesContent = KeyList.mouseStr[_mod_key.mouseButton];
                    break;

                case "RightButton":
                    _mod_key.mouseButton = 2;
                    DesContent = KeyList.mouseStr[_mod_key.mouseButton];
                    break;

                case "Middle":
                    _mod_key.mouseButton = 4;
                    DesContent = KeyList.mouseStr[_mod_key.mouseButton];
                    break;

                case "WheelUp":
                    _mod_key.mouseWheel = 1;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;

                case "WheelDown":
                    // 255 is the byte form of -1, which OPEN reads back through the sbyte cast as
                    // wheel down.
                    _mod_key.mouseWheel = 255;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;

                case "Up":
                    // 65528 is 0xFFF8, which is -8 as a 16-bit two's complement value; the
                    // opposite direction uses +8. For example, Up stores mouseY 0xFFF8 and Down
                    // stores 8.
                    _mod_key.mouseY = 65528;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;

                case "Down":
                    _mod_key.mouseY = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;

                case "Left":
                    _mod_key.mouseX = 65528;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;

                case "Right":
                    _mod_key.mouseX = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;

                default:
                    break;
            }
        }

        #endregion

        // 键盘事件处理
        private void HookKeyboardProgHandle(int _Mode, int VKCode)
        {
            // Runs on the worker thread with a window message code and a virtual key code. Only
            // key-down messages change _mod_key; key-up messages only clear the on-screen pressed
            // state.
            if (IsHookStop == false)   // 未暂停
            {
                if (_Mode == 0x0100 || _Mode == 0x0104)   // WM_KEYDOWN / WM_SYSKEYDOWN
                {

                    // The low byte of the virtual key indexes VK_TO_INDEX, giving row then column.
                    // A 0xFF in either one marks a key with no grid position, and such keys are
                    // ignored.
                    var _index_y = KeyList.VK_TO_INDEX[VKCode & 0xFF, 0];
                    var _index_x = KeyList.VK_TO_INDEX[VKCode & 0xFF, 1];

                    if (_index_y != 0xFF && _index_x != 0xFF)
                    {
                        // 是指按键捕获，还按鼠标点选键盘按键一个性质
                        _mod_key.type = 0;

                        // This must come before the row and column are stored, so the saved
                        // position and the label both use the adjusted indexes.
                        KeyList.EnterDetected(VKCode, ref _index_y, ref _index_x);  // 因三个按键无法与LT64建立直接对应关系

                        _mod_key.keyRow = _index_y;
                        _mod_key.keyCol = _index_x;
                        DesContent = KeyList.keyStr[_index_y, _index_x].ToString();   // VMK的特殊性，所以直接取键位置的字符串索引
                        // Invoke blocks the worker until the UI thread has set IsKeyDown, so FIFO
                        // entries are handled strictly one at a time.
                        Application.Current.Dispatcher.Invoke(new Action(delegate
                        {
                            FullKeyProgViewModel.Instance.pkb[_index_y, _index_x].IsKeyDown = true;
                        }));
                    }
                }
                else if (_Mode == 0x0101 || _Mode == 0x0105)   // WM_KEYUP / WM_SYSKEYUP
                {

                    // Key-up does not change _mod_key, so the last key pressed stays selected
                    // after it is released.
                    var _index_y = KeyList.VK_TO_INDEX[VKCode & 0xFF, 0];
                    var _index_x = KeyList.VK_TO_INDEX[VKCode & 0xFF, 1];

                    if (_index_y != 0xFF && _index_x != 0xFF)
                    {
                        KeyList.EnterDetected(VKCode, ref _index_y, ref _index_x);  // 因三个按键无法与LT64建立直接对应关系

                        Application.Current.Dispatcher.Invoke(new Action(delegate
                        {
                            FullKeyProgViewModel.Instance.pkb[_index_y, _index_x].IsKeyDown = false;
                        }));
                    }
                }
            }
        }

        // 鼠标事件处理
        private void HookMouseProgHandle(byte message, byte row, byte col)
        {
            // Handles clicks on the on-screen board. state 1 selects that row and column as the
            // key; any other value only releases its pressed look. The row and column are used as
            // given, with no VK_TO_INDEX lookup.
            if (IsHookStop == false)   // 未暂停
            {
                if (message == 1)
                {
                    _mod_key.type = 0;
                    _mod_key.keyRow = row;
                    _mod_key.keyCol = col;
                    DesContent = KeyList.keyStr[row, col].ToString();   // VMK的特殊性，所以直接取键位置的字符串索引
                    Application.Current.Dispatcher.Invoke(new Action(delegate
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                    }));
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(new Action(delegate
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                    }));
                }
            }
        }

        /// <summary>
        /// The event starts unsignalled, so the new thread blocks in WaitOne until OPEN sets it.
        /// </summary>
        private void SubThread_Init()
        {
            timEvent = new System.Threading.ManualResetEvent(false);

            timWork = new System.Threading.Thread(ThreadWork);
            timWork.Priority = System.Threading.ThreadPriority.BelowNormal;
            timWork.Start();
        }

        // 发送命令给设备
        public void SendModData(ModKey _mod_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            // Fills the slot at writeAddr in the device's send ring. Layout: bytes 0 and 1 fixed,
            // 2 the command, 4–5 the step, 6 row, 7 column, 8 lock flag, 9 type, 10–15 payload, 16
            // mode, 17–18 interval. This requires conn_index to point at a connection whose hidDev
            // is not null.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;

            // The step is split low byte first; for example, 0x0123 puts 0x23 in byte 4 and 0x01
            // in byte 5.
            ushort step = FullKeyProgViewModel.Instance.UpdateAllStep();

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(step >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // The key's locked value goes in the high nibble and the low nibble is zero; locked 1
            // gives 0x10.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4 | 0);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _mod_key.type;

            // 设置模式
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = _mod_key.mode;

            if (_mod_key.type == 0)
            {
                // For a key, bytes 10 and 11 carry the keyStr row and column; bytes 12–15 are not
                // written in this case.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = _mod_key.keyCol;
            }
            else if (_mod_key.type == 1)
            {
                // CoordsY,CoordsX,实质上范围:0xFFF8(-8像素) ~ 0x0008(8像素)
                // 负数用补码表示，负数用补码，用原码加1求出
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.mouseButton;
                // Each axis is split low byte then high byte; mouseX 0xFFF8 puts 0xF8 in byte 11
                // and 0xFF in byte 12.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(_mod_key.mouseX);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(_mod_key.mouseX >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(_mod_key.mouseY);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(_mod_key.mouseY >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = _mod_key.mouseWheel;
            }

            // The interval is written for every mode, not only mode 2.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)_mod_key.interval;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(_mod_key.interval >> 8);

            // The ring holds 512 slots; after slot 511 is written, writeAddr wraps to 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }


        // 软按键处理
        private void Mod_ModeProgSave()
        {
            // Does nothing when no connection is selected, so the key table is not changed either.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // Clears the key's other programmed and media data before it is switched to MOD
                // mode.
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                // mode 2 is used when IsHot is on. mode 1 is used for a mouse action or a key
                // other than this key itself. mode 0 is used when the chosen key's column equals
                // curPhyCol and its row equals curPhyRow + 1; for example, at physical row 2,
                // column 5, choosing keyStr row 3, column 5 gives mode 0.
                if (IsHot == true)
                {
                    _mod_key.mode = 2;
                    _mod_key.interval = Interval;
                }
                else if (_mod_key.keyCol != FullKeyProgViewModel.Instance.curPhyCol || _mod_key.keyRow != (FullKeyProgViewModel.Instance.curPhyRow + 1) || _mod_key.type == 1)
                    _mod_key.mode = 1;
                else
                    _mod_key.mode = 0;   // 与自身相同的API作特殊处理

                // The table entry is updated before the packet is sent, so the in-memory table and
                // the device receive the same setting.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = (byte)KEY_MODE.MOD;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = _mod_key.Clone();

                SendModData(_mod_key, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);

                // Redraws the key from the updated table entry.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);    // 刷新键当前按下的状态
            }
        }

        // 线程
        private void ThreadWork()
        {
            // Each pass handles at most one entry from each FIFO and then sleeps 1 ms. Once
            // timEvent is set, WaitOne returns at once every time.
            while (true)
            {
                timEvent.WaitOne();
                // A local copy, so a hook set to null by the UI thread during a pass does not
                // affect the rest of that pass.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // The FIFO is empty when the read and write positions are equal.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == (byte)Hook.TYPE.KB_TYPE)
                        {
                            // The entry's wParam is passed as the message code and its hwnd field
                            // as the virtual key code.
                            HookKeyboardProgHandle(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) { }
                        }

                        // The read position wraps at MAX_PROG_STEP, the same size used for both
                        // FIFOs.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // Click entries of type KEYBOARD are passed with their state, row and
                        // column to the click handler.
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == (byte)Hook.ClickType.KEYBOARD)
                            HookMouseProgHandle(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        else
                        {
                            while (true) { }
                        }

                        // This advances and wraps the same way as the key FIFO above.
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }

                // 降低按压模拟CPU的占用率
                System.Threading.Thread.Sleep(1);
            }
        }

        // 两个线程
        private System.Threading.Thread timWork = null;
        /// <summary>
        /// Manual-reset event that gates the worker thread; it is created in SubThread_Init and set
        /// on each OPEN.
        /// </summary>
        private System.Threading.ManualResetEvent timEvent = null;
    }
}
