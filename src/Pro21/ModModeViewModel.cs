/*
 * Edits the mod assignment of the physical key selected on the full-key programming page. OPEN
 * takes a working copy from the stored key map, and captured keystrokes, on-screen key clicks or
 * mouse-action buttons change that copy. SAVE writes it back and queues one report for the
 * connected HID device. OPEN also starts a background polling thread once and creates a keyboard
 * hook; the thread drains the hook's two ring buffers into KeyHook_Process and ClickKey_Process.
 * The UI thread and that polling thread both touch the singleton, the hook field and tmp_key.
 */
using RenraDex.Helpers;
using System;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.Pro21
{
  public class ModModeViewModel : ViewModelBase
  {
    /// <summary>
    /// Created lazily by the Instance getter; the setter can replace or clear it.
    /// </summary>
    private static ModModeViewModel _instance;
    /// <summary>
    /// Replaced on each OPEN and set to null on SAVE, CLOSE and unload; the polling thread reads it
    /// afresh on every pass.
    /// </summary>
    public Hook hook;
    /// <summary>
    /// While true, both input processors ignore events, but the polling thread still advances the
    /// FIFO read indexes.
    /// </summary>
    private bool _isHookStop;
    private string _desContent;
    private bool _isHot;
    /// <summary>
    /// Repeat interval, stored and sent only when IsHot is on at save time.
    /// </summary>
    private ushort _interval;
    private RelayCommand _modMouseCmd;
    /// <summary>
    /// Working copy of the key's mod entry; the stored map is overwritten with a Clone of it only
    /// in KeyModDesUpdate.
    /// </summary>
    private ModKey tmp_key;
    /// <summary>
    /// Created once by Hook_Manage and never cleared, so later OPENs reuse the same thread.
    /// </summary>
    private Thread hook_thread;
    /// <summary>
    /// Starts unsignaled and is set on each OPEN; nothing shown resets it, so after the first OPEN
    /// the thread keeps polling.
    /// </summary>
    private ManualResetEvent manualevent;

    public static ModModeViewModel Instance
    {
      get
      {
        if (ModModeViewModel._instance == null)
        {
          ModModeViewModel._instance = new ModModeViewModel();
        }
        return ModModeViewModel._instance;
      }
      set => ModModeViewModel._instance = value;
    }

    public ModModeViewModel() => this.ModMouseCmd = new RelayCommand(new Action<object>(this.ModMouseCmd_Execute));

    public bool IsHookStop
    {
      get => this._isHookStop;
      set => this._isHookStop = value;
    }

    public string DesContent
    {
      get => this._desContent;
      set
      {
        this._desContent = value;
        this.OnPropertyChanged("DesContent");
      }
    }

    public bool IsHot
    {
      get => this._isHot;
      set
      {
        this._isHot = value;
        // Switching on resets Interval to 24; switching off leaves Interval as it was.
        if (this._isHot)
          this.Interval = (ushort) 24;
        this.OnPropertyChanged("IsHot");
      }
    }

    public ushort Interval
    {
      get => this._interval;
      set
      {
        this._interval = value;
        this.OnPropertyChanged("Interval");
      }
    }

    /// <summary>
    /// Loading the view always runs the OPEN page command.
    /// </summary>
    public override void LoadedCmd_Execute(object parameter) => this.PageCmd.Execute((object) "OPEN");

    public override void UnloadedCmd_Execute(object parameter)
    {
      if (this.hook != null)
      {
        this.hook.HookClear();
        this.hook = (Hook) null;
      }
      // HOOK_ED_CMD is sent only when a connection index is chosen and that connection has a
      // device.
      if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
      if (FullKeyProgViewModel.Instance.curKey != null)
        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
      if (this.IsHot)
        this.IsHot = false;
      FullKeyProgViewModel.Instance.KeyDownClear();
    }

    public override void PageCmd_Execute(object parameter)
    {
      // The parameter must be a string naming a ModModePageCmd member, matched case-insensitively.
      switch ((ModModePageCmd) Enum.Parse(typeof (ModModePageCmd), (string) parameter, true))
      {
        case ModModePageCmd.OPEN:
          this.tmp_key = NavigationViewModel.Instance.fullKeyProg.key[(int) FullKeyProgViewModel.Instance.curPhyRow, (int) FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();
          // The description comes from the first matching case: type 0 gives the key name, then
          // mouse button, wheel, X and Y are tried in order. If none is set, DesContent keeps its
          // previous text.
          if (this.tmp_key.type == (byte) 0)
          {
            this.DesContent = KeyList.keyStr[(int) this.tmp_key.keyRow, (int) this.tmp_key.keyCol].ToString();
          }
          else if (this.tmp_key.mouseButton > (byte) 0)
          {
            this.DesContent = KeyList.mouseStr[(int) this.tmp_key.mouseButton];
          }
          else if (this.tmp_key.mouseWheel > (byte) 0)
          {
            // The wheel byte is read as signed: 1 shows wheel up, 255 becomes -1 and shows wheel
            // down.
            if ((sbyte) this.tmp_key.mouseWheel > (sbyte) 0)
              this.DesContent = KeyList.mouseStr[(int) KeyList.WHEEL_UP_INDEX];
            else
              this.DesContent = KeyList.mouseStr[(int) KeyList.WHEEL_DOWN_INDEX];
          }
          else if (this.tmp_key.mouseX > (byte) 0)
          {
            // The 16-bit value is read as signed: 8 shows right, 65528 becomes -8 and shows left.
            // The Y branch below works the same way for down and up.
            if ((short) this.tmp_key.mouseX > (short) 0)
              this.DesContent = KeyList.mouseStr[(int) KeyList.MOUSE_RIGHT_INDEX];
            else
              this.DesContent = KeyList.mouseStr[(int) KeyList.MOUSE_LEFT_INDEX];
          }
          else if (this.tmp_key.mouseY > (byte) 0)
          {
            if ((short) this.tmp_key.mouseY > (short) 0)
              this.DesContent = KeyList.mouseStr[(int) KeyList.MOUSE_DOWN_INDEX];
            else
              this.DesContent = KeyList.mouseStr[(int) KeyList.MOUSE_UP_INDEX];
          }
          // Mode 2 restores the saved interval after IsHot has reset it to 24.
          if (this.tmp_key.mode == (byte) 2)
          {
            this.IsHot = true;
            this.Interval = this.tmp_key.interval;
          }
          else
            this.IsHot = false;
          if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
          // Hook_Manage runs only on the first OPEN, which creates the event before Set is called
          // below.
          if (this.hook_thread == null)
            this.Hook_Manage();
          this.hook = new Hook(HookMode.KB);
          // Releases the polling thread so it starts draining the new hook's buffers.
          this.manualevent.Set();
          this.IsEnabled = true;
          break;
        case ModModePageCmd.SAVE:
          // The hook is dropped before saving, so the polling thread gets no new events for this
          // edit.
          if (this.hook != null)
          {
            this.hook.HookClear();
            this.hook = (Hook) null;
          }
          this.KeyModDesUpdate();
          if (FullKeyProgViewModel.Instance.curKey == null)
            break;
          FullKeyProgViewModel.Instance.curKey.IsSelected = false;
          break;
        case ModModePageCmd.CLOSE:
          // CLOSE discards tmp_key changes; nothing is stored or sent.
          this.IsEnabled = false;
          if (this.hook != null)
          {
            this.hook.HookClear();
            this.hook = (Hook) null;
          }
          if (FullKeyProgViewModel.Instance.curKey == null)
            break;
          FullKeyProgViewModel.Instance.curKey.IsSelected = false;
          break;
      }
    }

    public RelayCommand ModMouseCmd
    {
      get => this._modMouseCmd;
      set => this._modMouseCmd = value;
    }

    /// <summary>
    /// Sets type to 1 and zeroes every mouse field so that only the chosen action stays set; keyRow
    /// and keyCol keep their values. An unrecognized parameter returns after this reset, leaving a
    /// mouse-type entry with no action and an unchanged description.
    /// </summary>
    public void ModMouseCmd_Execute(object parameter)
    {
      this.tmp_key.type = (byte) 1;
      this.tmp_key.mouseButton = (byte) 0;
      this.tmp_key.mouseWheel = (byte) 0;
      this.tmp_key.mouseY = (ushort) 0;
      this.tmp_key.mouseX = (ushort) 0;
      string str = parameter.ToString();
      string a = str;
      if (a == "Mouse_Left")
      {
        this.tmp_key.mouseButton = (byte) 1;
        this.DesContent = KeyList.mouseStr[(int) this.tmp_key.mouseButton];
      }
      else if (a == "Mouse_Right")
      {
        this.tmp_key.mouseButton = (byte) 2;
        this.DesContent = KeyList.mouseStr[(int) this.tmp_key.mouseButton];
      }
      else if (a == "Mouse_Middle")
      {
        this.tmp_key.mouseButton = (byte) 4;
        this.DesContent = KeyList.mouseStr[(int) this.tmp_key.mouseButton];
      }
      else if (a == "Wheel_Up")
      {
        this.tmp_key.mouseWheel = (byte) 1;
        this.DesContent = KeyList.mouseStr[(int) KeyList.WHEEL_UP_INDEX];
      }
      else if (a == "Wheel_Down")
      {
        // 255 is -1 as a signed byte, which OPEN reads as wheel down.
        this.tmp_key.mouseWheel = byte.MaxValue;
        this.DesContent = KeyList.mouseStr[(int) KeyList.WHEEL_DOWN_INDEX];
      }
      else if (a == "Mouse_Up")
      {
        // 65528 is -8 as a signed short; the matching downward and rightward actions use +8.
        this.tmp_key.mouseY = (ushort) 65528;
        this.DesContent = KeyList.mouseStr[(int) KeyList.MOUSE_UP_INDEX];
      }
      else if (a == "Mouse_Down")
      {
        this.tmp_key.mouseY = (ushort) 8;
        this.DesContent = KeyList.mouseStr[(int) KeyList.MOUSE_DOWN_INDEX];
      }
      else if (a == "Mouse_Move_Left")
      {
        this.tmp_key.mouseX = (ushort) 65528;
        this.DesContent = KeyList.mouseStr[(int) KeyList.MOUSE_LEFT_INDEX];
      }
      else
      {
        if (!(a == "Mouse_Move_Right"))
          return;
        this.tmp_key.mouseX = (ushort) 8;
        this.DesContent = KeyList.mouseStr[(int) KeyList.MOUSE_RIGHT_INDEX];
      }
    }

    /// <summary>
    /// Runs on the polling thread. The low byte of vkCode indexes VK_TO_INDEX, and 255 in either
    /// row or column means the key is unmapped and the event is ignored. A key-up only clears the
    /// highlight and does not change tmp_key.
    /// </summary>
    private void KeyHook_Process(int wParam, int vkCode)
    {
      if (this.IsHookStop)
        return;
      if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
      {
        byte row = KeyList.VK_TO_INDEX[vkCode & (int) byte.MaxValue, 0];
        byte col = KeyList.VK_TO_INDEX[vkCode & (int) byte.MaxValue, 1];
        if (row == byte.MaxValue || col == byte.MaxValue)
          return;
        this.tmp_key.type = (byte) 0;
        // May adjust row and col by reference, using the full vkCode, before they are stored.
        KeyList.EnterDetected(vkCode, ref row, ref col);
        this.tmp_key.keyRow = row;
        this.tmp_key.keyCol = col;
        this.DesContent = KeyList.keyStr[(int) row, (int) col].ToString();
        // Dispatcher.Invoke runs the highlight change on the UI thread and waits until it
        // finishes.
        Application.Current.Dispatcher.Invoke((Action) (() => FullKeyProgViewModel.Instance.pkb[(int) row, (int) col].IsKeyDown = true));
      }
      else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
      {
        byte row = KeyList.VK_TO_INDEX[vkCode & (int) byte.MaxValue, 0];
        byte col = KeyList.VK_TO_INDEX[vkCode & (int) byte.MaxValue, 1];
        if (row == byte.MaxValue || col == byte.MaxValue)
          return;
        KeyList.EnterDetected(vkCode, ref row, ref col);
        Application.Current.Dispatcher.Invoke((Action) (() => FullKeyProgViewModel.Instance.pkb[(int) row, (int) col].IsKeyDown = false));
      }
    }

    private void ClickKey_Process(byte state, byte row, byte col)
    {
      if (this.IsHookStop)
        return;
      // State 1 is a press, which selects the key as the target; any other state only clears its
      // highlight.
      if (state == (byte) 1)
      {
        this.tmp_key.type = (byte) 0;
        this.tmp_key.keyRow = row;
        this.tmp_key.keyCol = col;
        this.DesContent = KeyList.keyStr[(int) row, (int) col].ToString();
        Application.Current.Dispatcher.Invoke((Action) (() => FullKeyProgViewModel.Instance.pkb[(int) row, (int) col].IsKeyDown = true));
      }
      else
        Application.Current.Dispatcher.Invoke((Action) (() => FullKeyProgViewModel.Instance.pkb[(int) row, (int) col].IsKeyDown = false));
    }

    private void Hook_Manage()
    {
      this.manualevent = new ManualResetEvent(false);
      this.hook_thread = new Thread(new ThreadStart(this.Hook_Thread));
      // Below-normal priority keeps the 1 ms polling loop from competing with the UI thread.
      this.hook_thread.Priority = ThreadPriority.BelowNormal;
      this.hook_thread.Start();
    }

    private void KeyModDesUpdate()
    {
      // With no chosen connection or no device, nothing is stored or sent and EnabledLevel is not
      // decremented.
      if (NavigationViewModel.Instance.conn_index == -1 || NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev == null)
        return;
      MainWindowViewModel.Instance.EnabledLevel--;
      var row = FullKeyProgViewModel.Instance.curPhyRow;
      var col = FullKeyProgViewModel.Instance.curPhyCol;
      FullKeyProgViewModel.Instance.Key_ProgReset(row, col);
      FullKeyProgViewModel.Instance.Key_MediaReset(row, col);
      // Mode 2 carries the interval. Mode 1 is used when the target differs from the key itself or
      // is a mouse action. Mode 0 is used when the key maps to itself: for example, physical key
      // (2,3) given key (2,3) with type 0 gets mode 0.
      if (this.IsHot)
      {
        this.tmp_key.mode = (byte) 2;
        this.tmp_key.interval = this.Interval;
      }
      else if (this.tmp_key.keyCol != col || this.tmp_key.keyRow != row || this.tmp_key.type == (byte) 1)
        this.tmp_key.mode = (byte) 1;
      else
        this.tmp_key.mode = (byte) 0;
      NavigationViewModel.Instance.fullKeyProg.key[(int) row, (int) col].mode = (byte) 0;
      NavigationViewModel.Instance.fullKeyProg.key[(int) row, (int) col].mod = this.tmp_key.Clone();
      var hidDev = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev;
      // Report layout: bytes 0 and 1 are fixed, byte 2 is 0, and bytes 3-4 hold the physical row
      // and column. Byte 5 holds locked shifted into the high nibble, bytes 6-9 hold type, target
      // row, target column and button, and bytes 10-13 hold mouseX and mouseY low byte first.
      // Bytes 14-17 hold wheel, mode and interval, and bytes 18-19 hold the step count.
      hidDev.sendBuf.data[hidDev.sendBuf.writeAddr, 0] = (byte) 8;
      hidDev.sendBuf.data[hidDev.sendBuf.writeAddr, 1] = (byte) 3;
      ushort step = FullKeyProgViewModel.Instance.UpdateAllStep();
      // Low byte first: a step count of 300 is sent as 44 then 1.
      hidDev.sendBuf.data[hidDev.sendBuf.writeAddr, 18] = (byte) step;
      hidDev.sendBuf.data[hidDev.sendBuf.writeAddr, 19] = (byte) ((uint) step >> 8);
      hidDev.sendBuf.data[hidDev.sendBuf.writeAddr, 2] = (byte) 0;
      hidDev.sendBuf.data[hidDev.sendBuf.writeAddr, 4] = col;
      hidDev.sendBuf.data[hidDev.sendBuf.writeAddr, 3] = row;
      hidDev.sendBuf.data[hidDev.sendBuf.writeAddr, 5] = (byte) (NavigationViewModel.Instance.fullKeyProg.key[(int) row, (int) col].locked << 4);
      hidDev.sendBuf.data[hidDev.sendBuf.writeAddr, 6] = this.tmp_key.type;
      hidDev.sendBuf.data[hidDev.sendBuf.writeAddr, 7] = this.tmp_key.keyRow;
      hidDev.sendBuf.data[hidDev.sendBuf.writeAddr, 8] = this.tmp_key.keyCol;
      hidDev.sendBuf.data[hidDev.sendBuf.writeAddr, 9] = this.tmp_key.mouseButton;
      hidDev.sendBuf.data[hidDev.sendBuf.writeAddr, 10] = (byte) this.tmp_key.mouseX;
      hidDev.sendBuf.data[hidDev.sendBuf.writeAddr, 11] = (byte) ((uint) this.tmp_key.mouseX >> 8);
      hidDev.sendBuf.data[hidDev.sendBuf.writeAddr, 12] = (byte) this.tmp_key.mouseY;
      hidDev.sendBuf.data[hidDev.sendBuf.writeAddr, 13] = (byte) ((uint) this.tmp_key.mouseY >> 8);
      hidDev.sendBuf.data[hidDev.sendBuf.writeAddr, 14] = this.tmp_key.mouseWheel;
      hidDev.sendBuf.data[hidDev.sendBuf.writeAddr, 15] = this.tmp_key.mode;
      hidDev.sendBuf.data[hidDev.sendBuf.writeAddr, 16] = (byte) this.tmp_key.interval;
      hidDev.sendBuf.data[hidDev.sendBuf.writeAddr, 17] = (byte) ((uint) this.tmp_key.interval >> 8);
      // Advances the 512-slot send ring, so slot 511 wraps to 0.
      hidDev.sendBuf.writeAddr++;
      hidDev.sendBuf.writeAddr %= 512;
      FullKeyProgViewModel.Instance.ReloadKey(row, col);
    }

    /// <summary>
    /// Loops forever. Each pass waits on the event and copies the hook field into a local, so a
    /// replacement mid-pass does not switch buffers. It then handles at most one entry from each
    /// FIFO and sleeps 1 ms. Read indexes wrap at MAX_PROG_STEP.
    /// </summary>
    private void Hook_Thread()
    {
      while (true)
      {
        this.manualevent.WaitOne();
        Hook curHook = this.hook;
        if (curHook != null)
        {
          if (curHook.hookFIFO.readAddr != curHook.hookFIFO.writeAddr)
          {
            if (curHook.hookFIFO.data[(int) curHook.hookFIFO.readAddr].type == 0)
            {
              // The entry's hwnd field is passed as the vkCode argument.
              this.KeyHook_Process(curHook.hookFIFO.data[(int) curHook.hookFIFO.readAddr].wParam, curHook.hookFIFO.data[(int) curHook.hookFIFO.readAddr].hwnd);
            }
            else
            {
              while (true)
              {
              }
            }
            curHook.hookFIFO.readAddr++;
            curHook.hookFIFO.readAddr %= curHook.MAX_PROG_STEP;
          }
          if (curHook.clickKeyboardFIFO.readAddr != curHook.clickKeyboardFIFO.writeAddr)
          {
            if (curHook.clickKeyboardFIFO.data[(int) curHook.clickKeyboardFIFO.readAddr].type == 0)
            {
              // Clicked keys arrive already as row and column, so no virtual-key lookup is needed.
              this.ClickKey_Process(curHook.clickKeyboardFIFO.data[(int) curHook.clickKeyboardFIFO.readAddr].state, curHook.clickKeyboardFIFO.data[(int) curHook.clickKeyboardFIFO.readAddr].row, curHook.clickKeyboardFIFO.data[(int) curHook.clickKeyboardFIFO.readAddr].col);
            }
            else
            {
              while (true)
              {
              }
            }
            curHook.clickKeyboardFIFO.readAddr++;
            curHook.clickKeyboardFIFO.readAddr %= curHook.MAX_PROG_STEP;
          }
        }
        Thread.Sleep(1);
      }
    }
  }
}
