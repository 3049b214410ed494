/*
 * Exposes a read-only IsPlaying flag alongside property-change notification.
 */
using System.ComponentModel;

namespace RenraDex.Keyboard.Pro64
{
    public interface ISoundPlayer : INotifyPropertyChanged
    {

        bool IsPlaying { get; }

    }

}
