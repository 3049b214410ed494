/*
 * Exposes a read-only IsPlaying flag whose changes can be raised through INotifyPropertyChanged.
 */
using System.ComponentModel;

namespace RenraDex.Keyboard.Mon65
{
	public interface ISoundPlayer : INotifyPropertyChanged 
	{
		bool IsPlaying { get; }
	}
}
