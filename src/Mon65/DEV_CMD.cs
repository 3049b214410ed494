/*
 * Maps the device-configuration packet: DEV_INDEX gives the byte offsets, and DevCfg holds the
 * same settings in the same order, from devMode at offset 2 to mtGradientSpeed at 15. The two
 * ushort fields, meArgbSpeed and meSpreadSpeed, match the two-byte gaps at 10 and 12.
 */
using System.Threading;
using System.IO.Ports;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics.Tracing;
using System.Windows.Forms;
using Timer = System.Threading.Timer;
using System.IO.Pipes;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using Microsoft.Win32;
using RenraDex.Keyboard.Mon65;

namespace RenraDex.Keyboard.Mon65
{
	public enum DEV_INDEX : int
	{
	    PACK_HEAD = 0,
	    MASTER,
	    DEV_MODE,
	    KEY_MEM_NUM,
	    BRIGHT,
	    LIGHT_MODE,
	    MC_BRIGHT,
		MC_IS_SYNC,
	    MULTIPLEX_CONFIG,
	    KEY_DELAY,
	    ME_ARGB_SPEED,
	    ME_SPREAD_SPEED = 12,
	    MT_BREATH_SPEED = 14,
	    MT_GRADIENT_SPEED,
	    /// <summary>
	    /// FN_MB_MODE at 17 and FN_MC_MODE at 19 each leave a skipped byte before them.
	    /// </summary>
	    FN_MB_MODE = 17,
	    FN_MC_MODE = 19,
	}

	public struct DevCfg
	{
		public byte devMode;
	    public byte keyMemNum;
	    public byte bright;
	    public byte light_mode;
		public byte circleBright;
		public byte circleSync;
	    public byte multiPlexConfig;
	    public byte keyDelay;
	    public ushort meArgbSpeed;
	    public ushort meSpreadSpeed;
	    public byte mtBreathSpeed;
	    public byte mtGradientSpeed;
		public byte syncActiveMode;
		public byte nullA;
	}
}
