/*
 * Backs the equalizer page. Each setting property reads and writes the eq block of
 * NavigationViewModel.Instance.mix_buttom, and every property except Mode and SpecIndex also
 * copies its value into the fastConnList entry at conn_index. A changed value increments
 * newTaskID. PageThread_Proc writes all eleven settings into bytes 0 to 15 of one slot in the
 * current connection's hidDev.sendBuf ring, then advances that ring's write index. PageCmd_Execute
 * handles the page commands: OPEN starts the page thread once, sets mre and switches MB_Mode to
 * EQ, and EQ_EXT_RESET restores default speeds and gains. Loading the page also starts one
 * background thread that keeps copying CommonMusic.Instance.TestValue into TTTT.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.BraveRel_Max
{
	public class MB_EqViewModel : Helpers.ViewModelBase
	{
		/// <summary>
		/// The first read creates the shared instance. Assigning null makes the next read build a
		/// fresh one.
		/// </summary>
		public static MB_EqViewModel Instance
		{
			get
			{
				if (MB_EqViewModel.instance == null)
				{
					MB_EqViewModel.instance = new MB_EqViewModel();
				}
				return MB_EqViewModel.instance;
			}
			set
			{
				MB_EqViewModel.instance = value;
			}
		}

		public MB_EqViewModel()
		{
		}

		/// <summary>
		/// Mode is stored only in the shared eq block and has no per-connection copy. newTaskID
		/// moves only when the new value actually differs.
		/// </summary>
		public byte Mode
		{
			get
			{
				return NavigationViewModel.Instance.mix_buttom.eq.mode;
			}
			set
			{
				if (NavigationViewModel.Instance.mix_buttom.eq.mode != value)
				{
					NavigationViewModel.Instance.mix_buttom.eq.mode = value;
					this.newTaskID += 1;
				}
			}
		}

		/// <summary>
		/// Like Mode, this lives only in the shared eq block; PageThread_Proc sends it as byte 8.
		/// </summary>
		public byte SpecIndex
		{
			get
			{
				return NavigationViewModel.Instance.mix_buttom.eq.fre_num;
			}
			set
			{
				if (NavigationViewModel.Instance.mix_buttom.eq.fre_num != value)
				{
					NavigationViewModel.Instance.mix_buttom.eq.fre_num = value;
					this.newTaskID += 1;
				}
			}
		}

		public ushort StreamSpeed
		{
			get
			{
				return NavigationViewModel.Instance.mix_buttom.eq.stream_speed;
			}
			set
			{
				if (NavigationViewModel.Instance.mix_buttom.eq.stream_speed != value)
				{
					NavigationViewModel.Instance.mix_buttom.eq.stream_speed = value;
					this.newTaskID += 1;
				}
				// The per-connection copy is checked separately from the shared value, so it is
				// brought in line even when the shared block already held the value. While
				// conn_index is -1 only the shared block changes.
				if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed != value)
				{
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = value;
				}
			}
		}

		public ushort SpecSpeed
		{
			get
			{
				return NavigationViewModel.Instance.mix_buttom.eq.spec_speed;
			}
			set
			{
				if (NavigationViewModel.Instance.mix_buttom.eq.spec_speed != value)
				{
					NavigationViewModel.Instance.mix_buttom.eq.spec_speed = value;
					this.newTaskID += 1;
				}
				// For this setting the per-connection copy is the eq_spec_style field.
				if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style != value)
				{
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = value;
				}
			}
		}

		/// <summary>
		/// Sent as byte 9. The cast from sbyte to byte keeps the bit pattern, so -10 goes out as
		/// 246.
		/// </summary>
		public sbyte MainGain
		{
			get
			{
				return NavigationViewModel.Instance.mix_buttom.eq.main_gain;
			}
			set
			{
				if (NavigationViewModel.Instance.mix_buttom.eq.main_gain != value)
				{
					NavigationViewModel.Instance.mix_buttom.eq.main_gain = value;
					this.newTaskID += 1;
				}
				if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain != value)
				{
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].main_gain = value;
				}
			}
		}

		/// <summary>
		/// SpecGain1 to SpecGain6 follow one pattern. Gain N lives in spec_gainN of the shared
		/// block and in spec_gain[N-1] of the connection entry, and goes out as byte 9+N; for
		/// example, SpecGain1 is byte 10.
		/// </summary>
		public sbyte SpecGain1
		{
			get
			{
				return NavigationViewModel.Instance.mix_buttom.eq.spec_gain1;
			}
			set
			{
				if (NavigationViewModel.Instance.mix_buttom.eq.spec_gain1 != value)
				{
					NavigationViewModel.Instance.mix_buttom.eq.spec_gain1 = value;
					this.newTaskID += 1;
				}
				if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] != value)
				{
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = value;
				}
			}
		}

		public sbyte SpecGain2
		{
			get
			{
				return NavigationViewModel.Instance.mix_buttom.eq.spec_gain2;
			}
			set
			{
				if (NavigationViewModel.Instance.mix_buttom.eq.spec_gain2 != value)
				{
					NavigationViewModel.Instance.mix_buttom.eq.spec_gain2 = value;
					this.newTaskID += 1;
				}
				if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] != value)
				{
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = value;
				}
			}
		}

		public sbyte SpecGain3
		{
			get
			{
				return NavigationViewModel.Instance.mix_buttom.eq.spec_gain3;
			}
			set
			{
				if (NavigationViewModel.Instance.mix_buttom.eq.spec_gain3 != value)
				{
					NavigationViewModel.Instance.mix_buttom.eq.spec_gain3 = value;
					this.newTaskID += 1;
				}
				if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] != value)
				{
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = value;
				}
			}
		}

		public sbyte SpecGain4
		{
			get
			{
				return NavigationViewModel.Instance.mix_buttom.eq.spec_gain4;
			}
			set
			{
				if (NavigationViewModel.Instance.mix_buttom.eq.spec_gain4 != value)
				{
					NavigationViewModel.Instance.mix_buttom.eq.spec_gain4 = value;
					this.newTaskID += 1;
				}
				if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] != value)
				{
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = value;
				}
			}
		}

		public sbyte SpecGain5
		{
			get
			{
				return NavigationViewModel.Instance.mix_buttom.eq.spec_gain5;
			}
			set
			{
				if (NavigationViewModel.Instance.mix_buttom.eq.spec_gain5 != value)
				{
					NavigationViewModel.Instance.mix_buttom.eq.spec_gain5 = value;
					this.newTaskID += 1;
				}
				if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] != value)
				{
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = value;
				}
			}
		}

		public sbyte SpecGain6
		{
			get
			{
				return NavigationViewModel.Instance.mix_buttom.eq.spec_gain6;
			}
			set
			{
				if (NavigationViewModel.Instance.mix_buttom.eq.spec_gain6 != value)
				{
					NavigationViewModel.Instance.mix_buttom.eq.spec_gain6 = value;
					this.newTaskID += 1;
				}
				if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] != value)
				{
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = value;
				}
			}
		}

		/// <summary>
		/// Starts the background text-polling thread on the first load, then opens the page through
		/// the same command path the UI uses.
		/// </summary>
		public override void LoadedCmd_Execute(object parameter)
		{
			// After the first call TestText returns at once, so reloading the page does not start
			// a second polling thread.
			this.TestText();
			// The command string comes from StringTable and is dispatched to PageCmd_Execute
			// below.
			base.PageCmd.Execute(StringTable.Get(16768 + 32));
		}

		public override void UnloadedCmd_Execute(object parameter)
		{
			// This page resets mre on unload, while its CLOSE case below only clears IsEnabled.
			mre.Reset();
		}

		public override void PageCmd_Execute(object parameter)
		{
			// Parsing ignores case. A string that names no MB_EqPageCmd member throws
			// ArgumentException, and a non-string parameter throws InvalidCastException. A member
			// without a case here does nothing.
			switch ((MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), (string)parameter, true))
			{
			case MB_EqPageCmd.OPEN:
				// The page thread is created only on the first OPEN. Later OPENs reuse it and only
				// set mre again.
				if (base.tPage == null)
				{
					base.PageThreadInit(30);
				}
				mre.Set();
				NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.EQ;
				// newTaskID is incremented on every OPEN, even when no setting changed.
				this.newTaskID += 1;
				this.IsEnabled = true;
				break;
			case MB_EqPageCmd.SET_RECORD_DEVICE:
				try
				{
					// Starts an external process whose file and arguments both come from
					// StringTable. Any exception is caught and shown in a message box instead of
					// propagating.
					Process.Start(new ProcessStartInfo(StringTable.Get(20480 + 4), StringTable.Get(20480 + 30)));
				}
				catch
				{
					MessageBox.Show(StringTable.Get(20480 + 58));
				}
				break;
			case MB_EqPageCmd.CLOSE:
				this.IsEnabled = false;
				break;
			case MB_EqPageCmd.EQ_EXT_RESET:
				this.ResetMixMode();
				break;
			}
		}

		/// <summary>
		/// Does nothing while conn_index is -1. Otherwise it fills the slot at writeAddr and then
		/// advances writeAddr.
		/// </summary>
		public override void PageThread_Proc()
		{
			if (NavigationViewModel.Instance.conn_index != -1)
			{
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = this.Mode;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.SpecIndex;
				// Speeds are written little-endian. StreamSpeed 12000 (0x2EE0) gives byte 3 = 0xE0
				// and byte 4 = 0x2E.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)this.StreamSpeed;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(this.StreamSpeed >> 8);
				// SpecSpeed 1500 (0x05DC) gives byte 5 = 0xDC and byte 6 = 0x05.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)this.SpecSpeed;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(this.SpecSpeed >> 8);
				// Each gain is written as its two's-complement byte, so -10 becomes 246 and 0
				// stays 0.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)this.MainGain;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)this.SpecGain1;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)this.SpecGain2;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)this.SpecGain3;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)this.SpecGain4;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)this.SpecGain5;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)this.SpecGain6;
				// writeAddr moves only after all sixteen bytes are set. The modulo wraps it from
				// 511 back to 0.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
		}

		/// <summary>
		/// Acts only while a connection is selected. It writes the defaults straight into both the
		/// shared eq block and the connection entry, bypassing the property setters and their
		/// change checks, so newTaskID rises once. Mode, SpecIndex and MainGain keep their current
		/// values.
		/// </summary>
		private void ResetMixMode()
		{
			if (NavigationViewModel.Instance.conn_index != -1)
			{
				NavigationViewModel.Instance.mix_buttom.eq.stream_speed = 12000;
				NavigationViewModel.Instance.mix_buttom.eq.spec_speed = 1500;
				NavigationViewModel.Instance.mix_buttom.eq.spec_gain1 = -10;
				NavigationViewModel.Instance.mix_buttom.eq.spec_gain2 = 0;
				NavigationViewModel.Instance.mix_buttom.eq.spec_gain3 = 0;
				NavigationViewModel.Instance.mix_buttom.eq.spec_gain4 = 0;
				NavigationViewModel.Instance.mix_buttom.eq.spec_gain5 = 0;
				NavigationViewModel.Instance.mix_buttom.eq.spec_gain6 = 0;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_stream_speed = 12000;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].eq_spec_style = 1500;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[0] = -10;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[1] = 0;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[2] = 0;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[3] = 0;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[4] = 0;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].spec_gain[5] = 0;
				this.newTaskID += 1;
				// The fields were written directly rather than through the setters, so these eight
				// notifications, with names taken from StringTable, are what make bindings
				// re-read.
				base.NotifyPropertyChanged(StringTable.Get(20480 + 106));
				base.NotifyPropertyChanged(StringTable.Get(20480 + 132));
				base.NotifyPropertyChanged(StringTable.Get(20480 + 154));
				base.NotifyPropertyChanged(StringTable.Get(20480 + 176));
				base.NotifyPropertyChanged(StringTable.Get(20480 + 198));
				base.NotifyPropertyChanged(StringTable.Get(20480 + 220));
				base.NotifyPropertyChanged(StringTable.Get(20480 + 242));
				base.NotifyPropertyChanged(StringTable.Get(20480 + 264));
			}
		}

		/// <summary>
		/// The setter raises a notification on every assignment, with no equality check, so the
		/// polling loop notifies on each pass even when the text is unchanged.
		/// </summary>
		public string TTTT
		{
			get
			{
				return this.testText;
			}
			set
			{
				this.testText = value;
				base.NotifyPropertyChanged(StringTable.Get(20480 + 286));
			}
		}

		private void TestText()
		{
			if (this.testThread != null)
			{
				return;
			}
			// The thread is created with default settings, so it is a foreground thread, and
			// nothing in this class stops or joins it.
			this.testThread = new Thread(new ThreadStart(this.TestTextLoop));
			this.testThread.Start();
		}

		/// <summary>
		/// Never exits and refreshes TTTT about once a millisecond. TestText starts only one such
		/// thread.
		/// </summary>
		private void TestTextLoop()
		{
			for (;;)
			{
				this.TTTT = CommonMusic.Instance.TestValue;
				Thread.Sleep(1);
			}
		}

		private static MB_EqViewModel instance;

		/// <summary>
		/// Holds the last value copied from CommonMusic.Instance.TestValue and is read through
		/// TTTT.
		/// </summary>
		private string testText;

		/// <summary>
		/// Becomes non-null once the polling thread starts and is never cleared.
		/// </summary>
		private Thread testThread;
	}
}
