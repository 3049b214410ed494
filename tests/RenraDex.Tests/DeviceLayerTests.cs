using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using USBLib;
using Xunit;

namespace RenraDex.Tests
{
	// The device layer without a device: UsbDevice's send rings and FastConn's association polling. (UsbDevice's receive
	// routing names System.Windows.MessageBox in each read callback, so it can't run under Mono.)
	public class DeviceLayerTests
	{
		[Fact]
		public void QueuedCommandWrapsAtTheEndOfTheRing()
		{
			UsbDevice dev = (UsbDevice)FormatterServices.GetUninitializedObject(typeof(UsbDevice));
			dev.sendBuf.data = new byte[UsbDevice.HID_BUF_LENGTH, 20];
			dev.sendBuf.writeAddr = UsbDevice.HID_BUF_LENGTH - 1;

			dev.HOOK_OP_CMD();

			Assert.Equal(0, dev.sendBuf.writeAddr);
			Assert.Equal(8, dev.sendBuf.data[UsbDevice.HID_BUF_LENGTH - 1, 0]);
			Assert.Equal(0xE1, dev.sendBuf.data[UsbDevice.HID_BUF_LENGTH - 1, 1]);
		}

		// Runs the association poll of a keyboard in association mode until it has queued one row.
		static byte[] FirstAssociationRow(string program, byte mode, bool trigger)
		{
			UsbDevice dev = (UsbDevice)FormatterServices.GetUninitializedObject(typeof(UsbDevice));
			dev.associateBuf.data = new byte[UsbDevice.ASSOCIATE_BUF_LENGTH, 20];
			FastConn fc = new FastConn("kb");
			fc.hidDev = dev;
			fc.is_mb_actived = 1;
			fc.mb_mode = MixButtomAssociate.MODE;
			fc.is_asso_mode_trig = trigger;
			var entry = new MixButtomAssociate(0, program, program, mode);
			entry.Mode = mode;
			fc.associateIO.list = new ObservableCollection<MixButtomAssociate> { entry };

			// Under Mono, a process that exits while the poll reads its name ends the poll thread: start it again then.
			for (int attempt = 0; attempt < 5 && dev.associateBuf.writeAddr == 0; attempt++)
			{
				fc.AssociateDetectInit(0);
				((Thread)typeof(FastConn).GetField("myThread", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(fc)).IsBackground = true;
				for (int i = 0; i < 500 && dev.associateBuf.writeAddr == 0; i++) Thread.Sleep(10);
			}

			Assert.Equal(1, dev.associateBuf.writeAddr);
			Assert.Equal(dev.associateBuf.data[0, 3], fc.CurAssoMode);
			return new[] { dev.associateBuf.data[0, 0], dev.associateBuf.data[0, 1], dev.associateBuf.data[0, 2], dev.associateBuf.data[0, 3] };
		}

		[Fact]
		public void RunningListedProgramForcesItsModeOnATrigger()
		{
			byte[] row = FirstAssociationRow(Process.GetCurrentProcess().ProcessName, 5, true);

			Assert.Equal(new byte[] { 0x08, 0xAB, 1, 5 }, row);
		}

		[Fact]
		public void NoListedProgramRunningFallsBackToModeZero()
		{
			byte[] row = FirstAssociationRow("no-such-program-here", 5, false);

			Assert.Equal(new byte[] { 0x08, 0xAB, 0, 0 }, row);
		}
	}
}
