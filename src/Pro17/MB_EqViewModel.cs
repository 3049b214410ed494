/*
 * Binds the EQ settings in NavigationViewModel.Instance.mixButtom.eq to a singleton view model
 * that is created on first use. These settings are two modes, two speeds, a main gain and six band
 * gains. Setters that change a stored value increment newTaskID. While a connection exists, the
 * speed and gain setters also mirror the value into the current fastConnList entry. OPEN starts
 * the page thread once, sets mre, switches MB_Mode to EQ and enables the page, and
 * UnloadedCmd_Execute resets mre. PageThread_Proc packs every setting into the next row of the
 * connected device's 512-row send buffer, and EQ_EXT_RESET restores default speeds and band gains.
 */
using System;
using System.Windows.Input;
using RenraDex.Helpers;
using System.Threading;

namespace RenraDex.Keyboard.Pro17 {
	public class MB_EqViewModel: ViewModelBase
	{
		private static MB_EqViewModel _Instance;
		/// <summary>
		/// The instance is created on first read, and the setter lets another instance replace it.
		/// The settings live in NavigationViewModel.Instance, not in this object.
		/// </summary>
		public static MB_EqViewModel Instance {
			get {
				if (_Instance == null) {
					_Instance = new MB_EqViewModel();
				}
				return _Instance;
			}
			set {
				_Instance = value;
			}
		}

		public MB_EqViewModel()
		{
		}
		/// <summary>
		/// This byte is sent as byte 7 of each queued row, and EqButtomMode as byte 8.
		/// </summary>
		public byte EqMode
		{
			get {
				return NavigationViewModel.Instance.mixButtom.eq.mode;
			}
			set {
				if( NavigationViewModel.Instance.mixButtom.eq.mode != value )
				{
					NavigationViewModel.Instance.mixButtom.eq.mode = value;
					newTaskID ++;
				}
			}
		}

		public byte EqButtomMode
		{
			get {
				return NavigationViewModel.Instance.mixButtom.eq.buttomMode;
			}
			set {
				if( NavigationViewModel.Instance.mixButtom.eq.buttomMode != value )
				{
					NavigationViewModel.Instance.mixButtom.eq.buttomMode = value;
					newTaskID ++;
				}
			}
		}

		/// <summary>
		/// The mirror to fastConnList runs whether or not the eq value changed. A repeated
		/// assignment therefore also brings the connection's copy back in line.
		/// </summary>
		public UInt16 StreamSpeed
		{
			get {
				return NavigationViewModel.Instance.mixButtom.eq.stream_speed;
			}
			set {
				if( NavigationViewModel.Instance.mixButtom.eq.stream_speed != value )
				{
					NavigationViewModel.Instance.mixButtom.eq.stream_speed = value;
					newTaskID ++;
				}
				// When conn_index is -1 this step is skipped, and only the eq copy is updated.
				if( NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].eq_stream_speed != value )
				{
					NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].eq_stream_speed = value;
				}
			}
		}

		/// <summary>
		/// The value is mirrored into the connection's eq_spec_style field, which DefaultEq also
		/// writes with the spec speed default.
		/// </summary>
		public UInt16 SpecSpeed
		{
			get {
				return NavigationViewModel.Instance.mixButtom.eq.spec_speed;
			}
			set {
				if( NavigationViewModel.Instance.mixButtom.eq.spec_speed != value )
				{
					NavigationViewModel.Instance.mixButtom.eq.spec_speed = value;
					newTaskID ++;
				}
				if( NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].eq_spec_style != value )
				{
					NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].eq_spec_style = value;
				}
			}
		}

		/// <summary>
		/// The gain is signed. PageThread_Proc casts it to byte, so -10 is sent as 246 (0xF6).
		/// </summary>
		public SByte MainGain
		{
			get {
				return NavigationViewModel.Instance.mixButtom.eq.main_gain;
			}
			set {
				if( NavigationViewModel.Instance.mixButtom.eq.main_gain != value )
				{
					NavigationViewModel.Instance.mixButtom.eq.main_gain = value;
					newTaskID ++;
				}
				if( NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].main_gain != value )
				{
					NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].main_gain = value;
				}
			}
		}
		/// <summary>
		/// SpecGain1 to SpecGain6 follow the same pattern, mirroring in order to spec_gain[0]
		/// through spec_gain[5] of the connection.
		/// </summary>
		public SByte SpecGain1
		{
			get {
				return NavigationViewModel.Instance.mixButtom.eq.spec_gain1;
			}
			set {
				if( NavigationViewModel.Instance.mixButtom.eq.spec_gain1 != value )
				{
					NavigationViewModel.Instance.mixButtom.eq.spec_gain1 = value;
					newTaskID ++;
				}
				if( NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].spec_gain[0] != value )
				{
					NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].spec_gain[0] = value;
				}
			}
		}
		public SByte SpecGain2
		{
			get {
				return NavigationViewModel.Instance.mixButtom.eq.spec_gain2;
			}
			set {
				if( NavigationViewModel.Instance.mixButtom.eq.spec_gain2 != value )
				{
					NavigationViewModel.Instance.mixButtom.eq.spec_gain2 = value;
					newTaskID ++;
				}
				if( NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].spec_gain[1] != value )
				{
					NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].spec_gain[1] = value;
				}
			}
		}
		public SByte SpecGain3
		{
			get {
				return NavigationViewModel.Instance.mixButtom.eq.spec_gain3;
			}
			set {
				if( NavigationViewModel.Instance.mixButtom.eq.spec_gain3 != value )
				{
					NavigationViewModel.Instance.mixButtom.eq.spec_gain3 = value;
					newTaskID ++;
				}
				if( NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].spec_gain[2] != value )
				{
					NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].spec_gain[2] = value;
				}
			}
		}
		public SByte SpecGain4
		{
			get {
				return NavigationViewModel.Instance.mixButtom.eq.spec_gain4;
			}
			set {
				if( NavigationViewModel.Instance.mixButtom.eq.spec_gain4 != value )
				{
					NavigationViewModel.Instance.mixButtom.eq.spec_gain4 = value;
					newTaskID ++;
				}
				if( NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].spec_gain[3] != value )
				{
					NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].spec_gain[3] = value;
				}
			}
		}
		public SByte SpecGain5
		{
			get {
				return NavigationViewModel.Instance.mixButtom.eq.spec_gain5;
			}
			set {
				if( NavigationViewModel.Instance.mixButtom.eq.spec_gain5 != value )
				{
					NavigationViewModel.Instance.mixButtom.eq.spec_gain5 = value;
					newTaskID ++;
				}
				if( NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].spec_gain[4] != value )
				{
					NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].spec_gain[4] = value;
				}
			}
		}
		public SByte SpecGain6
		{
			get {
				return NavigationViewModel.Instance.mixButtom.eq.spec_gain6;
			}
			set {
				if( NavigationViewModel.Instance.mixButtom.eq.spec_gain6 != value )
				{
					NavigationViewModel.Instance.mixButtom.eq.spec_gain6 = value;
					newTaskID ++;
				}
				if( NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].spec_gain[5] != value )
				{
					NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].spec_gain[5] = value;
				}
			}
		}

		public override void LoadedCmd_Execute(object parameter)
		{
			this.PageCmd.Execute(@"OPEN");
		}

		/// <summary>
		/// mre is reset here on unload rather than in CLOSE, and this is what pairs with the
		/// mre.Set call in OPEN.
		/// </summary>
		public override void UnloadedCmd_Execute(object parameter)
		{
			mre.Reset();
		}

		public override void PageCmd_Execute(object parameter)
		{
			// The parse ignores case. An unknown name or a null parameter throws, and a non-string
			// parameter fails the cast.
			MB_EqPageCmd cmd = (MB_EqPageCmd)Enum.Parse(typeof(MB_EqPageCmd), (string)parameter, true);
			
			switch(cmd)
			{
					case MB_EqPageCmd.OPEN:	//打开
					{
						if(tPage == null)
						{
							this.PageThreadInit(30);
						}
						mre.Set();
						NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.EQ;
						newTaskID ++;
						this.IsEnabled = true;
						break;
					}
					case MB_EqPageCmd.SET_RECORD_DEVICE:
					{
						try
						{
							// This launches cmd, which runs rundll32 to open the mmsys.cpl control
							// panel applet. The page does not wait for it to finish.
							System.Diagnostics.Process.Start( new System.Diagnostics.ProcessStartInfo(
								"cmd", @"/c rundll32 shell32.dll,Control_RunDLL mmsys.cpl,,2" ) );
						}
						catch
						{
							// Any exception from Process.Start is caught here and reported in a
							// message box instead.
							System.Windows.MessageBox.Show("没有找到Windows播放设备调整程序");
						} 
						break;
					}
					case MB_EqPageCmd.CLOSE:	//关闭
					{
						// CLOSE only disables the page; mre stays set until UnloadedCmd_Execute
						// resets it.
						this.IsEnabled = false;
						break;
					}
					case MB_EqPageCmd.EQ_EXT_RESET:
					{
						// DefaultEq changes nothing when no device is connected.
						DefaultEq();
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
				// Byte 2 carries mixButtom.mode, whereas the breath page writes a fixed value
				// there.
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 2 ] = NavigationViewModel.Instance.mixButtom.mode;
				// The bytes are filled out of index order, but only the finished row matters. Its
				// layout is: 0-2 header and mode, 3-4 stream speed, 5-6 spec speed, 7-8 the two
				// modes, 9 main gain, 10-15 band gains.
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 7 ] = EqMode;
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 8 ] = EqButtomMode;
				// The 16-bit speeds go low byte first: the default 12000 (0x2EE0) becomes 0xE0,
				// then 0x2E.
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 3 ] = (byte)(StreamSpeed);
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 4 ] = (byte)(StreamSpeed>>8);
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 5 ] = (byte)(SpecSpeed);
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 6 ] = (byte)(SpecSpeed>>8);

				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 9 ] = (byte)(MainGain);
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 10 ] = (byte)(SpecGain1);
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 11 ] = (byte)(SpecGain2);
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 12 ] = (byte)(SpecGain3);
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 13 ] = (byte)(SpecGain4);
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 14 ] = (byte)(SpecGain5);
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr, 15 ] = (byte)(SpecGain6);
				// The write position wraps at 512, so it cycles through a ring of rows.
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr ++;
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].hidDev.sendBuf.writeAddr %= 512;
			}
		}
		
		/// <summary>
		/// Resets the stream speed, the spec speed and the six band gains, in both the eq settings
		/// and the connection copy. EqMode, EqButtomMode and MainGain keep their values.
		/// </summary>
		private void DefaultEq()
		{
			if( NavigationViewModel.Instance.conn_index != -1 )
			{
				// The fields are written directly rather than through the setters, so newTaskID
				// rises once for the whole reset instead of once per field.
				NavigationViewModel.Instance.mixButtom.eq.stream_speed = 12000;
				NavigationViewModel.Instance.mixButtom.eq.spec_speed   = 1500;
				NavigationViewModel.Instance.mixButtom.eq.spec_gain1   = -10;
				NavigationViewModel.Instance.mixButtom.eq.spec_gain2   = 0;
				NavigationViewModel.Instance.mixButtom.eq.spec_gain3   = 0;
				NavigationViewModel.Instance.mixButtom.eq.spec_gain4   = 0;
				NavigationViewModel.Instance.mixButtom.eq.spec_gain5   = 0;
				NavigationViewModel.Instance.mixButtom.eq.spec_gain6   = 0;

				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].eq_stream_speed = 12000;
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].eq_spec_style   = 1500;
				// The band gains are copied from the eq fields just set, so on the connection band
				// 1 also becomes -10 and bands 2 to 6 become 0.
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].spec_gain[0]      = NavigationViewModel.Instance.mixButtom.eq.spec_gain1;
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].spec_gain[1]      = NavigationViewModel.Instance.mixButtom.eq.spec_gain2;
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].spec_gain[2]      = NavigationViewModel.Instance.mixButtom.eq.spec_gain3;
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].spec_gain[3]      = NavigationViewModel.Instance.mixButtom.eq.spec_gain4;
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].spec_gain[4]      = NavigationViewModel.Instance.mixButtom.eq.spec_gain5;
				NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index ].spec_gain[5]      = NavigationViewModel.Instance.mixButtom.eq.spec_gain6;
				newTaskID ++;

				// Because the setters were bypassed, each changed property is announced by hand so
				// bound controls refresh. MainGain is not announced because it did not change.
				this.NotifyPropertyChanged( "StreamSpeed" );
				this.NotifyPropertyChanged( "SpecSpeed" );
				this.NotifyPropertyChanged( "SpecGain1" );
				this.NotifyPropertyChanged( "SpecGain2" );
				this.NotifyPropertyChanged( "SpecGain3" );
				this.NotifyPropertyChanged( "SpecGain4" );
				this.NotifyPropertyChanged( "SpecGain5" );
				this.NotifyPropertyChanged( "SpecGain6" );
			}
		}
		
		
		private string _test;
		/// <summary>
		/// A change notification is raised on every assignment, even when the value is unchanged.
		/// </summary>
		public string TTTT {
			get {
				return _test;
			}
			set {
				_test = value;
				this.NotifyPropertyChanged( @"TTTT" );
			}
		}

		
		/// <summary>
		/// Starts a new foreground thread running WorkingProc.
		/// </summary>
		private void ThreadWork()
		{
			Thread thread = new Thread( WorkingProc );
			
			thread.Start();
		}
		
		private void WorkingProc()
		{
			// The loop has no exit condition. It copies CommonMusic.Instance.TestValue into TTTT
			// about every millisecond, raising a notification each time.
			while(true)
			{
				TTTT = CommonMusic.Instance.TestValue;
				Thread.Sleep(1);
			}
		}

	}
}
