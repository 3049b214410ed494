/*
 * Drives an about page that, while open, keeps queuing command rows into the active connection's
 * send buffer and pins three group numbers to fixed values. Opening through PageCmd with OPEN
 * starts two low-priority background threads, each created only while its field is null, then sets
 * the manual reset events that gate them, starts the base page thread with 30 and sets mre.
 * Unloading resets both events, so each loop blocks at its next WaitOne until the page opens
 * again. Every write into sendBuf happens under one static lock: it fills the row at writeAddr and
 * then advances writeAddr modulo 512.
 */
using Helpers;
using System;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.YU65
{
	public class AboutViewModel : ViewModelBase
	{
		public AboutViewModel() { }

		private static AboutViewModel instance;
		
		/// <summary>
		/// The first read creates the instance lazily, and the setter replaces it outright.
		/// </summary>
		public static AboutViewModel Instance
		{
			get
			{
				if (instance == null)
					instance = new AboutViewModel();
				return instance;
			}
			set { instance = value; }
		}
		
		private uint _Group_Num = 0x0;
		private uint _Group_Num2 = 0x0;
		private uint _Group_Num3 = 0x0;
		private uint _QQ_Num = 0x0;
		private Thread thread1;
		private Thread thread2;
		private bool isNaviEnabled = true;
		private string _Bat_Level = "";
		/// <summary>
		/// Manual reset events stay signaled until Reset. ShowIDReset gates BatLevelThread and
		/// AutoBackReset gates AutoBackThread.
		/// </summary>
		ManualResetEvent ShowIDReset = new ManualResetEvent(false);
		ManualResetEvent AutoBackReset = new ManualResetEvent(false);
		/// <summary>
		/// The lock is static, so PageThread_Proc and BatLevelThread on any instance cannot
		/// interleave their row writes and writeAddr updates.
		/// </summary>
		private static readonly object sendBufLock = new object();
		
		public bool IsNaviEnabled
		{
			get { return isNaviEnabled; }
			set { isNaviEnabled = value; OnPropertyChanged("IsNaviEnabled"); }
		}

		public string G24ID
		{
			// The address is formatted as eight uppercase hex digits, so 0x1A2B becomes
			// "00001A2B".
			get { return NavigationViewModel.Instance.g24.addr.ToString("X8"); }
		}
		
		public byte G24_Channel
		{
			get { return NavigationViewModel.Instance.g24.channel; }
			set
			{
				// newTaskID is bumped only on a real change, so setting the same channel again
				// triggers nothing.
				if (NavigationViewModel.Instance.g24.channel != value)
				{
					NavigationViewModel.Instance.g24.channel = value;
					newTaskID++;
				}
			}
		}
		
		public string Bat_Level
		{
			get
			{
				return _Bat_Level;
			}
			set
			{
				_Bat_Level = value;
				OnPropertyChanged("Bat_Level");
			}
		}
		
		public uint Group_Num
		{
			get
			{
				return _Group_Num;
			}
			set
			{
				_Group_Num = value;
				OnPropertyChanged("Group_Num");
			}
		}
		
		public uint Group_Num2
		{
			get
			{
				return _Group_Num2;
			}
			set
			{
				_Group_Num2 = value;
				OnPropertyChanged("Group_Num2");
			}
		}
		
		public uint Group_Num3
		{
			get
			{
				return _Group_Num3;
			}
			set
			{
				_Group_Num3 = value;
				OnPropertyChanged("Group_Num3");
			}
		}
		
		public uint QQ_Num
		{
			get
			{
				return _QQ_Num;
			}
			set
			{
				_QQ_Num = value;
				OnPropertyChanged("QQ_Num");
			}
		}
		
		public override void LoadedCmd_Execute(object parameter)
		{
			// Loading the page takes the same path as an explicit OPEN command.
			PageCmd.Execute(AboutPageCmd.OPEN.ToString()); 
		}
		
		public override void UnloadedCmd_Execute(object parameter)
		{
			// Any loop iteration in progress finishes, and the thread then blocks at its next
			// WaitOne.
			AutoBackReset.Reset();
			ShowIDReset.Reset();
			if (CurPage != null)
				CurPage = null;
		}
		
		public override bool PageCmd_CanExecute(object parameter)
		{
			return true;
		}
		
		public override void PageCmd_Execute(object parameter)
		{			
			// Parsing ignores case, so "open" matches OPEN. An unknown name makes Enum.Parse throw
			// ArgumentException.
			AboutPageCmd eum = (AboutPageCmd)Enum.Parse(typeof(AboutPageCmd), (String)parameter, true);
			switch (eum)
			{
				case AboutPageCmd.OPEN:
					// Reopening the page only sets the events again because the threads already
					// exist.
					if (thread1 == null)
						BatLevelInit();
					ShowIDReset.Set();
					if (tPage == null)
						PageThreadInit(30);
					mre.Set();					
					if (thread2 == null)
						TiemThreadInit();
					AutoBackReset.Set();
					IsEnabled = true;
					break;
				case AboutPageCmd.COPY_ID:
					Clipboard.SetDataObject(G24ID);
					break;
				case AboutPageCmd.LAG_TEST:
					NavigationViewModel.Instance.LAG_TEST_CMD();
					break;
				default:
					break;
			}
		}
		
		public void BatLevelInit()
		{
			thread1 = new Thread(BatLevelThread);
			thread1.Priority = ThreadPriority.Lowest;
			thread1.IsBackground = true;
			thread1.Start();
		}
		
		void TiemThreadInit()
		{
			thread2 = new Thread(AutoBackThread);
			thread2.Priority = ThreadPriority.Lowest;
			thread2.IsBackground = true;
			thread2.Start();
		}
		
		public override void PageThread_Proc()
		{
			// A three-byte row holding 0x08, 0x0F and the current channel is queued. Nothing is
			// written while conn_index is -1.
			lock (sendBufLock)
			if (NavigationViewModel.Instance.conn_index != -1)
			{
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,0] = 0x08;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,1] = 0x0F;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,2] = G24_Channel;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
				// The index wraps at 512, so 511 becomes 512 and then 0.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
		}
		
		private void BatLevelThread()
		{
		while (true)
		  {
			ShowIDReset.WaitOne();
			// conn_index is read once, before the lock, so each access in the body uses the same
			// entry even if conn_index changes meanwhile.
			var idx = NavigationViewModel.Instance.conn_index;
			lock (sendBufLock)
			if (idx != -1)
			{
				NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr,0] = 0x08;
				NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr,1] = 0xB1;
				NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr++;
				NavigationViewModel.Instance.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
			}
			// The loop repeats every 1500 ms while ShowIDReset stays set.
			Thread.Sleep(1500);
		  }
		}
		
		private void AutoBackThread()
		{
			while (true)
			{
				AutoBackReset.WaitOne();
				// Comparing before assigning raises PropertyChanged only on a change. The 123 ms
				// loop restores any value that was set to something else.
				if (Group_Num != 233721336)
					Group_Num = 233721336;
				if (Group_Num2 != 100378802)
					Group_Num2 = 100378802;
				if (Group_Num3 != 976205790)
					Group_Num3 = 976205790;
				Thread.Sleep(123);
			}
		}
	}
}
