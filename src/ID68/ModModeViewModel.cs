/*
 * A view model for a page that remaps one physical key of a keyboard to another key or to a mouse
 * action. Opening the page clones the stored remap of the selected key into a working ModKey,
 * shows its description and installs a keyboard Hook. Input arrives on a background thread that
 * drains two ring buffers owned by the current Hook and rewrites the working key from each pressed
 * key, while mouse targets come in through ModMouseCmd. Saving writes the working copy back into
 * the shared key table, queues one packet in the connected device's send ring and reloads the key.
 * State is shared through the NavigationViewModel and FullKeyProgViewModel singletons, and OPEN
 * must run before SAVE or ModMouseCmd, because modKey is null until then.
 */
namespace RenraDex.Keyboard.ID68
{
  /// <summary>
  /// Used mostly through the lazily created singleton; the hook thread and the UI thread both read
  /// and write modKey and DesContent.
  /// </summary>
  public class ModModeViewModel : Helpers.ViewModelBase
  {
    /// <summary>
    /// The getter creates an instance on first read, and the setter lets any caller replace the
    /// shared instance.
    /// </summary>
    public static ModModeViewModel Instance
    {
      get
      {
        if (ModModeViewModel.instance == null)
        {
          ModModeViewModel.instance = new ModModeViewModel();
        }
        return ModModeViewModel.instance;
      }
      set
      {
        ModModeViewModel.instance = value;
      }
    }

    /// <summary>
    /// The constructor is public, so instances other than Instance can exist; it only binds
    /// ModMouseCmd to its handler.
    /// </summary>
    public ModModeViewModel()
    {
      this.ModMouseCmd = new Helpers.RelayCommand(new System.Action<object>(this.ModMouseCmd_Execute));
    }

    /// <summary>
    /// When true, OnHookKey and OnClickKeyboard ignore every event. Setting it raises no change
    /// notification, and nothing in this class sets it.
    /// </summary>
    public bool IsHookStop
    {
      get
      {
        return this.isHookStop;
      }
      set
      {
        this.isHookStop = value;
      }
    }

    /// <summary>
    /// Text describing the current remap target. It is assigned from the hook thread as well as
    /// from UI commands.
    /// </summary>
    public string DesContent
    {
      get
      {
        return this.desContent;
      }
      set
      {
        this.desContent = value;
        this.OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(25676));
      }
    }

    /// <summary>
    /// Setting this to true always resets Interval to 24, and setting it to false leaves Interval
    /// as it was. SaveMod stores mode 2 and the interval when this is true.
    /// </summary>
    public bool IsHot
    {
      get
      {
        return this.isHot;
      }
      set
      {
        this.isHot = value;
        if (this.isHot)
        {
          this.Interval = 24;
        }
        this.OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(25700));
      }
    }

    /// <summary>
    /// Sent to the device as two bytes, low byte first. For example, 300 is sent as 0x2C and then
    /// 0x01.
    /// </summary>
    public ushort Interval
    {
      get
      {
        return this.interval;
      }
      set
      {
        this.interval = value;
        this.OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(20198));
      }
    }

    /// <summary>
    /// Page load goes through the same string-parsing path as a bound command, running the OPEN
    /// branch.
    /// </summary>
    public override void LoadedCmd_Execute(object parameter)
    {
      this.PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
    }

    /// <summary>
    /// Tears down the capture. HookClear is called and the field is nulled, so the hook thread
    /// finds no hook on its next pass and idles. The thread itself keeps running, and a later OPEN
    /// reuses it.
    /// </summary>
    public override void UnloadedCmd_Execute(object parameter)
    {
      if (this.hook != null)
      {
        this.hook.HookClear();
        this.hook = null;
      }
      // The device is told HOOK_ED_CMD only while a connection index is set and its device exists.
      // This pairs with HOOK_OP_CMD in OPEN.
      if (RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index != -1)
      {
        if (RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev != null)
        {
          RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
        }
      }
      if (RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.curKey != null)
      {
        RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.curKey.IsSelected = false;
      }
      // Checked first because the IsHot setter raises a change notification on every assignment.
      if (this.IsHot)
      {
        this.IsHot = false;
      }
      // Clears any key-down highlights left on the on-screen keyboard by the hook handlers.
      RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.KeyDownClear();
    }

    public override void PageCmd_Execute(object parameter)
    {
      // Parsing ignores case. A non-string parameter throws InvalidCastException, and an unknown
      // name throws ArgumentException from Enum.Parse.
      RenraDex.Keyboard.ID68.ModModePageCmd value = (RenraDex.Keyboard.ID68.ModModePageCmd)System.Enum.Parse(typeof(RenraDex.Keyboard.ID68.ModModePageCmd), (string)parameter, true);
      switch (value)
      {
        case RenraDex.Keyboard.ID68.ModModePageCmd.OPEN:
          {
            // Works on a clone, so edits do not reach the stored key table until SAVE; CLOSE
            // simply drops them.
            this.modKey = RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fullKeyProg.key[(int)RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.curPhyRow, (int)RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();
            // Type 0 is a keyboard target described by keyStr. Otherwise the mouse fields are
            // checked in order (button, wheel, X, Y) and the first nonzero one wins. If all are
            // zero, DesContent keeps its previous text.
            if (this.modKey.type == 0)
            {
              this.DesContent = RenraDex.Keyboard.ID68.KeyList.keyStr[(int)this.modKey.keyRow, (int)this.modKey.keyCol].ToString();
            }
            else
            {
              if (this.modKey.mouseButton > 0)
              {
                this.DesContent = RenraDex.Keyboard.ID68.KeyList.mouseStr[(int)this.modKey.mouseButton];
              }
              else
              {
                if (this.modKey.mouseWheel > 0)
                {
                  // mouseWheel is a byte whose sign is read as sbyte. 1 gives up, and 255 becomes
                  // -1, which gives down, matching the values ModMouseCmd_Execute stores.
                  if ((sbyte)this.modKey.mouseWheel > 0)
                  {
                    this.DesContent = RenraDex.Keyboard.ID68.KeyList.mouseStr[(int)RenraDex.Keyboard.ID68.KeyList.WHEEL_UP_INDEX];
                  }
                  else
                  {
                    this.DesContent = RenraDex.Keyboard.ID68.KeyList.mouseStr[(int)RenraDex.Keyboard.ID68.KeyList.WHEEL_DOWN_INDEX];
                  }
                }
                else
                {
                  if (this.modKey.mouseX > 0)
                  {
                    // mouseX is a 16-bit value read as signed. 8 means right, and 65528 becomes
                    // -8, which means left. mouseY uses the same rule, with positive meaning down.
                    if ((short)this.modKey.mouseX > 0)
                    {
                      this.DesContent = RenraDex.Keyboard.ID68.KeyList.mouseStr[(int)RenraDex.Keyboard.ID68.KeyList.MOUSE_RIGHT_INDEX];
                    }
                    else
                    {
                      this.DesContent = RenraDex.Keyboard.ID68.KeyList.mouseStr[(int)RenraDex.Keyboard.ID68.KeyList.MOUSE_LEFT_INDEX];
                    }
                  }
                  else
                  {
                    if (this.modKey.mouseY > 0)
                    {
                      if ((short)this.modKey.mouseY > 0)
                      {
                        this.DesContent = RenraDex.Keyboard.ID68.KeyList.mouseStr[(int)RenraDex.Keyboard.ID68.KeyList.MOUSE_DOWN_INDEX];
                      }
                      else
                      {
                        this.DesContent = RenraDex.Keyboard.ID68.KeyList.mouseStr[(int)RenraDex.Keyboard.ID68.KeyList.MOUSE_UP_INDEX];
                      }
                    }
                  }
                }
              }
            }
            // Order matters here: IsHot = true first forces Interval to 24, and the next line
            // replaces that with the stored interval.
            if (this.modKey.mode == 2)
            {
              this.IsHot = true;
              this.Interval = this.modKey.interval;
            }
            else
            {
              this.IsHot = false;
            }
            if (RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev != null)
            {
              RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
            }
            // The thread is created once per instance. Later OPENs only install a new hook and
            // signal the event.
            if (this.hookThread == null)
            {
              this.StartHookThread();
            }
            // The hook thread reads this field on every pass. Because hookEvent is a manual-reset
            // event and nothing resets it, the thread keeps polling after the first OPEN.
            this.hook = new Hook(HookMode.KB);
            this.hookEvent.Set();
            this.IsEnabled = true;
            break;
          }
        case RenraDex.Keyboard.ID68.ModModePageCmd.SAVE:
          {
            // Removing the hook before SaveMod stops new key events from changing modKey after the
            // current pass ends.
            if (this.hook != null)
            {
              this.hook.HookClear();
              this.hook = null;
            }
            this.SaveMod();
            if (RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.curKey != null)
            {
              RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            break;
          }
        case RenraDex.Keyboard.ID68.ModModePageCmd.CLOSE:
          {
            // CLOSE discards edits. The next OPEN clones the stored remap again.
            this.IsEnabled = false;
            if (this.hook != null)
            {
              this.hook.HookClear();
              this.hook = null;
            }
            if (RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.curKey != null)
            {
              RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            break;
          }
      }
    }

    public Helpers.RelayCommand ModMouseCmd
    {
      get
      {
        return this.modMouseCmd;
      }
      set
      {
        this.modMouseCmd = value;
      }
    }

    /// <summary>
    /// Clears every mouse field and sets type 1, so exactly one mouse action is stored; keyRow and
    /// keyCol are left unchanged. A null parameter throws at ToString. A name that matches nothing
    /// leaves type 1 with all fields zero and DesContent unchanged.
    /// </summary>
    public void ModMouseCmd_Execute(object parameter)
    {
      this.modKey.type = 1;
      this.modKey.mouseButton = 0;
      this.modKey.mouseWheel = 0;
      this.modKey.mouseY = 0;
      this.modKey.mouseX = 0;
      string name = parameter.ToString();
      if (name == ObfuscatorRuntime.HiddenStrings.Get(25714))
      {
        // The button values 1, 2 and 4 also serve directly as indexes into mouseStr.
        this.modKey.mouseButton = 1;
        this.DesContent = RenraDex.Keyboard.ID68.KeyList.mouseStr[(int)this.modKey.mouseButton];
      }
      else if (name == ObfuscatorRuntime.HiddenStrings.Get(25740))
      {
        this.modKey.mouseButton = 2;
        this.DesContent = RenraDex.Keyboard.ID68.KeyList.mouseStr[(int)this.modKey.mouseButton];
      }
      else if (name == ObfuscatorRuntime.HiddenStrings.Get(25768))
      {
        this.modKey.mouseButton = 4;
        this.DesContent = RenraDex.Keyboard.ID68.KeyList.mouseStr[(int)this.modKey.mouseButton];
      }
      else if (name == ObfuscatorRuntime.HiddenStrings.Get(25798))
      {
        this.modKey.mouseWheel = 1;
        this.DesContent = RenraDex.Keyboard.ID68.KeyList.mouseStr[(int)RenraDex.Keyboard.ID68.KeyList.WHEEL_UP_INDEX];
      }
      else if (name == ObfuscatorRuntime.HiddenStrings.Get(25818))
      {
        // 255 is -1 when read as sbyte, which is how OPEN tells this apart from wheel up.
        this.modKey.mouseWheel = 255;
        this.DesContent = RenraDex.Keyboard.ID68.KeyList.mouseStr[(int)RenraDex.Keyboard.ID68.KeyList.WHEEL_DOWN_INDEX];
      }
      else if (name == ObfuscatorRuntime.HiddenStrings.Get(25842))
      {
        // 65528 is -8 in 16 bits. SendModData splits it into the bytes 0xF8 and 0xFF, and OPEN
        // reads it back as negative.
        this.modKey.mouseY = 65528;
        this.DesContent = RenraDex.Keyboard.ID68.KeyList.mouseStr[(int)RenraDex.Keyboard.ID68.KeyList.MOUSE_UP_INDEX];
      }
      else if (name == ObfuscatorRuntime.HiddenStrings.Get(25850))
      {
        this.modKey.mouseY = 8;
        this.DesContent = RenraDex.Keyboard.ID68.KeyList.mouseStr[(int)RenraDex.Keyboard.ID68.KeyList.MOUSE_DOWN_INDEX];
      }
      else if (name == ObfuscatorRuntime.HiddenStrings.Get(25862))
      {
        this.modKey.mouseX = 65528;
        this.DesContent = RenraDex.Keyboard.ID68.KeyList.mouseStr[(int)RenraDex.Keyboard.ID68.KeyList.MOUSE_LEFT_INDEX];
      }
      else if (name == ObfuscatorRuntime.HiddenStrings.Get(25874))
      {
        this.modKey.mouseX = 8;
        this.DesContent = RenraDex.Keyboard.ID68.KeyList.mouseStr[(int)RenraDex.Keyboard.ID68.KeyList.MOUSE_RIGHT_INDEX];
      }
    }

    /// <summary>
    /// Runs on the hook thread. The vkCode is masked with &amp; 255 so the lookup row stays inside
    /// VK_TO_INDEX, and 255 in either column means the code has no key, so the event is dropped. A
    /// key-down event retargets modKey to that key, while a key-up event only clears the highlight.
    /// </summary>
    private void OnHookKey(int msg, int vkCode)
    {
      if (!this.IsHookStop)
      {
        if (msg == Hook.WM_KEYDOWN || msg == Hook.WM_SYSKEYDOWN)
        {
          byte downRow;
          byte downCol;
          downRow = RenraDex.Keyboard.ID68.KeyList.VK_TO_INDEX[(vkCode & 255), 0];
          downCol = RenraDex.Keyboard.ID68.KeyList.VK_TO_INDEX[(vkCode & 255), 1];
          if (downRow != 255 && downCol != 255)
          {
            this.modKey.type = 0;
            // EnterDetected may change the row and column by ref according to vkCode, so the
            // adjusted pair is what gets stored and highlighted.
            RenraDex.Keyboard.ID68.KeyList.EnterDetected(vkCode, ref downRow, ref downCol);
            this.modKey.keyRow = downRow;
            this.modKey.keyCol = downCol;
            this.DesContent = RenraDex.Keyboard.ID68.KeyList.keyStr[(int)downRow, (int)downCol].ToString();
            // Dispatcher.Invoke is synchronous. The hook thread waits until the UI thread has set
            // the highlight, and the lambda captures the already adjusted locals.
            System.Windows.Application.Current.Dispatcher.Invoke(delegate ()
            {
              RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.pkb[(int)downRow, (int)downCol].IsKeyDown = true;
            });
          }
        }
        else
        {
          if (msg == Hook.WM_KEYUP || msg == Hook.WM_SYSKEYUP)
          {
            byte upRow;
            byte upCol;
            upRow = RenraDex.Keyboard.ID68.KeyList.VK_TO_INDEX[(vkCode & 255), 0];
            upCol = RenraDex.Keyboard.ID68.KeyList.VK_TO_INDEX[(vkCode & 255), 1];
            if (upRow != 255 && upCol != 255)
            {
              RenraDex.Keyboard.ID68.KeyList.EnterDetected(vkCode, ref upRow, ref upCol);
              System.Windows.Application.Current.Dispatcher.Invoke(delegate ()
              {
                RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.pkb[(int)upRow, (int)upCol].IsKeyDown = false;
              });
            }
          }
        }
      }
    }

    /// <summary>
    /// The row and column arrive as key-table indexes, so no virtual-key lookup is done. A state of
    /// 1 means pressed, and any other value counts as released.
    /// </summary>
    private void OnClickKeyboard(byte state, byte row, byte col)
    {
      byte keyRow;
      byte keyCol;
      keyRow = row;
      keyCol = col;
      if (!this.IsHookStop)
      {
        if (state == 1)
        {
          this.modKey.type = 0;
          this.modKey.keyRow = keyRow;
          this.modKey.keyCol = keyCol;
          this.DesContent = RenraDex.Keyboard.ID68.KeyList.keyStr[(int)keyRow, (int)keyCol].ToString();
          System.Windows.Application.Current.Dispatcher.Invoke(delegate ()
          {
            RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.pkb[(int)keyRow, (int)keyCol].IsKeyDown = true;
          });
        }
        else
        {
          System.Windows.Application.Current.Dispatcher.Invoke(delegate ()
          {
            RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.pkb[(int)keyRow, (int)keyCol].IsKeyDown = false;
          });
        }
      }
    }

    /// <summary>
    /// The event starts unsignaled, so the loop blocks until OPEN calls Set. The loop runs at
    /// below-normal priority.
    /// </summary>
    private void StartHookThread()
    {
      this.hookEvent = new System.Threading.ManualResetEvent(false);
      this.hookThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.HookThreadLoop));
      this.hookThread.Priority = System.Threading.ThreadPriority.BelowNormal;
      this.hookThread.Start();
    }

    /// <summary>
    /// Fills slot writeAddr of the connected device's 512-slot send ring. The layout is: byte 0 =
    /// 8, byte 1 = 3, byte 2 = command, bytes 4 and 5 = step count (low byte first), byte 6 = row,
    /// byte 7 = column, byte 8 = lock flags, byte 9 = type, bytes 10 to 15 = target, byte 16 =
    /// mode, and bytes 17 and 18 = interval. Byte 3 is never written here.
    /// </summary>
    public void SendModData(RenraDex.Keyboard.ID68.ModKey _mod_key, byte phy_row, byte phy_col, RenraDex.Keyboard.ID68.PROG_CMD prog_cmd)
    {
      RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
      RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
      // UpdateAllStep is called before the packet is finished, and its 16-bit result is split into
      // two bytes. For example, 0x0123 gives 0x23 and then 0x01.
      ushort num = RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.UpdateAllStep();
      RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)num;
      RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(num >> 8);
      RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
      RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
      RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
      // The locked value goes into the upper nibble, so 1 becomes 0x10. The low nibble is always
      // zero.
      RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fullKeyProg.key[(int)phy_row, (int)phy_col].locked << 4 | 0);
      RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _mod_key.type;
      RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = _mod_key.mode;
      // A type 0 key writes only bytes 10 and 11, and a type 1 key writes bytes 10 to 15. Any
      // other type leaves those bytes as they were in the slot.
      if (_mod_key.type == 0)
      {
        RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.keyRow;
        RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = _mod_key.keyCol;
      }
      else
      {
        if (_mod_key.type == 1)
        {
          RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.mouseButton;
          RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)_mod_key.mouseX;
          RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(_mod_key.mouseX >> 8);
          RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)_mod_key.mouseY;
          RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(_mod_key.mouseY >> 8);
          RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = _mod_key.mouseWheel;
        }
      }
      RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)_mod_key.interval;
      RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(_mod_key.interval >> 8);
      // The write index advances only after the whole slot is filled and wraps at 512, so slot 511
      // is followed by slot 0.
      RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
      RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fastConnList[RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
    }

    /// <summary>
    /// Does nothing without a connection. Otherwise it clears the key's program and media bindings,
    /// chooses a mode and stores and sends the working copy.
    /// </summary>
    private void SaveMod()
    {
      if (RenraDex.Keyboard.ID68.NavigationViewModel.Instance.conn_index != -1)
      {
        // The EnabledLevel decrement happens before any other work.
        int num = RenraDex.MainWindowViewModel.Instance.EnabledLevel - 1;
        RenraDex.MainWindowViewModel.Instance.EnabledLevel = num;
        RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.Key_ProgReset(RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.curPhyRow, RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.curPhyCol);
        RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.Key_MediaReset(RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.curPhyRow, RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.curPhyCol);
        // A keyboard target counts as the key itself when its column matches and its keyRow is one
        // more than curPhyRow. For example, physical key (2,5) with target (3,5) gets mode 0,
        // target (2,5) gets mode 1, and any mouse target gets mode 1.
        if (this.IsHot)
        {
          this.modKey.mode = 2;
          this.modKey.interval = this.Interval;
        }
        else
        {
          if (this.modKey.keyCol != RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.curPhyCol || this.modKey.keyRow != RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.curPhyRow + 1 || this.modKey.type == 1)
          {
            this.modKey.mode = 1;
          }
          else
          {
            this.modKey.mode = 0;
          }
        }
        // The slot's own mode is reset to 0 before the remap is stored. Storing a clone means
        // later edits to modKey cannot change the saved entry.
        RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fullKeyProg.key[(int)RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.curPhyRow, (int)RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.curPhyCol].mode = 0;
        RenraDex.Keyboard.ID68.NavigationViewModel.Instance.fullKeyProg.key[(int)RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.curPhyRow, (int)RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.curPhyCol].mod = this.modKey.Clone();
        // The packet is built from modKey, which now holds the mode chosen above, and ReloadKey
        // then refreshes the shown key.
        this.SendModData(this.modKey, RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.curPhyRow, RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.curPhyCol, RenraDex.Keyboard.ID68.PROG_CMD.PROG_SINGE_SET);
        RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.ReloadKey(RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.curPhyRow, RenraDex.Keyboard.ID68.FullKeyProgViewModel.Instance.curPhyCol);
      }
    }

    /// <summary>
    /// Never returns. After the first Set, WaitOne passes at once on every loop. Each pass handles
    /// at most one entry from each FIFO and then sleeps 1 ms.
    /// </summary>
    private void HookThreadLoop()
    {
      while (true)
      {
        this.hookEvent.WaitOne();
        // The UI thread can set hook to null at any time, so a local copy is taken and checked on every pass.
        Hook curHook = this.hook;
        if (curHook != null)
        {
          // The queue is empty when the read and write indexes are equal. This loop advances only
          // the read index.
          if (curHook.hookFIFO.readAddr != curHook.hookFIFO.writeAddr)
          {
            if (curHook.hookFIFO.data[(int)curHook.hookFIFO.readAddr].type == 0)
            {
              // The wParam field carries the message and hwnd carries the virtual-key code, in the
              // order OnHookKey expects.
              this.OnHookKey(curHook.hookFIFO.data[(int)curHook.hookFIFO.readAddr].wParam, curHook.hookFIFO.data[(int)curHook.hookFIFO.readAddr].hwnd);
            }
            else
            {
              while (true)
              {
              }
            }
            // The read index advances after the handler returns and wraps at MAX_PROG_STEP.
            curHook.hookFIFO.readAddr += 1;
            curHook.hookFIFO.readAddr %= curHook.MAX_PROG_STEP;
          }
          if (curHook.clickKeyboardFIFO.readAddr != curHook.clickKeyboardFIFO.writeAddr)
          {
            if (curHook.clickKeyboardFIFO.data[(int)curHook.clickKeyboardFIFO.readAddr].type == 0)
            {
              // Entries carry a press state and table coordinates that are passed straight to
              // OnClickKeyboard.
              this.OnClickKeyboard(curHook.clickKeyboardFIFO.data[(int)curHook.clickKeyboardFIFO.readAddr].state, curHook.clickKeyboardFIFO.data[(int)curHook.clickKeyboardFIFO.readAddr].row, curHook.clickKeyboardFIFO.data[(int)curHook.clickKeyboardFIFO.readAddr].col);
            }
            else
            {
              while (true)
              {
              }
            }
            // The read index wraps at the same MAX_PROG_STEP bound as the key queue.
            curHook.clickKeyboardFIFO.readAddr += 1;
            curHook.clickKeyboardFIFO.readAddr %= curHook.MAX_PROG_STEP;
          }
        }
        System.Threading.Thread.Sleep(1);
      }
    }

    private static ModModeViewModel instance;

    private bool isHookStop;

    private string desContent;

    private bool isHot;

    private ushort interval;

    /// <summary>
    /// This field is public and is read by the hook thread on every pass. Setting it to null is how
    /// the capture is stopped.
    /// </summary>
    public Hook hook;

    private Helpers.RelayCommand modMouseCmd;

    /// <summary>
    /// Null until OPEN runs, so ModMouseCmd_Execute or SAVE before OPEN throws
    /// NullReferenceException.
    /// </summary>
    private RenraDex.Keyboard.ID68.ModKey modKey;

    /// <summary>
    /// Assigned once by StartHookThread and never cleared, which is what keeps OPEN from starting a
    /// second thread.
    /// </summary>
    private System.Threading.Thread hookThread;

    /// <summary>
    /// A manual-reset event that is set once by OPEN and never reset, so it only gates the first
    /// pass of the loop.
    /// </summary>
    private System.Threading.ManualResetEvent hookEvent;
  }
}
