using System.Collections.Generic;

namespace SoundCheckAudio
{
	public class HeadPhonesDbTable : AudioDbTable
	{
		public HeadPhonesDbTable ()
		{		
			// Shared volume steps; each dB row must have the same length and rise with them.
			volumes = new float[] { 0.0001f, 0.001f, 0.01f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 0.8f, 0.9f, 1f };
			// Equal neighbouring entries such as 73,73 give a zero denominator if a value falls on
			// that span.
			float[] dbCalibrationValuesIndb_For500Hz = new float[] { 3f, 18f, 38f, 58f, 63f, 68f, 73f, 73f, 73f, 78f, 78f, 78f, 80f};
			float[] dbCalibrationValuesIndb_For1000Hz = new float[] { 3f, 18f, 38f, 58f, 63f, 68f, 73f, 73f, 73f, 78f, 78f, 78f, 80f};
			float[] dbCalibrationValuesIndb_For2000Hz = new float[] { 12f, 32f, 52f, 72f, 77f, 82f, 87f, 87f, 87f, 92f, 92f, 92f, 94f};
			float[] dbCalibrationValuesIndb_For4000Hz = new float[] { 9f, 29f, 49f, 69f, 74f, 79f, 84f, 84f, 84f, 89f, 89f, 89f, 91f};

			frequencyTable = new Dictionary<float, float[]>() {
				{500, dbCalibrationValuesIndb_For500Hz}, 
				{1000, dbCalibrationValuesIndb_For1000Hz}, 
				{2000, dbCalibrationValuesIndb_For2000Hz}, 
				{4000, dbCalibrationValuesIndb_For4000Hz}, 
			};			
		}

		public float ConvertDecibelsToVolumeLevel(float value, float frequency)
		{
			// Only the keys 500, 1000, 2000 and 4000 exist; any other frequency throws
			// KeyNotFoundException.
			float[] currentDbArray = frequencyTable[frequency];
			float[] currentVolumesArray = volumes;

			int i = 0;
			float lowDbLimit = 0;
			float highDbLimit = 0;
			
			// Finds the first segment whose upper bound exceeds the value; below the first entry
			// it uses segment 0 and extrapolates.
			for (i = 0; i <= currentDbArray.Length - 2; i++)
			{
				lowDbLimit = currentDbArray[i];
				highDbLimit = currentDbArray[i + 1];

				if (highDbLimit > value)
					break;
			}

			// A value at or above the top reuses the last segment, extrapolating past the maximum.
			if (i > (currentDbArray.Length - 2))
				i = (currentDbArray.Length - 2);

			float lowVolumeLimit = currentVolumesArray[i];
			float highVolumeLimit = currentVolumesArray[i + 1];

			float volume = (value - lowDbLimit) * (highVolumeLimit - lowVolumeLimit) / (highDbLimit - lowDbLimit) + lowVolumeLimit;
			
			return volume;
		}
	}	
}
