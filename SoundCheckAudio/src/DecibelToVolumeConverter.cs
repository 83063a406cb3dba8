using System;
using System.Collections.Generic;
using System.Linq;

namespace SoundCheckAudio
{
	//Returns a table lookup of decibel to volume levels
	public static class DecibelToVolumeConverter
	{
		/// <summary>
		/// Keys must stay unique, and at least two entries are needed because the lookup reads the
		/// two nearest keys.
		/// </summary>
		private static IDictionary<float, float> decibelVolumeDictionary;

		static DecibelToVolumeConverter ()
		{
			decibelVolumeDictionary = new Dictionary<float, float>();
			decibelVolumeDictionary.Add(12, 0.0001f);
			decibelVolumeDictionary.Add(32, 0.001f);
			decibelVolumeDictionary.Add(52, 0.010f);
			decibelVolumeDictionary.Add(72, 0.100f);
			decibelVolumeDictionary.Add(77, 0.200f);
			decibelVolumeDictionary.Add(82, 0.300f);
			decibelVolumeDictionary.Add(87, 0.500f);
			decibelVolumeDictionary.Add(92, 0.800f);
			decibelVolumeDictionary.Add(94, 1.000f);
		}

		//Uses linear interpolation to calculate the volume level for a decibel value
		public static float ConvertDecibelsToVolumeLevel(float decibels)
		{
			// Sorting by distance picks the closest table point and the closest one on the value's
			// other side, so values inside 12..94 are interpolated between the points around them;
			// values outside have no point on the other side and are extrapolated from the nearest
			// pair, e.g. 100 dB uses 94 and 92.
			IList<float> orderedKeys = decibelVolumeDictionary.Keys.OrderBy(x => Math.Abs(decibels - x)).ToList();

			float key1 = orderedKeys[0];
			float key2 = orderedKeys.Skip(1).FirstOrDefault(key => (key - decibels) * (key1 - decibels) < 0, orderedKeys[1]);

			float value1 = decibelVolumeDictionary[key1];
			float value2 = decibelVolumeDictionary[key2];

			// An exact hit returns the table value directly and avoids interpolating between
			// equal-distance neighbours.
			if (Math.Abs(decibels - key1) < .01)
				return value1;

			//Linear interpolation: y = (x - x1) * (y2 - y1) / (x2 - x1) + y1

			float volumeLevel = (decibels - key1) * (value2 - value1) / (key2 - key1) + value1;
			return volumeLevel;
		}	
	}
}
