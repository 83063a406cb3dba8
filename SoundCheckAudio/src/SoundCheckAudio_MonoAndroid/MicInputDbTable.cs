/*
 * Converts microphone peak sample levels to decibels at 1 kHz using a per-device calibration
 * table. The constructor lowercases the Android manufacturer and model. It takes the first match
 * in this order: the S4 model list, the S3 model list, then the substrings samsung, nexus,
 * motorola and htc, else a default table. ConvertVolumeLevelToDecibels maps a level through the
 * chosen pair of arrays, which correspond index by index.
 */
using System;
using System.Linq;

namespace SoundCheckAudio_MonoAndroid
{
	public class MicInputDbTable
	{
		// Static data from Android measurements of the files used in the app
		float[] decibels_1kHz;
		float[] peakVolumeLevels;
		private static string[] SAMSUNG_S3_MODELS = new string[] { "GT-I9300","GT-I9305","SGH-T999/L","SHV-E210K/L/S","SGH-I747","SGH-N064","SGH-N035","SCH-J021","SCH-R530","SCH-I535","SCH-S960L","SCH-S968C", "GT-I9308", "SCH-I939"};
		private static string[] SAMSUNG_S4_MODELS = new string[] { "SGH-M919","SCH-I545","SPH-L720","SCH-R970","SGH-I337","GT-I9505G" };
		private static string[] SAMSUNG_S5_MODELS = new string[] {  };

		// Returns die-specific values for Samsung devices with the same internal design
		public MicInputDbTable ()
		{
			string device = this.GetManufacturerAndModel ().ToLower ();

			// Model codes are lowercased too, so matching ignores case, and a code counts if it
			// appears anywhere in the device string.
			if (SAMSUNG_S4_MODELS.Any(x => device.Contains(x.ToLower()))) 
			{
				peakVolumeLevels = new float[] {44f, 68f, 178f, 521f, 1349f, 2391f, 4104f, 7407f, 13208f, 21811f, 29350f, 32218f, 32400f, 32550f , 32767f};
				decibels_1kHz = new float[] {30f, 35f, 40f, 45f, 50f , 55f, 60f, 65f, 70f, 75f, 80f, 85f, 90f, 95f, 100f};
			} 
			else if (SAMSUNG_S3_MODELS.Any(x => device.Contains(x.ToLower()))) 
			{
				//1% THD
				peakVolumeLevels = new float[] {351f, 389f, 532f, 806f, 1111f,1867f, 3534f, 5907f, 9125f, 16624f, 30287f, 32767f, 32767f, 32767f , 32767f};
				decibels_1kHz = new float[] {30f, 35f, 40f, 45f, 50f , 55f, 60f, 65f, 70f, 75f, 80f, 85f, 90f, 95f, 100f};
			}
			else if (device.Contains("samsung"))
			{
				//S2 and earlier
				peakVolumeLevels = new float[] {12f, 15f,	39f, 220f, 915f, 1793f, 3172f, 5575f, 9885f, 17967f, 26564f, 32049f, 32150f, 32360f , 32484f};
				decibels_1kHz = new float[] {30f, 35f, 40f, 45f, 50f , 55f, 60f, 65f, 70f, 75f, 80f, 85f, 90f, 95f, 100f};
			}
			else if (device.Contains("nexus"))
			{
				// This table has 16 entries reaching 103 dB, while the others have 15 entries and
				// stop at 100 dB.
				peakVolumeLevels = new float[] {11f, 12f, 16f, 75f, 435f, 1280f, 2291f,4326f,7859f,13563f,23636f,32179f,32409f,32468f,32492f, 32503f};
				decibels_1kHz = new float[] {30f, 35f, 40f, 45f, 50f , 55f, 60f, 65f, 70f, 75f, 80f, 85f, 90f, 95f, 100f, 103f};
			}
			else if (device.Contains("motorola"))
			{
				peakVolumeLevels = new float[] {26f, 37f, 43f, 73f, 122f, 207f, 355f, 626f, 1098f, 1947f, 3475f, 6141f, 10997f, 19721f , 32767f};
				decibels_1kHz = new float[] {30f, 35f, 40f, 45f, 50f , 55f, 60f, 65f, 70f, 75f, 80f, 85f, 90f, 95f, 100f};
			}
			else if (device.Contains("htc"))
			{
				peakVolumeLevels = new float[] {25f, 32f, 44f, 65f, 111f, 192f, 336f, 589f, 1036f, 1838f, 3271f, 5822f, 10313f, 16860f , 32206f};
				decibels_1kHz = new float[] {30f, 35f, 40f, 45f, 50f , 55f, 60f, 65f, 70f, 75f, 80f, 85f, 90f, 95f, 100f};
			}
			else 
			{
				peakVolumeLevels = new float[] {78f, 92f, 142f, 293f, 673f, 1288f, 2299f, 4071f, 7035f, 12291f, 19430f, 23530f, 25290f, 27797f /*86%*/, 32576f};
				decibels_1kHz = new float[] {30f, 35f, 40f, 45f, 50f , 55f, 60f, 65f, 70f, 75f, 80f, 85f, 90f, 95f, 100f};
			}
		}

		public float ConvertVolumeLevelToDecibels(float volumeLevel) 
		{	
			// Lookup the db value for the volume level
			float[] currentDbArray = decibels_1kHz;
	
			int i = 0;
			float lowVolumeLimit = 0;
			float highVolumeLimit = 0;
	
			// Return the table value directly when the volumeLevel matches an entry
			for (int j=0; j< this.peakVolumeLevels.Length; j++) 
			{
				// Levels are truncated before comparing, so 5907.9 matches 5907. With repeated
				// entries such as 32767, the first index wins, giving 85 dB on the S3 table.
				if ((int)volumeLevel == (int)this.peakVolumeLevels[j])
					return currentDbArray[j];
			}

			// The first pair whose upper level exceeds the input brackets it; past the last entry
			// the final pair is used and the result is extrapolated. E.g. S3 level 31000 lies
			// between 30287 and 32767: 80 + 713 * 5 / 2480 = 81.44 dB.
			for (i = 0; i <= peakVolumeLevels.Length - 2; i++)
			{
				lowVolumeLimit = peakVolumeLevels[i];
				highVolumeLimit = peakVolumeLevels[i + 1];
	
				if (highVolumeLimit > volumeLevel)
					break;
			}
	
			if (i > (peakVolumeLevels.Length - 2))
				i = (peakVolumeLevels.Length - 2);
	
			float lowDbLimit = currentDbArray[i];
			float highDbLimit = currentDbArray[i + 1];
	
			float decibels = (volumeLevel - lowVolumeLimit) * (highDbLimit - lowDbLimit) / (highVolumeLimit - lowVolumeLimit) + lowDbLimit;
			
			return decibels;
		}

		private string GetManufacturerAndModel()
		{
			try 
			{
				String manufacturer = Android.OS.Build.Manufacturer;
				String model = Android.OS.Build.Model;

				// A model that already begins with the manufacturer name is returned alone, so the
				// name is not repeated.
				if (model.StartsWith(manufacturer)) 
				{
					return model;
				}

				return manufacturer + " " + model;
			} 
			catch (Exception ex) 
			{				
				// Any failure yields an empty string, which matches no list or substring and so
				// selects the default table.
				return string.Empty;
			}
		}
	}
}
