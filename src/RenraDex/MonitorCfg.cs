/*
 * Monitor settings block: a CRC value, then brightness, mode and two spare bytes, then the nested
 * EQ and picture settings. These nested parts are made of byte fields only, twelve and four of
 * them.
 */
namespace RenraDex
{
	public struct monitor_cfg_t
	{
		public uint crc_value;
		public byte bright;
		public byte mode;
		public byte nullA;
		public byte nullB;
		public monitor_eq_cfg_t eq_cfg;
		public pic_cfg_t pic_cfg;
	}

	public struct monitor_eq_cfg_t
	{
		public byte spec_mode;
		public byte spec_speed;
		public byte drop_speed;
		public byte back_mode;
		public byte back_r;
		public byte back_g;
		public byte back_b;
		public byte back_gradient_speed;
		public byte back_stream_speed;
		public byte nullA;
		public byte nullC;
		public byte nullD;
	}

	public struct pic_cfg_t
	{
		public byte is_fixed;
		public byte loop_delay;
		public byte nullC;
		public byte nullD;
	}
}
