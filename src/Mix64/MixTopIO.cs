/*
 * Holds a uid and a two-dimensional LED table, which the constructor leaves null.
 */
using System;


namespace RenraDex.Keyboard.Mix64
{
    [Serializable]
    public class MixTopIO
    {
        public uint uid;
        public MT_Led[,] led;

        /// <summary>
        /// 不要删除此构造方法！
        /// </summary>
        public MixTopIO() { }
    }
}
