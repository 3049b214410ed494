/*
 * Packs the bottom-matrix lighting settings as a mode byte and a pad byte, followed by one
 * settings block per effect. The blocks follow MB_MODE_CMD order from EQ = 1 through HELIX = 23,
 * so mode value N corresponds to the Nth block after nullA. With a sequential layout and Pack = 1,
 * each field's offset is the sum of the sizes before it. Reordering or resizing any block
 * therefore shifts every later offset.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.U98
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct MixButtom
    {
        public byte mode;
        /// <summary>
        /// This byte fills offset 1, so eq starts at offset 2.
        /// </summary>
        public byte nullA;
        public MB_Eq eq;                 //!< EQ 模式
        public MB_Normally normally;     //!< 常亮模式
        public MB_Breath breath;         //!< 呼吸模式
        public MB_Light gradient;          //!< 渐变模式
        public MB_Breath stream;         //!< 流光模式
        public MB_Light star;              //!< 星光模式
        public MB_Breath roll;           //!< 卷动模式
        public MB_Breath ripple;         //!< 水波纹
        public MB_Light wind;              //!< 微风模式
        public MB_Breath wave;           //!< 波浪模式
        public MB_Breath ladder;         //!< 阶梯模式
        public MB_Breath rain;           //!< 雨滴模式
        public MB_Associate associate;   //!< 联动模式
        public MB_Breath cross;          //!< 交错模式
        public MB_Breath bump;           //!< 自定义点
        public MB_Breath wv;             //!< WV模式
        public MB_Breath rotation;       //!< 旋转模式
        public MB_Breath blink;          //!< 闪烁模式
        public MB_Breath donut;          //!< 甜甜圈模式
        public MB_Breath love;           //!< 爱心
        public MB_Breath moba;           //!< MOBA
        public MB_Breath fps;            //!< FPS
        public MB_Breath helix;          //!< 螺旋模式
    };
}
