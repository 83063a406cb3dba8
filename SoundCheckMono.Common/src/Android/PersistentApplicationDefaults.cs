/*
 * Stores app settings in one private Android shared-preferences file, with typed get and set calls
 * by key, a first-run flag and a list of trusted device addresses. Every write opens a new editor
 * on that file and calls Commit, so the value is on disk when the call returns. Reads fall back to
 * -1, false or an empty string when a key is missing.
 */
using System;

using Android.Content;
using System.Collections.Generic;

namespace SoundCheckMono.Common.Android
{
	public static class PersistentApplicationDefaults
	{
		public const string PREFS_KEY = "com.zenrovio.xfprefs";
		private static readonly string INITIALIZED = "AppInitialized";
		private static readonly string TRUSTEDADDRESSES = "TrustedAddresses";

		public static void SetIntForKey (int value, string key)
		{
			using (var prefs = GetSharedPrefsEditor ()) {
				prefs.PutInt (key, value);
				prefs.Commit ();
			}
		}

		public static int GetIntForKey (string key)
		{
			// Returns -1 for a missing key, so a stored -1 cannot be told apart from no value.
			return GetSharedPrefs ().GetInt (key, -1);
		}

		public static void SetBoolForKey (bool value, string key)
		{
			using (var prefs = GetSharedPrefsEditor ()) {
				prefs.PutBoolean (key, value);
				prefs.Commit ();
			}
		}

		public static bool GetBoolForKey (string key)
		{
			return GetSharedPrefs ().GetBoolean (key, false);
		}

		public static void SetStringForKey (string value, string key)
		{
			using (var prefs = GetSharedPrefsEditor ()) {
				prefs.PutString (key, value);
				prefs.Commit ();
			}
		}

		public static string GetStringForKey (string key)
		{
			return GetSharedPrefs ().GetString (key, string.Empty);
		}

		private static ISharedPreferences GetSharedPrefs ()
		{
			return global::Android.App.Application.Context
				.GetSharedPreferences (PREFS_KEY, FileCreationMode.Private);
		}

		private static ISharedPreferencesEditor GetSharedPrefsEditor ()
		{
			return GetSharedPrefs ().Edit ();
		}

		public static bool AppNotInitialized ()
		{
			return !GetSharedPrefs ().GetBoolean (INITIALIZED, false);
		}

		public static void SaveInitializationSuccessful ()
		{
			var prefs = GetSharedPrefsEditor ();
			prefs.PutBoolean (INITIALIZED, true);
			prefs.Commit ();
		}

		public static void SaveTrustedAddresses (IEnumerable<string> devicesAddresses)
		{
			if (devicesAddresses == null) {
				return;
			}
			var prefs = GetSharedPrefsEditor ();
			// Addresses are appended to one string with no separator, and an address is skipped
			// when the stored text already contains it, so saving the same list twice changes
			// nothing.
			string existingAddresses = GetSharedPrefs ().GetString (TRUSTEDADDRESSES, string.Empty);
			foreach (string address in devicesAddresses) {
				if (!existingAddresses.Contains (address)) {
					existingAddresses += address;
				}
			}
			prefs.PutString (TRUSTEDADDRESSES, existingAddresses);
			prefs.Commit ();
		}

		public static bool IsShipDevice (string deviceAddress)
		{
			if (deviceAddress == null) {
				return false;
			}
			string addresses = GetSharedPrefs ().GetString (TRUSTEDADDRESSES, string.Empty);
			// Matches by substring on the concatenated string; a null address returns false before
			// any read.
			return addresses.Contains (deviceAddress);
		}

		public static void Clear ()
		{
			using (var prefs = GetSharedPrefsEditor ()) {
				prefs.Clear ();
				prefs.Commit ();
			}
		}
	
	}
}
