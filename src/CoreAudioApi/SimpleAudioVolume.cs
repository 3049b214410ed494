/*
 * Wraps a COM simple-volume interface and exposes master volume and mute as properties. Each
 * property reads or writes through to the interface on every access, and no value is cached here.
 */
using System;
using System.Runtime.InteropServices;
using CoreAudioApi.Interfaces;

namespace CoreAudioApi
{
    public class SimpleAudioVolume
    {
        private readonly ISimpleAudioVolume RealSimpleVolume;

        internal SimpleAudioVolume(ISimpleAudioVolume realSimpleVolume)
        {
            RealSimpleVolume = realSimpleVolume;
        }

        public float MasterVolume
        {
            get
            {
                float level;
                RealSimpleVolume.GetMasterVolume(out level);
                return level;
            }
            set
            {
                // Guid.Empty is passed as the event context, the same for every write made through
                // this class.
                var guid = Guid.Empty;
                RealSimpleVolume.SetMasterVolume(value, ref guid);
            }
        }

        public bool Mute
        {
            get
            {
                bool result;
                RealSimpleVolume.GetMute(out result);
                return result;
            }
            set
            {
                var guid = Guid.Empty;
                RealSimpleVolume.SetMute(value, ref guid);
            }
        }
    }
}
