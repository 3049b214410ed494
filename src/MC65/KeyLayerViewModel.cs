/*
 * Lets the user choose which physical key acts as the selected layer key, either by pressing it on
 * the keyboard or by clicking it on screen, then sends the layer-key table to the connected
 * device. OPEN copies the selected entry of NavigationViewModel.Instance.layer_key into temp,
 * calls HOOK_OP_CMD on the connected device, starts one background worker the first time and
 * installs a keyboard Hook. The worker drains the hook's two FIFOs and passes each entry to a
 * KeyProcess overload, which updates temp and the on-screen highlight through the dispatcher. SAVE
 * drops the hook, writes temp back into the shared table and queues one report in the device's
 * send ring.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.MC65 {
    public class KeyLayerViewModel : Helpers.ViewModelBase {
        /// <summary>
        /// Created on first read of Instance; the setter lets other code replace it.
        /// </summary>
        private static KeyLayerViewModel _instance = null;
        /// <summary>
        /// When true, both KeyProcess overloads ignore every event, even while the edited entry is
        /// active.
        /// </summary>
        private bool _is_hook_stop = false;
        private string _des_content = null;
        /// <summary>
        /// The worker copies this reference at the start of each pass, so setting it to null stops
        /// event handling without stopping the thread. OPEN creates a new hook each time, and SAVE,
        /// CLOSE and unload clear it and set it to null.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Working entry for the layer key being edited. IsActiced, IsKeyUpTrig and the KeyProcess
        /// handlers change it, and only SaveProg writes it back into the shared table.
        /// </summary>
        private layer_key_t temp;
        /// <summary>
        /// Worker thread created once by Start_Hook; null means it has not been started yet.
        /// </summary>
        private Thread hookThd;
        /// <summary>
        /// Gate for the worker. It is created unsignalled and set by OPEN, and nothing in this
        /// class resets it.
        /// </summary>
        private ManualResetEvent hookMre;

        public static KeyLayerViewModel Instance {
            get {
                if (_instance == null)
                    _instance = new KeyLayerViewModel();
                return _instance;
            }

            set {
                _instance = value;
            }
        }

        public KeyLayerViewModel() {
        }

        /// <summary>
        /// Loading the view runs the OPEN branch of PageCmd_Execute.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter) {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Drops the hook so the worker stops handling events. It calls HOOK_ED_CMD only when a
        /// device is connected (conn_index -1 means none), then clears the key-down highlights.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter) {
            if (hook != null) {
                hook.HookClear();
                hook = null;
            }

            if (NavigationViewModel.Instance.conn_index != -1) {
                if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null) {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                }
            }
            FullKeyProgViewModel.Instance.KeyDownClear();

        }

        /// <summary>
        /// The parameter is a command name, matched case-insensitively; a name outside
        /// KeyLayerPageCmd makes Enum.Parse throw.
        /// </summary>
        public override void PageCmd_Execute(object parameter) {
            switch ((KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd), (string)parameter, true)) {
                case KeyLayerPageCmd.OPEN:

                    // temp now holds the entry chosen in FullKeyProgViewModel, so the two bound
                    // flags are refreshed next.
                    temp = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];

                    OnPropertyChanged(nameof(IsActiced));
                    OnPropertyChanged(nameof(IsKeyUpTrig));

                    // The stored row is one less than the keyStr row, because KeyProcess saves row
                    // - 1. A key found at row 3 is stored as 2 and shown here from keyStr[3, col].
                    DesContent = KeyList.keyStr[temp.row + 1, temp.col].ToString();
                    if (NavigationViewModel.Instance.conn_index != -1) {
                        if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null) {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                    }
                    // The worker is started only once per instance, and later OPENs reuse it.
                    if (hookThd == null) {
                        Start_Hook();
                    }

                    // This runs after Start_Hook so that hookMre exists; setting the gate releases
                    // the worker.
                    hook = new Hook(HookMode.KB);
                    hookMre.Set();

                    IsEnabled = true;


                    break;
                case KeyLayerPageCmd.SAVE:
                    // Removing the hook first means later key events no longer reach temp while it
                    // is being saved.
                    if (hook != null) {
                        hook.HookClear();
                        hook = null;
                    }

                    SaveProg();
                    break;
                case KeyLayerPageCmd.CLOSE:
                    // Disables the page and drops the hook without saving; the next OPEN reloads
                    // temp from the shared table.
                    IsEnabled = false;
                    if (hook != null) {
                        hook.HookClear();
                        hook = null;
                    }
                    break;
            }
        }

        public bool IsHookStop {
            get {
                return _is_hook_stop;
            }
            set {
                _is_hook_stop = value;
            }
        }

        public string DesContent {
            get {
                return _des_content;
            }
            set {
                _des_content = value;
                OnPropertyChanged(nameof(DesContent));

            }
        }

        /// <summary>
        /// Both flags are stored as bytes in temp. Any non-zero byte reads as true, and the setter
        /// writes back 1 or 0.
        /// </summary>
        public bool IsActiced {
            get {
                return Convert.ToBoolean(temp.is_actived);
            }
            set {
                temp.is_actived = Convert.ToByte(value);
                OnPropertyChanged(nameof(IsActiced));
            }
        }

        public bool IsKeyUpTrig {
            get {
                return Convert.ToBoolean(temp.is_up_trig);
            }
            set {
                temp.is_up_trig = Convert.ToByte(value);
                OnPropertyChanged(nameof(IsKeyUpTrig));
            }
        }

        void KeyProcess(int type, int vk) {


            // Events count only while the entry being edited is active.
            if (IsActiced && !IsHookStop) {
                //按下
                if (type == 256 || type == 260) {

                    // Only the low byte of the key code indexes the lookup table, which yields a
                    // display row and column; EnterDetected can then change both by reference.
                    byte row = KeyList.VK_TO_INDEX[vk & 0xFF, 0];
                    byte col = KeyList.VK_TO_INDEX[vk & 0xFF, 1];
                    KeyList.EnterDetected(vk, ref row, ref col);

                    // Keys that are not physical keys are ignored. On a press, the key becomes the
                    // layer key, stored with its row minus one and shown by name.
                    if (KeyList.IsPhyKey(row, col)) {
                        temp.row = (byte)(row - 1);
                        temp.col = col;
                        DesContent = KeyList.keyStr[row, col].ToString();
                        //界面变化
                        Application.Current.Dispatcher.Invoke(() => {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        });
                    }
                }
                //弹起
                else if (type == 257 || type == 261) {

                    byte row = KeyList.VK_TO_INDEX[vk & 0xFF, 0];
                    byte col = KeyList.VK_TO_INDEX[vk & 0xFF, 1];
                    KeyList.EnterDetected(vk, ref row, ref col);

                    if (KeyList.IsPhyKey(row, col)) {
                        //界面变化
                        Application.Current.Dispatcher.Invoke(() => {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        });
                    }
                }

            }
        }

        /// <summary>
        /// Handles on-screen keyboard clicks, which arrive with the row and column already known. A
        /// state of 1 is a press and any other value is a release.
        /// </summary>
        void KeyProcess(byte state, byte row, byte col) {

            if (IsActiced && !IsHookStop) {
                //按下
                if (state == 1) {
                    if (KeyList.IsPhyKey(row, col)) {
                        temp.row = (byte)(row - 1);
                        temp.col = col;
                        DesContent = KeyList.keyStr[row, col].ToString();
                        //界面变化
                        Application.Current.Dispatcher.Invoke(() => {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        });
                    }
                }
                //弹起
                else {
                    if (KeyList.IsPhyKey(row, col)) {
                        //界面变化
                        Application.Current.Dispatcher.Invoke(() => {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// The gate is created unsignalled before the thread starts, so the worker blocks in
        /// WaitOne until OPEN sets it.
        /// </summary>
        void Start_Hook() {
            hookMre = new ManualResetEvent(false);
            hookThd = new Thread(DealWithKeyboard);
            hookThd.Priority = ThreadPriority.BelowNormal;
            hookThd.Start();
        }

        /// <summary>
        /// Runs only when a device is connected. It lowers MainWindowViewModel's EnabledLevel,
        /// makes sure a physical key belongs to at most one active layer key, then queues the
        /// report.
        /// </summary>
        void SaveProg() {

            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null) {

                MainWindowViewModel.Instance.EnabledLevel--;

                // When the edited entry is active, any other active entry with the same row and
                // column is reset to inactive at 0,0. For example, saving index 1 at row 2, column
                // 5 while index 3 is active at 2,5 clears index 3.
                if (temp.is_actived == 0x01) {
                    for (int i = 0; i < 4; i++) {
                        if (i != FullKeyProgViewModel.Instance.cur_layer_key_index) {
                            if (NavigationViewModel.Instance.layer_key[i].is_actived == 0x01) {
                                if (NavigationViewModel.Instance.layer_key[i].row == temp.row && NavigationViewModel.Instance.layer_key[i].col == temp.col) {
                                    NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                                    NavigationViewModel.Instance.layer_key[i].row = 0;
                                    NavigationViewModel.Instance.layer_key[i].col = 0;
                                }
                            }
                        }
                    }
                }

                // Writing temp back and refreshing LayerKeyText makes the saved key visible to
                // FullKeyProgViewModel.
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = temp;
                FullKeyProgViewModel.Instance.OnPropertyChanged(nameof(FullKeyProgViewModel.Instance.LayerKeyText));

                //发送数据
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0C;

                // After the two header bytes, each of the four entries fills four bytes from byte
                // 2 in this order: active flag, row, column, key-up flag. So entry 3 occupies
                // bytes 14 to 17.
                for (int i = 0; i < 4; i++) {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_actived;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] = NavigationViewModel.Instance.layer_key[i].row;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] = NavigationViewModel.Instance.layer_key[i].col;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_up_trig;
                }
                // Moves to the next slot of the 512-slot send ring, so slot 511 wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;


            }
        }

        /// <summary>
        /// Each pass waits on the gate and takes one copy of the hook reference, so a null set by
        /// the UI thread cannot change it partway through. It then consumes at most one entry from
        /// each FIFO and sleeps for about a millisecond.
        /// </summary>
        void DealWithKeyboard() {
            while (true) {
                hookMre.WaitOne();
                Hook hook = this.hook;
                if (hook != null) {
                    // The FIFO is empty when readAddr equals writeAddr. An entry whose type is not
                    // 0 is skipped but still consumed, and readAddr wraps at MAX_PROG_STEP.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr) {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0) {
                            // Here wParam carries the press or release code and the hwnd field
                            // carries the key code.
                            KeyProcess(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // On-screen clicks come from a second FIFO that follows the same empty, skip
                    // and wrap rules.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr) {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0) {
                            KeyProcess(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                          hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                          hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                Thread.Sleep(1);
            }
        }
    }
}
