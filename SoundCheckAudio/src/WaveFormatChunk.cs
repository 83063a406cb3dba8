/*
 * Holds the fmt chunk of a 16-bit mono PCM WAV at the given rate, where FormatTag 1 means PCM; at
 * 44100 Hz, BlockAlign is 2 and AvgBytesPerSec is 88200.
 */
namespace SoundCheckAudio
{
	public class WaveFormatChunk
	{		
		public string ChunkID;
		public uint ChunkSize;
		public ushort FormatTag;
		public ushort Channels;
		public uint SamplesPerSec;
		public uint AvgBytesPerSec;
		public ushort BlockAlign;
		public ushort BitsPerSample;
	
		public WaveFormatChunk(uint systemFrequency)
		{
			ChunkID = "fmt ";
			ChunkSize = 16;
			FormatTag = 1;
			Channels = 1;
			SamplesPerSec = systemFrequency;
			BitsPerSample = 16;
			BlockAlign = (ushort)(Channels * (BitsPerSample / 8));
			AvgBytesPerSec = (uint)((SamplesPerSec * Channels) * (BitsPerSample / 8));			
		}
	}
}
