/*
 * Exposes a read-only IsPlaying flag, with changes reported through INotifyPropertyChanged.
 */
using System.ComponentModel;

namespace RenraDex.Keyboard.SK68
{
    public interface ISoundPlayer : INotifyPropertyChanged
    {
        bool IsPlaying { get; }
    }
}
