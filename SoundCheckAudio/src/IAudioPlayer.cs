/*
 * Handle-based playback: LoadSound returns a sound handle, and Play returns a channel handle used
 * by Pause, Unpause and Stop.
 */
namespace SoundCheckAudio
{
	public interface IAudioPlayer
	{	
		void Initialize();
		uint LoadSound(string fileName);
		uint Play(uint soundHandle);
		void Pause(uint channelHandle);
		void Unpause(uint channelHandle);
		void Stop(uint channelHandle);
	}
}
