/*
 * Describes the device configuration block. DEV_INDEX gives the byte offset of each setting in a
 * packet, after a head byte at 0 and a master byte at 1, and DevCfg holds the same settings in
 * memory.
 */
using System.Xml.Serialization;
using System.Security;

namespace RenraDex.Keyboard.GAS68
{
	public enum DEV_INDEX
	{
		PACK_HEAD = 0,
		MASTER = 1,
		DEV_MODE = 2,
		KEY_MEM_NUM = 3,
		BRIGHT = 4,
		LIGHT_MODE = 5,
		MC_BRIGHT = 6,
		MC_IS_SYNC = 7,
		MULTIPLEX_CONFIG = 8,
		KEY_DELAY = 9,
		ME_ARGB_SPEED = 10,
		/// <summary>
		/// The offsets jump by two after each speed because those settings are ushorts:
		/// ME_ARGB_SPEED takes bytes 10 to 11 and ME_SPREAD_SPEED takes bytes 12 to 13.
		/// </summary>
		ME_SPREAD_SPEED = 12,
		MT_BREATH_SPEED = 14,
		MT_GRADIENT_SPEED = 15,
		MULTIPLEX_CONFIG2 = 16,
		G24_CHANNEL = 17,
		FN_MB_MODE = 18,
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
		public byte multiPlexConfig2;
		public byte g24_channel;
	}
}
