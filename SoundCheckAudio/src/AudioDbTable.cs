using System.Collections.Generic;

namespace SoundCheckAudio
{
	/// <summary>
	/// Subclasses must assign frequencyTable with dB rows that have the same length as volumes.
	/// </summary>
	public abstract class AudioDbTable
	{
		internal float[] volumes;
		
		internal IDictionary<float, float[]> frequencyTable;

		public AudioDbTable ()
		{			
			volumes = new float[] { 0.0001f, 0.001f, 0.01f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 0.8f, 0.9f, 1f };
		}

		/// <summary>
		/// Piecewise-linear map from dB to volume, e.g. headphones at 2000 Hz and 42 dB: between 32
		/// and 52 it gives 0.001+10*0.009/20 = 0.0055.
		/// </summary>
		public float interpolateValue(float value, float frequency) 
		{
			float[] currentDbArray = frequencyTable[frequency];
			float[] currentVolumesArray = volumes;
		
			int i = 0;
			float lowDbLimit = 0;
			float highDbLimit = 0;

			// Stops at the first entry above the value; repeated dB entries make that segment's
			// divisor zero.
			for (i = 0; i <= currentDbArray.Length - 2; i++)
			{
				lowDbLimit = currentDbArray[i];
				highDbLimit = currentDbArray[i + 1];
			
				if (highDbLimit > value)
					break;
			}
		
			// Values beyond the table use the last segment, so results can exceed 1.
			if (i > (currentDbArray.Length - 2))
				i = (currentDbArray.Length - 2);
		
			float lowVolumeLimit = currentVolumesArray[i];
			float highVolumeLimit = currentVolumesArray[i + 1];

			float expectedVolumeLevel = (value - lowDbLimit) 
				* (highVolumeLimit - lowVolumeLimit) 
				/ (highDbLimit - lowDbLimit) + lowVolumeLimit;
		
			return expectedVolumeLevel;
		}

		/// <summary>
		/// For a particular frequency, the minimum dBLevel that can be played as a tone from this device.
		/// </summary>
		public int minDBLevelForFrequency(int frequency)
		{		
			// Returns null for frequencies that are not in the table, and indexing it then throws
			// NullReferenceException.
			float[] decibels = decibelsForFrequency(frequency);
			return (int)decibels[0];
		}
		/// <summary>
		/// For a particular frequency, the maximum dBLevel that can be played as a tone from this device.
		/// </summary>        
		public int maxDBLevelForFrequency(int frequency)
		{		
			float[] decibels = decibelsForFrequency(frequency);        
			// The table's last entry, e.g. 94 for headphones at 2000 Hz.
			return (int)decibels[decibels.Length - 1];
		}
		/// <summary>
		/// For a particular frequency, the volume level that should be set to produce a tone at a particular dBLevel.
		/// </summary>
		
		public float volumeLevelForDBLevel(int dBLevel, int frequency)
		{	
			return interpolateValue(dBLevel, frequency);
		}

		private bool isValidDBLevel(int dBLevel, int frequency)
		{	
			return dBLevel >= minDBLevelForFrequency(frequency) && dBLevel <= maxDBLevelForFrequency(frequency);
		}

		/// <summary>
		/// Unlike interpolateValue, a missing key yields null instead of throwing.
		/// </summary>
		private float[] decibelsForFrequency(int frequency)
		{
			float[] outValue = null;
			frequencyTable.TryGetValue(frequency, out outValue);
			
			return outValue;
		}

		private float[] volumesForFrequency(int frequency)
		{
			return null;
		}
	}	
}
