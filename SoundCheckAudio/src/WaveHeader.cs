namespace SoundCheckAudio
{
	/// <summary>
	/// First of the three header blocks written by FMODAudioPlayer.GetBuffer, which emits these
	/// fields in declaration order.
	/// </summary>
	public class WaveHeader
	{		
		public string GroupID;				// RIFF
		public uint FileLength;				// total file length minus 8, which is taken up by RIFF
		public string RiffType;				// always WAVE
	
		/// <summary>
		/// Initializes a new instance of the <see cref="WaveHeader"/> class.
		/// </summary>
		public WaveHeader ()
		{
			FileLength = 0;
			GroupID = "RIFF";
			RiffType = "WAVE";
		}
	}	
}
