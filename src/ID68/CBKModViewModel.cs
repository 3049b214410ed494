/*
 * Lets the user pick what one combo-key slot outputs and saves that choice to the connected
 * keyboard. OPEN clones the stored ModKey of the slot chosen by
 * ComboKeyProgViewModel.new_cbk_index into the working field mod and shows its description. It
 * then starts a keyboard Hook and one shared polling thread. That thread drains the hook's two
 * FIFOs into HookMgmt2 or HookMgmt3, which overwrite mod and light the matching on-screen key;
 * ModMouseCmd overwrites mod with a mouse action instead. SAVE copies mod and the trigger keys
 * into NavigationViewModel.cbkProg and queues three HID report rows in the device send ring. OPEN
 * must run before any hook or mouse input, since those edit mod.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using System.Threading;

namespace RenraDex.Keyboard.ID68
{
    public class CBKModViewModel:Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for the shared instance; the getter creates it on first read, and the
        /// setter can replace it.
        /// </summary>
        static CBKModViewModel _instance;
        public static CBKModViewModel Instance
        {
            get
            {
                if(_instance==null)
                {
                    _instance=new CBKModViewModel();
                }
                return _instance;
            }
            set
            {
                _instance=value;
            }
        }
        /// <summary>
        /// Binds ModMouseCmd to ModMouseCmd_Execute, so the view's mouse buttons pass their name
        /// string as the command parameter.
        /// </summary>
        public CBKModViewModel()
        {
            ModMouseCmd = new Helpers.RelayCommand(new Action<object>(ModMouseCmd_Execute));
        }

        private bool _IsHookStop;
        /// <summary>
        /// When true, HookMgmt2 and HookMgmt3 drop every event, so mod and the on-screen keys stop
        /// changing while hook data keeps being read.
        /// </summary>
        public bool IsHookStop
        {
            get { return _IsHookStop; }
            set { _IsHookStop = value; }
        }
        /// <summary>
        /// Working copy of the slot's output action: cloned from cbkProg on OPEN, edited by hook
        /// events and mouse commands, cloned back on SAVE; CLOSE leaves it unsaved.
        /// </summary>
        ModKey mod;
        private string _DesContent;
        public string DesContent
        {
            get { return _DesContent; }
            set
            {
                _DesContent = value;
                OnPropertyChanged("DesContent");
            }
        }

        private bool _IsHot;
        /// <summary>
        /// Hot mode is stored as mod.mode 2 on save, and only then is Interval written into
        /// mod.interval.
        /// </summary>
        public bool IsHot
        {
            get { return _IsHot; }
            set
            {
                _IsHot = value;
                // Turning hot mode on resets Interval to 24; OPEN sets IsHot before copying the
                // stored interval, so the stored value wins over this default.
                if(_IsHot==true)
                {
                    Interval=24;
                }
                OnPropertyChanged("IsHot");
            }
        }

        private ushort _Interval;
        /// <summary>
        /// Repeat interval shown while hot mode is on; SendModData sends it as two little-endian
        /// bytes at offsets 17 and 18.
        /// </summary>
        public ushort Interval
        {
            get { return _Interval; }
            set
            {
                _Interval = value;
                OnPropertyChanged("Interval");
            }
        }

        /// <summary>
        /// Page load starts editing by running the page command with OPEN.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            //hook组合键窗口报错时会导致hook无法正常调用Clear，因此在软件从指定页面跳走时必须进行hook的clear
            if(hook!=null)
            {
                hook.HookClear();
                hook=null;
            }
            // HOOK_ED_CMD is sent only when a connection is selected and its device object exists;
            // the selected key is then deselected, hot mode cleared and all on-screen key-down
            // marks reset.
            if(NavigationViewModel.Instance.conn_index!=-1&&NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev!=null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }
            if(ComboKeyProgViewModel.Instance.curKey!=null)
            {
                ComboKeyProgViewModel.Instance.curKey.IsSelected=false;
            }
            if(true==IsHot)
            {
                IsHot=false;
            }
            ComboKeyProgViewModel.Instance.KeyDownClear();
        }

        /// <summary>
        /// The parameter must be a string naming a ModModePageCmd, matched without case; any other
        /// name makes Enum.Parse throw, and a non-string parameter fails the cast.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            ModModePageCmd item = (ModModePageCmd)System.Enum.Parse(typeof(ModModePageCmd),(string)parameter,true);
            switch(item)
            {
                case ModModePageCmd.OPEN:
                #region
                // A clone is edited so the stored program stays unchanged until SAVE writes mod
                // back.
                mod = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod.Clone();
                // Type 0 means mod holds a key matrix position; any other type is read as a mouse
                // action.
                if(0==mod.type)    //键盘按键通道
                {
                    DesContent=KeyList.keyStr[mod.keyRow,mod.keyCol].ToString();
                }
                else
                {
                    //鼠标通道
                    if(0!=mod.mouseButton)
                    {
                        // Mouse fields are checked in the order button, wheel, X, Y, and the first
                        // nonzero one sets the text; if all are zero, DesContent keeps its
                        // previous value.
                        DesContent=KeyList.mouseStr[mod.mouseButton];
                    }
                    else if(0!=mod.mouseWheel)
                    {
                        // The wheel is stored as an unsigned byte, so the sbyte cast makes 1 read
                        // as up and 255 read as -1, down, matching what ModMouseCmd_Execute
                        // writes.
                        if((sbyte)mod.mouseWheel>0)
                        {
                            DesContent=KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                        }
                        else
                        {
                            DesContent=KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                        }
                    }
                    else if(0!=mod.mouseX)
                    {
                        // Same sign trick on 16 bits: 8 stays 8 (right) and 65528 becomes -8
                        // (left); mouseY below uses it too, with positive meaning down.
                        if((short)mod.mouseX>0)
                        {
                            DesContent=KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                        }
                        else
                        {
                            DesContent=KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                        }
                    }
                    else if(0!=mod.mouseY)
                    {
                        if((short)mod.mouseY>0)
                        {
                            DesContent=KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                        }
                        else
                        {
                            DesContent=KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                        }
                    }
                }

                // Mode 2 is hot mode, the only mode that carries an interval.
                if(2==mod.mode)
                {
                    IsHot=true;
                    Interval=mod.interval;
                }
                else
                {
                    IsHot=false;
                }
                if(null!=NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev)
                {
                    // This reads fastConnList at conn_index and sends HOOK_OP_CMD before the new
                    // Hook is created below.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();  //此处在改键页面中放到了keyboardhook组合键窗口分配之前
                }
                // The polling thread is created once and reused by later OPENs; each OPEN only
                // installs a fresh Hook for it to read.
                if(curThread==null)
                {
                    CreateHookThd();
                }
                hook=new Hook(HookMode.KB);
                // The manual-reset handle stays signalled once set, as this class never resets it,
                // so DoHook keeps looping about once a millisecond from then on.
                mHook.Set();
                IsEnabled = true;
                #endregion
                break;
                case ModModePageCmd.SAVE:  //当按下保存按钮时，触发以下代码内容
                #region
                // The hook is cleared before writing so no late key event can change mod while it
                // is copied into the program.
                if(hook!=null)
                {
                    hook.HookClear();
                    hook=null;
                }
                // Does nothing when no device is connected (conn_index -1), but the key is still
                // deselected below.
                WriteKeyAndThrowCmd();
                
                if(ComboKeyProgViewModel.Instance.curKey!=null)
                {
                    ComboKeyProgViewModel.Instance.curKey.IsSelected=false;
                }
                #endregion
                break;
                
                case ModModePageCmd.CLOSE:
                #region
                // Closing drops the hook without calling WriteKeyAndThrowCmd, so edits to mod are
                // discarded and reloaded from cbkProg on the next OPEN.
                IsEnabled = false;

                if(hook!=null)
                {
                    hook.HookClear();
                    hook=null;
                }
                if(ComboKeyProgViewModel.Instance.curKey!=null)
                {
                    ComboKeyProgViewModel.Instance.curKey.IsSelected=false;
                }
                #endregion
                break;
            }
        }

        private Helpers.RelayCommand _ModMouseCmd;
        public Helpers.RelayCommand ModMouseCmd
        {
            get { return _ModMouseCmd; }
            set { _ModMouseCmd = value; }
        }

        /// <summary>
        /// Sets type 1 and zeroes every mouse field first, so exactly one mouse action is encoded;
        /// a null parameter throws on ToString, and an unknown name leaves an all-zero mouse action
        /// with the text unchanged.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            mod.type=1;
            mod.mouseButton=0;
            mod.mouseWheel=0;
            mod.mouseY=0;
            mod.mouseX=0;
            switch(parameter.ToString())
            {
                case "Left":
                #region
                // Buttons use the values 1, 2 and 4, and the same value indexes mouseStr for the
                // text, as OPEN does when it reloads.
                mod.mouseButton=1;
                DesContent=KeyList.mouseStr[mod.mouseButton];
                #endregion
                break;
                case "Right":
                #region
                mod.mouseButton=2;
                DesContent=KeyList.mouseStr[mod.mouseButton];
                #endregion
                break;
                case "Middle":
                #region
                mod.mouseButton=4;
                DesContent=KeyList.mouseStr[mod.mouseButton];
                #endregion
                break;
                case "WheelUp":
                #region
                mod.mouseWheel=1;
                DesContent=KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                #endregion
                break;
                case "WheelDown":
                #region
                // 255 is -1 as a signed byte, so OPEN and the device read it as wheel down.
                mod.mouseWheel=255;
                DesContent=KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                #endregion
                break;
                case "Top":
                #region
                // 65528 is -8 as a 16-bit signed value, so up and left move by -8 while down and
                // right move by +8.
                mod.mouseY=65528;
                DesContent=KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                #endregion
                break;
                case "Bottom":
                #region
                mod.mouseY=8;
                DesContent=KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                #endregion
                break;
                case "MLeft":
                #region
                mod.mouseX=65528;
                DesContent=KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                #endregion
                break;
                case "MRight":
                #region
                mod.mouseX=8;
                DesContent=KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                #endregion
                break;
            }
        }

        
        /// <summary>
        /// Public and replaced or nulled on the UI thread; DoHook reads it from the polling thread.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// DoHook passes the FIFO entry's wParam field as nCode (the message) and its hwnd field as
        /// wParam (the key code).
        /// </summary>
        private void HookMgmt2(int nCode,int wParam)  //此函数用更改按键值
        {
            if(false==IsHookStop)
            {
                if(Hook.WM_KEYDOWN==nCode||Hook.WM_SYSKEYDOWN==nCode)  //  为Down或者SysDown时
                {
                    // The low byte of the key code indexes VK_TO_INDEX; a row or column of 0xff
                    // marks a key with no matrix position, which is ignored.
                    byte ucKeyRow = KeyList.VK_TO_INDEX[(wParam&0xff),0];
                    byte ucKeyCol = KeyList.VK_TO_INDEX[(wParam&0xff),1];
                    if(ucKeyRow!=0xff&&ucKeyCol!=0xff)
                    {
                        mod.type=0;
                        // EnterDetected gets row and column by ref and may replace them before
                        // they are used.
                        KeyList.EnterDetected(wParam,ref ucKeyRow,ref ucKeyCol);
                        mod.keyRow=ucKeyRow;
                        mod.keyCol=ucKeyCol;
                        DesContent=KeyList.keyStr[ucKeyRow,ucKeyCol].ToString();
                        // Dispatcher.Invoke runs the highlight on the UI thread and blocks the
                        // polling thread until it is done, which keeps key events in order.
                        Application.Current.Dispatcher.Invoke(delegate()
                        {
                            ComboKeyProgViewModel.Instance.pkb[ucKeyRow,ucKeyCol].IsKeyDown=true;
                        });
                    }
                }
                else if(Hook.WM_KEYUP==nCode||Hook.WM_SYSKEYUP==nCode)  //  为Up或者SysUp时
                {
                    // Key-up repeats the same lookup only to clear the highlight; mod keeps the
                    // last key pressed.
                    byte ucKeyRow = KeyList.VK_TO_INDEX[(wParam&0xff),0];
                    byte ucKeyCol = KeyList.VK_TO_INDEX[(wParam&0xff),1];
                    if(ucKeyRow!=0xff&&ucKeyCol!=0xff)
                    {
                        KeyList.EnterDetected(wParam,ref ucKeyRow,ref ucKeyCol);
                        Application.Current.Dispatcher.Invoke(delegate()
                        {
                            ComboKeyProgViewModel.Instance.pkb[ucKeyRow,ucKeyCol].IsKeyDown=false;
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Handles events from the clickKeyboardFIFO, which already hold matrix row and column, so
        /// there is no VK_TO_INDEX lookup; state 1 is down and any other value is up.
        /// </summary>
        private void HookMgmt3(byte state,byte row,byte col)
        {
            if(false==IsHookStop)
            {
                if(1==state)   //   为Down时
                {
                    mod.type=0;
                    mod.keyRow=row;
                    mod.keyCol=col;
                    DesContent=KeyList.keyStr[row,col].ToString();
                    Application.Current.Dispatcher.Invoke(delegate()
                    {
                        ComboKeyProgViewModel.Instance.pkb[row,col].IsKeyDown=true;
                    });
                }
                else   //当为Up状态时
                {
                    Application.Current.Dispatcher.Invoke(delegate()
                    {
                        ComboKeyProgViewModel.Instance.pkb[row,col].IsKeyDown=false;
                    });
                }
            }
        }


        private Thread curThread;
        private EventWaitHandle mHook;
        private void CreateHookThd()
        {
            // Starts unsignalled, so the new thread waits until OPEN calls Set.
            mHook = new EventWaitHandle(false,EventResetMode.ManualReset);
            curThread=new Thread(DoHook);
            // Runs below normal priority because it polls every millisecond and must not compete
            // with the UI thread.
            curThread.Priority=ThreadPriority.BelowNormal;
            curThread.Start();
        }
        void DoHook()
        {
            // Each pass handles at most one entry from each FIFO and then sleeps 1 ms, so a queue
            // drains at about one entry per millisecond.
            while(true)
            {
                mHook.WaitOne();
                // The hook field can be set to null by UnloadedCmd_Execute, SAVE or CLOSE on the UI
                // thread at any time, so it is read once per pass into a local.
                Hook hook=this.hook;
                if(hook!=null)
                {
                    //KeyboardHook
                    if(hook.hookFIFO.readAddr!=hook.hookFIFO.writeAddr)
                    {
                        // The FIFO is empty when readAddr equals writeAddr; readAddr wraps at
                        // MAX_PROG_STEP below.
                        if(hook.hookFIFO.data[hook.hookFIFO.readAddr].type==0)
                        {
                            HookMgmt2(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while(true)
                            {
                            }
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr%=hook.MAX_PROG_STEP;
                    }
                    //Alt+F8
                    if(hook.clickKeyboardFIFO.readAddr!=hook.clickKeyboardFIFO.writeAddr)
                    {
                        if(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type==0)
                        {
                            HookMgmt3(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while(true)
                            {
                            }
                        }
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr%=hook.MAX_PROG_STEP;
                    }
                }
                Thread.Sleep(1);
            }
        }
        
        public void SendModData(ModKey _mod_key,byte index,CBK_CMD cmd)
        {
            // The value from UpdateCntStep goes little-endian into bytes 3 and 4 of all three
            // rows.
            ushort crcValue = ComboKeyProgViewModel.Instance.UpdateCntStep();

            //分前后赋值多帧数据
            for(int i=0;i<2;i++)
            {
                //按键数据帧前两个字节总是为 8 13; 第三个字节为 i+1
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,0]=8;
                // Each row is one report in the device's send ring: byte 0 is 8, byte 1 is 13,
                // byte 2 is the sequence number, and byte 6 is the slot index.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,1]=13;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,3]=(byte)crcValue;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,4]=(byte)(crcValue>>8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,2]=(byte)(i+1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,6]=index;
                // Row i carries trigger keys i*3 to i*3+2, but only indices below 5 are sent, so
                // row 1 holds trig_key 0 to 2 and row 2 holds 3 and 4.
                for(int j=i*3;j<(i*3+3);j++)  //赋值扳机按键数据
                {
                    if(j<5)
                    {
                        // Each 32-bit trigger value is written little-endian at 8+(j-i*3)*4; for
                        // example i=1, j=4 fills bytes 12 to 15.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,(8+(j-i*3)*4)]=(byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[j];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,(9+(j-i*3)*4)]=(byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j]>>8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,(10+(j-i*3)*4)]=(byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j]>>16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,(11+(j-i*3)*4)]=(byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j]>>24);
                    }
                }
                // The ring has 512 rows; writeAddr wraps to 0 after 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr%=512;
            }

            //最后一帧数据的生成
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,0]=8;
            // The last row carries the command, the key count, the active flag, the key mode, the
            // mod type and mode, the action payload and the interval.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,1]=13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,3]=(byte)crcValue;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,4]=(byte)(crcValue>>8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,5]=NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,2]=(byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,6]=index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,7]=NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,8]=(byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            // Fields are read from cbkProg.key[index], not from the _mod_key argument, so the slot
            // must already hold the new values.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,9]=NavigationViewModel.Instance.cbkProg.key[index].mod.type;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,16]=NavigationViewModel.Instance.cbkProg.key[index].mod.mode;
            if(0==NavigationViewModel.Instance.cbkProg.key[index].mod.type)
            {
                // For a key action, bytes 10 and 11 hold matrix row and column.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,10]=NavigationViewModel.Instance.cbkProg.key[index].mod.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,11]=NavigationViewModel.Instance.cbkProg.key[index].mod.keyCol;
            }
            else if(1==NavigationViewModel.Instance.cbkProg.key[index].mod.type)
            {
                // For a mouse action, byte 10 holds the button, 11 to 12 and 13 to 14 hold X and Y
                // little-endian (65528 gives 0xF8 0xFF), and 15 holds the wheel.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,10]=NavigationViewModel.Instance.cbkProg.key[index].mod.mouseButton;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,11]=(byte)NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,12]=(byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX>>8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,13]=(byte)NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,14]=(byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY>>8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,15]=NavigationViewModel.Instance.cbkProg.key[index].mod.mouseWheel;
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,17]=(byte)NavigationViewModel.Instance.cbkProg.key[index].mod.interval;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,18]=(byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.interval>>8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr%=512; //数据队列的深度 发送区域的指针
        }

        /// <summary>
        /// 写入按键
        /// </summary>
        void WriteKeyAndThrowCmd2()
        {
            // The trigger array is cloned so later edits in CBKTrigViewModel do not change the
            // stored slot.
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key=(uint[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived=1;
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode=KEY_MODE.MOD;
            if(IsHot)
            {
                mod.mode=2;
                mod.interval=Interval;
            }
            else
            {
                // Mode 1 keeps whatever interval mod already held; only hot mode copies Interval
                // in.
                mod.mode=1;
            }
            // A clone is stored so further edits to the working mod do not change the saved
            // program.
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod=mod.Clone();
        }

        private void WriteKeyAndThrowCmd()
        {
            if(-1!=NavigationViewModel.Instance.conn_index)
            {
                // Runs only while a device is selected, and then lowers the main window's
                // EnabledLevel by one.
                MainWindowViewModel.Instance.EnabledLevel--;

                // The slot's mod and media settings are reset before new values are written;
                // SendModData then reads the rewritten slot and UpdateCBKList refreshes the list,
                // so this order must be kept.
                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                WriteKeyAndThrowCmd2();
                SendModData(mod,(byte)ComboKeyProgViewModel.Instance.new_cbk_index,CBK_CMD.CBK_SET);
                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }
    }
}
