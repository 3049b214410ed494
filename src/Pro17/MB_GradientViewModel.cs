/*
 * Exposes the gradient speed stored in NavigationViewModel.Instance.mixButtom.gradient through a
 * singleton view model that is created on first use. It increments newTaskID whenever the speed
 * changes. OPEN starts the page thread once with PageThreadInit(30), sets mre, switches MB_Mode to
 * GRADIENT and enables the page; CLOSE resets mre and disables it. While a device is connected,
 * PageThread_Proc queues a row holding the mode byte and the speed into that device's 512-row send
 * buffer.
 */
using System;
using System.Windows.Input;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.Pro17 {
	public class MB_GradientViewModel:ViewModelBase
	{
		private static MB_GradientViewModel _Instance;
		public static  MB_GradientViewModel Instance {
			get {
				if (_Instance == null) {
					_Instance = new MB_GradientViewModel();
				}
				return _Instance;
			}
			set {
				_Instance = value;
			}
		}


		/// <summary>
		/// This is an int view of a ushort field. The setter's cast wraps out-of-range values, so
		/// 65536 is stored as 0.
		/// </summary>
		public int GradientSpeed
		{
			get
			{
				return NavigationViewModel.Instance.mixButtom.gradient.speed1;
			}
			set
			{
				if( NavigationViewModel.Instance.mixButtom.gradient.speed1 != value )
				{
					NavigationViewModel.Instance.mixButtom.gradient.speed1 = (ushort)value;
					newTaskID ++;
				}
			}
		}
		

		public override void LoadedCmd_Execute(object parameter)
		{
			this.PageCmd.Execute(@"OPEN");
		}

		public override bool PageCmd_CanExecute(object parameter)
		{
			return true;
		}
		
		public override void PageCmd_Execute(object parameter)
		{
			// The parse ignores case. An unknown name or a null parameter throws, and a non-string
			// parameter fails the cast.
			MB_GradientPageCmd cmd = (MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), (string)parameter, true);
			
			switch(cmd)
			{
					case MB_GradientPageCmd.OPEN:	//打开
					{
						// This check stops a reopened page from starting a second thread.
						if(tPage == null)
						{
							this.PageThreadInit(30);
						}
						mre.Set();
						NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT;
						newTaskID ++;
						this.IsEnabled = true;
						break;
					}
					case MB_GradientPageCmd.CLOSE:	//关闭
					{
						mre.Reset();
						this.IsEnabled = false;
						break;
					}
			}
		}

		public override void PageThread_Proc()
		{
			if( NavigationViewModel.Instance.conn_index != -1 )
			{
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 0 ] = 0x08;
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 1 ] = 0x05;
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 2 ] = NavigationViewModel.Instance.mixButtom.mode;
				// The speed goes low byte first: 1000 (0x03E8) becomes 0xE8, then 0x03.
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 3 ] = (byte)(GradientSpeed);
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 4 ] = (byte)(GradientSpeed>>8);
				// Moves to the next of 512 ring rows; row 511 wraps to 0.
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr ++;
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr %= 512;
			}
		}
	
	}
}
