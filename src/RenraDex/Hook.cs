using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace RenraDex
{
	/// <summary>
	/// Global keyboard capture behind key remapping, macro recording, combo keys and layers.
	/// A low-level keyboard hook runs on its own thread with a message loop; each key message goes
	/// into hookFIFO. The pages write on-screen key and mouse clicks into clickKeyboardFIFO and
	/// clickMouseFIFO. Every FIFO is a ring of MAX_PROG_STEP entries: the writer advances writeAddr,
	/// the page's worker thread advances readAddr, and equal indexes mean empty.
	/// </summary>
	public class Hook
	{
		public const int WM_KEYDOWN = 0x0100;
		public const int WM_KEYUP = 0x0101;
		public const int WM_SYSKEYDOWN = 0x0104;
		public const int WM_SYSKEYUP = 0x0105;

		public enum WParam { WM_KEYDOWN = 0x0100, WM_KEYUP = 0x0101, WM_SYSKEYDOWN = 0x0104, WM_SYSKEYUP = 0x0105 }
		public enum TYPE { KB_TYPE = 0 }         // hookFIFO.data[].type of a key message
		public enum ClickType { KEYBOARD = 0 }   // clickKeyboardFIFO.data[].type of a key click

		/// <summary>One captured key message: hwnd holds the virtual-key code, wParam the message.</summary>
		public struct HookData
		{
			public int hwnd;
			public int wParam;
			public byte type;
			public uint delay;
		}

		/// <summary>One click on the page's keyboard (row, col) or mouse (row = button).</summary>
		public struct ClickData
		{
			public byte row;
			public byte col;
			public byte state;
			public byte type;
			public uint delay;
		}

		public class FIFO<T>
		{
			public T[] data;
			public uint readAddr;
			public uint writeAddr;

			public FIFO(uint size)
			{
				data = new T[size];
			}
		}

		/// <summary>Time in ms since the first hooked event, whose time is 0; the pages turn these times into gaps from the step before.</summary>
		public class ProgTimer
		{
			private readonly Stopwatch watch = new Stopwatch();

			public uint GetDelay()
			{
				lock (watch)
				{
					watch.Start();
					return (uint)watch.ElapsedMilliseconds;
				}
			}
		}

		public readonly uint MAX_PROG_STEP = 100;
		public FIFO<HookData> hookFIFO;
		public FIFO<ClickData> clickKeyboardFIFO;
		public FIFO<ClickData> clickMouseFIFO;
		public ProgTimer progTim = new ProgTimer();

		private const int WH_KEYBOARD_LL = 13;
		private const uint WM_QUIT = 0x0012;

		[DllImport("user32.dll")]
		private static extern bool PostThreadMessage(int idThread, uint msg, IntPtr wParam, IntPtr lParam);

		private Win32Api.HookProc keyboardProc;   // kept so the delegate outlives the native hook
		private int hHook;
		private int threadId;
		private volatile bool closed;
		private readonly ManualResetEvent installed = new ManualResetEvent(false);

		/// <summary>Every caller asks for HookMode.KB: the keyboard is hooked, clicks come from the pages.</summary>
		public Hook(HookMode mode)
		{
			hookFIFO = new FIFO<HookData>(MAX_PROG_STEP);
			clickKeyboardFIFO = new FIFO<ClickData>(MAX_PROG_STEP);
			clickMouseFIFO = new FIFO<ClickData>(MAX_PROG_STEP);
			keyboardProc = KeyboardProc;
			Thread thread = new Thread(HookThread) { IsBackground = true };
			thread.Start();
		}

		private void HookThread()
		{
			threadId = Win32Api.GetCurrentThreadId();
			hHook = Win32Api.SetWindowsHookEx(WH_KEYBOARD_LL, keyboardProc,
				Win32Api.GetModuleHandle(Process.GetCurrentProcess().MainModule.ModuleName), 0);
			installed.Set();
			Win32Api.tagMSG msg;
			while (!closed && Win32Api.GetMessage(out msg, IntPtr.Zero, 0, 0) > 0)
			{
				Win32Api.TranslateMessage(ref msg);
				Win32Api.DispatchMessage(ref msg);
			}
			Win32Api.UnhookWindowsHookEx(hHook);
		}

		private int KeyboardProc(int nCode, int wParam, IntPtr lParam)
		{
			if (nCode >= 0)
			{
				uint w = hookFIFO.writeAddr;
				hookFIFO.data[w].hwnd = Marshal.ReadInt32(lParam);   // KBDLLHOOKSTRUCT.vkCode
				hookFIFO.data[w].wParam = wParam;
				hookFIFO.data[w].type = (byte)TYPE.KB_TYPE;
				hookFIFO.data[w].delay = progTim.GetDelay();
				hookFIFO.writeAddr = (w + 1) % MAX_PROG_STEP;
			}
			return Win32Api.CallNextHookEx(hHook, nCode, wParam, lParam);
		}

		/// <summary>Removes the keyboard hook and ends its thread.</summary>
		public void HookClear()
		{
			closed = true;
			installed.WaitOne();
			PostThreadMessage(threadId, WM_QUIT, IntPtr.Zero, IntPtr.Zero);
		}
	}
}
