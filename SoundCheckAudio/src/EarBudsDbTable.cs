/*
 * Calibration table for ear buds: for 500, 1000, 2000 and 4000 Hz it lists the dB level at each of
 * the thirteen volume steps. ConvertDecibelsToVolumeLevel interpolates between these steps with
 * the same search as the base class's interpolateValue.
 */
using System.Collections.Generic;

namespace SoundCheckAudio
{
	public class EarBudsDbTable : AudioDbTable
	{
		public EarBudsDbTable ()
		{
			volumes = new float[] { 0.0001f, 0.001f, 0.01f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 0.8f, 0.9f, 1f };
			float[] dbCalibrationValuesIndb_For500Hz = new float[] { 10f, 30f, 50f, 70f, 75f, 80f, 85f, 85f, 85f, 90f, 90f, 90f, 92f};
			float[] dbCalibrationValuesIndb_For1000Hz = new float[] { 10f, 30f, 50f, 70f, 75f, 80f, 85f, 85f, 85f, 90f, 90f, 90f, 92f};
			float[] dbCalibrationValuesIndb_For2000Hz = new float[] { 13f, 33f, 53f, 73f, 78f, 83f, 88f, 88f, 88f, 93f, 93f, 93f, 95f};
			float[] dbCalibrationValuesIndb_For4000Hz = new float[] { 20f, 40f, 60f, 80f, 85f, 90f, 95f, 95f, 95f, 100f, 100f, 100f, 102f};

			frequencyTable = new Dictionary<float, float[]>() {
				{500, dbCalibrationValuesIndb_For500Hz}, 
				{1000, dbCalibrationValuesIndb_For1000Hz}, 
				{2000, dbCalibrationValuesIndb_For2000Hz}, 
				{4000, dbCalibrationValuesIndb_For4000Hz}, 
			};			
		}

		public float ConvertDecibelsToVolumeLevel(float value, float frequency)
		{
			// Frequencies other than the four keys throw KeyNotFoundException from the indexer.
			float[] currentDbArray = frequencyTable[frequency];
			float[] currentVolumesArray = volumes;

			int i = 0;
			float lowDbLimit = 0;
			float highDbLimit = 0;
			
			for (i = 0; i <= currentDbArray.Length - 2; i++)
			{
				lowDbLimit = currentDbArray[i];
				highDbLimit = currentDbArray[i + 1];

				// A pair matches only when its upper value exceeds the input, so repeated dB
				// entries are passed over. E.g. 1000 Hz at 60 dB stops at 50..70 and gives 0.01 +
				// 10 * 0.09 / 20 = 0.055. 95 dB runs past the end, uses 90..92 and extrapolates to
				// 1.15.
				if (highDbLimit > value)
					break;
			}

			if (i > (currentDbArray.Length - 2))
				i = (currentDbArray.Length - 2);

			float lowVolumeLimit = currentVolumesArray[i];
			float highVolumeLimit = currentVolumesArray[i + 1];

			float volume = (value - lowDbLimit) * (highVolumeLimit - lowVolumeLimit) / (highDbLimit - lowDbLimit) + lowVolumeLimit;
			
			return volume;
		}
	}
}
