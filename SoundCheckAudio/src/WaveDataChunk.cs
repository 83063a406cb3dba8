using System;

namespace SoundCheckAudio
{
	/// <summary>
	/// Sample payload of the WAV image; ChunkSize is filled in by the caller to match AudioBuffer.
	/// </summary>
	public class WaveDataChunk
	{
		public string ChunkID;
		public uint ChunkSize;
		public Int16[] AudioBuffer;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="WaveDataChunk"/> class.
		/// </summary>
		public WaveDataChunk ()
		{
			AudioBuffer = new Int16[0];
			ChunkSize = 0;
			ChunkID = "data";
		}
	}
}
