using System;
using System.Runtime.InteropServices;

namespace RenraDex
{
	public class Win32Api
		//此类为WinAPI函数的封装
	{
		#region user32.dll
		/// <summary>
		/// The hook handle is declared as int rather than IntPtr, which only fits while handles
		/// stay within 32 bits.
		/// </summary>
		[DllImport("user32.dll")]
		//声明SetWindowsHookEx()函数
		public static extern int SetWindowsHookEx(
		int idHook,       //要安装的钩子类型
		HookProc lpfn,    //钩子函数
		System.IntPtr hInstance,      //包含钩子函数的模块的实例句柄，必须是一个动态链接库dll
		int threadID      //“钩子”子例程关联的某一线程的标识符。如果为0或指定的是由其它线程创建的线程标识符，则“钩子”子例程与所有的桌面下运行的线程相关联
		);

		//安装了钩子后必须被卸载，当“钩子”子例程清理完成后，将调用UnhookWindowsHookEx()函数
		[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
		public static extern bool UnhookWindowsHookEx(
		int idHook      //要移除的钩子的句柄
		);

		//要切换那个钩子，控制权的下放与上一个钩子返回的值有关，所以不能少了CallNextHookEx函数
		[DllImport("user32.dll")]
		public static extern int CallNextHookEx(
		int idHook,     // hook handle
		int nCode,      // hook code
		int wParam,     // wparam
		System.IntPtr lParam // lparam
		);

		//取得当前线程编号（线程钩子需要用到）
		[DllImport("kernel32.dll")]
		public static extern int GetCurrentThreadId();
		[DllImport("kernel32.dll")]
		public static extern System.IntPtr GetModuleHandle(string name);
		//结构对应
		public struct tagMSG
		{
			public System.IntPtr hwnd;
			public uint message;
			public System.IntPtr wParam;
			/// <summary>
			/// Field widths must match the native MSG layout exactly, since GetMessage writes into
			/// this struct directly; changing a type or the order corrupts the data. The handle and
			/// parameters are pointer-sized and pt is a POINT, so the layout holds in a 64-bit process too.
			/// </summary>
			public System.IntPtr lParam;
			public uint time;
			public System.Drawing.Point pt;
		}

		//声明消息循环相关函数
		[System.Runtime.InteropServices.DllImport("user32", EntryPoint = "GetMessage")]
		public static extern int GetMessage(out tagMSG lpMsg, System.IntPtr hwnd, int wMsgFilterMin, int wMsgFilterMax);
		[System.Runtime.InteropServices.DllImport("user32", EntryPoint = "DispatchMessage")]
		public static extern int DispatchMessage(ref tagMSG lpMsg);
		[System.Runtime.InteropServices.DllImport("user32", EntryPoint = "TranslateMessage")]
		public static extern int TranslateMessage(ref tagMSG lpMsg);

		#endregion
		/// <summary>
		/// The signature must stay in step with the hook procedure Windows calls, or the call will
		/// fail at run time.
		/// </summary>
		public delegate int HookProc(int nCode, int wParam, System.IntPtr lParam);
	}
}
