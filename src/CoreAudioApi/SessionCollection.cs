/*
 * Indexed, counted view over a COM session enumerator that wraps each session it hands out in an
 * AudioSessionControl.
 */
using CoreAudioApi.Interfaces;

namespace CoreAudioApi
{
    public class SessionCollection
    {
        private readonly IAudioSessionEnumerator realEnumerator;

        internal SessionCollection(IAudioSessionEnumerator realEnumerator)
        {
            this.realEnumerator = realEnumerator;
        }

        public AudioSessionControl this[int index]
        {
            get
            {
                IAudioSessionControl session;
                realEnumerator.GetSession(index, out session);
                // Each index access queries the enumerator again and builds a new wrapper, so
                // repeated reads of one index give distinct objects.
                return new AudioSessionControl(session);
            }
        }

        public int Count
        {
            get
            {
                int result;
                realEnumerator.GetCount(out result);
                return result;
            }
        }
    }
}
