/*
 * MixTop holds a two-dimensional MT_Led array. Each MT_Led keeps an active byte, a mode byte and
 * one a/r/g/b MT_Light for each of normally and breath.
 */
using System;

namespace RenraDex.Keyboard.LT64 {
    public struct MixTop {
        public MT_Led[,] led;
    }

    [System.Serializable]
    public struct MT_Led {
        public byte actived;
        public byte mode;
        public MT_Light normally;
        public MT_Light breath;
    }

    [System.Serializable]
    public struct MT_Light {
        public byte a;
        public byte r;
        public byte g;
        public byte b;
    }
}
