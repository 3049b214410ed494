/*
 * Reads and writes the breath settings held in NavigationViewModel.Instance.mixButtom.breath
 * (speed, RGB colour and a custom-RGB flag) through a singleton view model that is created on
 * first use. Each setter that stores a change also increments newTaskID. The OPEN page command
 * starts the page thread once with PageThreadInit(30), sets mre, switches
 * NavigationViewModel.MB_Mode to BREATH and enables the page; CLOSE resets mre and disables it.
 * PageThread_Proc copies the speed, the custom flag and the colour into the next row of the
 * connected device's 512-row send buffer.
 */
using System;
using System.Windows.Input;
using RenraDex.Helpers;
using System.Windows.Media;

namespace RenraDex.Keyboard.Pro17 {
	public class MB_BreathViewModel: ViewModelBase
	{
		private static MB_BreathViewModel _Instance;
		/// <summary>
		/// The instance is created on first read, and the setter can replace it. Every property
		/// reads from NavigationViewModel.Instance, so the instance itself holds no settings.
		/// </summary>
		public static MB_BreathViewModel Instance {
			get {
				if (_Instance == null) {
					_Instance = new MB_BreathViewModel();
				}
				return _Instance;
			}
			set {
				_Instance = value;
			}
		}

		/// <summary>
		/// The getter widens the stored ushort to int, and the setter casts back, so out-of-range
		/// values wrap: 70000 is stored as 4464 and -1 as 65535.
		/// </summary>
		public int BreathSpeed
		{
			get
			{
				return NavigationViewModel.Instance.mixButtom.breath.speed1;
			}
			set
			{
				if( NavigationViewModel.Instance.mixButtom.breath.speed1 != value )
				{
					NavigationViewModel.Instance.mixButtom.breath.speed1 = (ushort)value;
					newTaskID ++;
				}
			}
		}
		
		public SolidColorBrush BreathColor {
			get {
				// Each read builds a new brush. Color.FromRgb fixes alpha at 255, so alpha is
				// never stored.
				return new SolidColorBrush( Color.FromRgb( NavigationViewModel.Instance.mixButtom.breath.r,
				                                      NavigationViewModel.Instance.mixButtom.breath.g,
				                                      NavigationViewModel.Instance.mixButtom.breath.b )
				                          );
			}
			set {
				// While IsEnabled is false, assignments are ignored and the stored colour stays as
				// it was.
				if( IsEnabled == false )
				{
					return;
				}
				// Only R, G and B are compared, so a change in alpha alone does nothing.
				if( NavigationViewModel.Instance.mixButtom.breath.r!=value.Color.R
				   || NavigationViewModel.Instance.mixButtom.breath.g!=value.Color.G
				   || NavigationViewModel.Instance.mixButtom.breath.b!=value.Color.B
				  )
				{
					NavigationViewModel.Instance.mixButtom.breath.r=value.Color.R;
					NavigationViewModel.Instance.mixButtom.breath.g=value.Color.G;
					NavigationViewModel.Instance.mixButtom.breath.b=value.Color.B;
					newTaskID ++;
				}
			}
		}
		
		public byte IsCustomRGB
		{
			get {
				return NavigationViewModel.Instance.mixButtom.breath.isCustomRGB;
			}
			// This setter has no equality check, so assigning the same value still increments
			// newTaskID.
			set {
				NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value;
				newTaskID ++;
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
			// The parse ignores case, so "open" also matches. A name outside MB_BreathPageCmd or a
			// null parameter throws, and a non-string parameter fails the cast.
			MB_BreathPageCmd cmd = (MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (string)parameter, true);
			
			switch(cmd)
			{
					case MB_BreathPageCmd.OPEN:	//打开
					{
						// This check stops a reopened page from starting a second page thread.
						if(tPage == null)
						{
							this.PageThreadInit(30);
						}
						mre.Set();
						NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH;
						newTaskID ++;
						this.IsEnabled = true;
						break;
					}
					case MB_BreathPageCmd.CLOSE:	//关闭
					{
						mre.Reset();
						this.IsEnabled = false;
						break;
					}
			}
		}

		public override void PageThread_Proc()
		{
			// A conn_index of -1 means no device is connected, and nothing is queued.
			if( NavigationViewModel.Instance.conn_index != -1 )
			{
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 0 ] = 0x08;
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 1 ] = 0x05;
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 2 ] = 3;
				// The speed is split low byte first into bytes 3 and 4: 300 (0x012C) gives 0x2C,
				// then 0x01.
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 3 ] = (byte)(BreathSpeed);
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 4 ] = (byte)(BreathSpeed>>8);

				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 7 ] = IsCustomRGB;
				// Bytes 8 to 10 carry the stored R, G and B channels, without alpha.
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 8 ] = BreathColor.Color.R;
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 9 ] = BreathColor.Color.G;
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 10 ] = BreathColor.Color.B;
				// Advancing and wrapping modulo 512 treats the buffer as a ring of rows: row 511
				// is followed by row 0.
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr ++;
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr %= 512;
			}
		}
	}
}
