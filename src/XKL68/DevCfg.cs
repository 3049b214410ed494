using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.XKL68
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct DevCfg
	{
		/// <summary>
		/// 16 bytes packed: 8 single bytes, two 16-bit speeds, then four single bytes.
		/// </summary>
		public byte devPlexConfig;                          //!< 功能复用开关
		public byte keyMemNum;                              //!< 按键编程记忆（按键灯光模式）
		public byte bright;                                 //!< 整体亮度
		public byte light_mode;                             //!< 灯模式，用于确定 xkl68 PC 设置工具打开后，选中具体的配置项目
		public byte circleBright;                           //!< 灯圈亮度
		public byte circleSync;                             //!< 按键编程（按键灯光模式）被选中时，灯圈和键帽灯光共享
		public byte multiPlexConfig;                        //!< 多功能复用开关
		public byte keyDelay;                               //!< 按键延时上报时间

		/** 以下模式速度，M2 无效 */
		public ushort meArgbSpeed;                          //!< ARGB速度
		public ushort meSpreadSpeed;                        //!< 渐变速度
		public byte mtBreathSpeed;                          //!< 呼吸速度
		public byte mtGradientSpeed;                        //!< 渐变速度

		public byte multiPlexConfig2;//!< 多功能复用2 开关
		public byte multiPlexConfig3;//!< 多功能复用3 开关
	}
}
