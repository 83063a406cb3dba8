/*
 * Checks two Android location helpers: converting between DateTime and epoch-millisecond longs,
 * and deciding whether a location lies inside a CircularGeoRegion. The date test pins epoch zero,
 * the Local kind of converted values, one exact millisecond count and a round trip. The geofence
 * test probes points just inside and just outside a 1000 m circle.
 */
using System;
using SoundCheckMono.Common;
using Xunit;
using Zenrovio.Location.Android;

namespace SoundCheck.Tests.Logic
{
    public class AndroidDateUtilsTests
    {
        [Fact]
        public void AndroidDatesAreUtcEpochMillisecondsAndRoundTrip()
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // The 5000 extra ticks are half a millisecond, finer than a millisecond count can
            // hold, so the round-trip check expects the time without them.
            var local = new DateTime(2024, 3, 7, 10, 30, 15, 250, DateTimeKind.Local).AddTicks(5000);

            // FromAndroidDate hands back local time, so it is converted to UTC before it is
            // compared with the epoch.
            Assert.Equal(epoch, AndroidDateUtils.FromAndroidDate(0).ToUniversalTime());
            Assert.Equal(DateTimeKind.Local, AndroidDateUtils.FromAndroidDate(0).Kind);
            Assert.Equal(1709807415250, AndroidDateUtils.ToAndroidDate(new DateTime(2024, 3, 7, 10, 30, 15, 250, DateTimeKind.Utc)));
            Assert.Equal(local.AddTicks(-5000), AndroidDateUtils.FromAndroidDate(AndroidDateUtils.ToAndroidDate(local)));
        }
    }

    /// <summary>
    /// Tests in the same xUnit collection never run in parallel with each other; this one builds
    /// Android Location objects.
    /// </summary>
    [Collection("device")]
    public class AndroidGeofenceHelpersTests
    {
        [Fact]
        public void CoordinateIsInsideWithinTheRegionsRadiusInWholeMetres()
        {
            var region = new CircularGeoRegion(0, 0, 1000);
            bool Inside(double lat, double lon) => AndroidGeofenceHelpers.IsCoordinateInsideRegion(
                new global::Android.Locations.Location("gps") { Latitude = lat, Longitude = lon }, region);

            Assert.True(Inside(0, 0));
            // 1000.09 m north, truncated to 1000 m.
            Assert.True(Inside(0.008984, 0));
            // 0.009 degrees north or west falls outside, so the edge of the circle lies between
            // 0.008984 and 0.009 degrees.
            Assert.False(Inside(0.009, 0));
            Assert.False(Inside(0, -0.009));
        }
    }
}
