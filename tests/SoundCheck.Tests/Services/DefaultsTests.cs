/*
 * Checks that PersistentApplicationDefaults keeps its values across app restarts that use the same
 * data folder. The test also covers the values returned for missing keys, the initialization flag,
 * how saved trusted addresses are merged, and Clear resetting all of it.
 */
using SoundCheckMono.Common.Android;
using Xunit;

namespace SoundCheck.Tests.Services
{
    [Collection("device")]
    public class DefaultsTests
    {
        const string Mac1 = "00:11:22:33:44:55", Mac2 = "66:77:88:99:AA:BB";

        [Fact]
        public void DefaultsAreKeptInTheSharedPreferencesUntilCleared()
        {
            var folder = AppRun.NewFolder();
            // The first start uses an empty folder, so no keys exist yet.
            AppRun.Start(dataFolder: folder);
            // Missing keys read as -1, false and an empty string.
            Assert.Equal((-1, false, ""), (PersistentApplicationDefaults.GetIntForKey("n"), PersistentApplicationDefaults.GetBoolForKey("b"), PersistentApplicationDefaults.GetStringForKey("s")));
            Assert.True(PersistentApplicationDefaults.AppNotInitialized());

            PersistentApplicationDefaults.SetIntForKey(7, "n");
            PersistentApplicationDefaults.SetBoolForKey(true, "b");
            PersistentApplicationDefaults.SetStringForKey("hi", "s");
            PersistentApplicationDefaults.SaveInitializationSuccessful();
            PersistentApplicationDefaults.SaveTrustedAddresses(new[] { Mac1 });
            // The second save repeats Mac1 and adds Mac2, so the saved list is merged without a
            // duplicate.
            PersistentApplicationDefaults.SaveTrustedAddresses(new[] { Mac2, Mac1 });
            // Restarting on the same folder shows that the values were written to storage.
            AppRun.Start(dataFolder: folder);

            Assert.Equal((7, true, "hi"), (PersistentApplicationDefaults.GetIntForKey("n"), PersistentApplicationDefaults.GetBoolForKey("b"), PersistentApplicationDefaults.GetStringForKey("s")));
            Assert.False(PersistentApplicationDefaults.AppNotInitialized());
            // Mac1 is kept once.
            Assert.Equal(2, PersistentApplicationDefaults.GetStringForKey("TrustedAddresses").Split(Mac1).Length);
            Assert.True(PersistentApplicationDefaults.IsShipDevice(Mac2));
            Assert.False(PersistentApplicationDefaults.IsShipDevice("CC:DD:EE:FF:00:11"));

            // Clear resets the values, the initialization flag and the trusted addresses.
            PersistentApplicationDefaults.Clear();
            Assert.Equal((-1, false), (PersistentApplicationDefaults.GetIntForKey("n"), PersistentApplicationDefaults.GetBoolForKey("b")));
            Assert.True(PersistentApplicationDefaults.AppNotInitialized());
            Assert.False(PersistentApplicationDefaults.IsShipDevice(Mac1));
        }

    }
}
