/*
 * Location tests on the device host. Positions are set at start through AppRun.Start settings and
 * changed later with Device.Set("location", "lat,lon"). They cover stadium detection, location
 * fixes and the time-out, geofence events and their confirmations, activity detection filtered by
 * confidence, and missing Play services. Providers and listeners are created and disposed on the
 * main thread. Lists filled by listener events are read back through Device.Main.Run, while the
 * fix and error callbacks collect into concurrent queues. Each test ends by disposing the
 * providers it made.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SoundCheckMono.Common;
using StandIn;
using Xunit;
using Zenrovio.Location.Android;

namespace SoundCheck.Tests.Services
{
    [Collection("device")]
    public class LocationTests
    {
        [Fact]
        public void StadiumDetectorReportsTheStadiumTheDeviceIsInThenNone()
        {
            // The device starts at a point the detector should map to the expected stadium.
            AppRun.Start(s => { s.Latitude = 44.97656; s.Longitude = -93.224528; });
            var seen = new List<Stadium>();
            var detector = Device.Main.Run(() =>
            {
                var d = new StadiumDetector(new GeoLocationCoordinator(Host.Top.Activity));
                d.StadiumEntered += (s, e) => seen.Add(e.Stadium);
                return d;
            });
            // StartMonitoring returns true once monitoring has begun.
            Assert.True(Device.Main.Run(detector.StartMonitoring));
            AppRun.WaitFor(() => seen.Count > 0, "a stadium");
            Assert.Equal(Stadium.Vikings, Device.Main.Run(() => seen[0]));

            // About 7 km from either Vikings region.
            Device.Set("location", "44.95,-93.30");
            // Monitoring is restarted after the move so the detector checks again, and it then
            // reports Stadium.None.
            Device.Main.Run(() => { detector.StopMonitoring(); detector.StartMonitoring(); });
            AppRun.WaitFor(() => seen.LastOrDefault() == Stadium.None, "Stadium.None");
        }

        [Fact]
        public void LocationProviderTimesOutWithoutAFixThenDeliversEachFix()
        {
            AppRun.Start();
            var fixes = new ConcurrentQueue<(double, double)>();
            var errors = new ConcurrentQueue<AndroidLocationError>();
            var provider = Device.Main.Run(() =>
            {
                // No location is set yet, so the provider reports TimedOut before any fix arrives.
                var p = new AndroidLocationProvider(Host.Top.Activity, l => fixes.Enqueue((l.Latitude, l.Longitude)), errors.Enqueue, 1);
                p.StartListeningForUpdates();
                return p;
            });
            AppRun.WaitFor(() => errors.Contains(AndroidLocationError.TimedOut), "the time-out", 5);

            Device.Set("location", "45.0,-93.0");
            // Each new position set on the device is delivered as its own fix.
            AppRun.WaitFor(() => fixes.Contains((45.0, -93.0)), "the first fix");
            Device.Set("location", "45.01,-93.02");
            AppRun.WaitFor(() => fixes.Contains((45.01, -93.02)), "the moved fix");
            Device.Main.Run(provider.DisconnectAndDispose);
        }

        [Fact]
        public void StopListeningBeforeTheClientConnectsKeepsUpdatesOff()
        {
            AppRun.Start();
            var fixes = new ConcurrentQueue<(double, double)>();
            var provider = Device.Main.Run(() =>
            {
                var p = new AndroidLocationProvider(Host.Top.Activity, l => fixes.Enqueue((l.Latitude, l.Longitude)), null, null);
                p.StartListeningForUpdates();
                // Stopping comes straight after starting, before the client has connected.
                p.StopListeningForUpdates();
                return p;
            });
            // The main thread is drained once so the connection completes, and again after the
            // position change so any late update would have landed.
            Device.Main.WaitIdle();
            Device.Set("location", "45.0,-93.0");
            Thread.Sleep(500);
            Device.Main.WaitIdle();
            Assert.Empty(fixes);
            Device.Main.Run(provider.DisconnectAndDispose);
        }

        [Fact]
        public void GeofenceEnteredAndExitedReachTheListenerWithItsId()
        {
            AppRun.Start(s => { s.Latitude = 45.3; s.Longitude = -93.0; });
            var seen = new List<string>();
            var provider = Device.Main.Run(() =>
            {
                // The listener is separate from the provider and receives the fence id in e.Value.
                var listener = new GeofenceListener();
                listener.RegionEntered += (s, e) => seen.Add("in " + e.Value);
                listener.RegionExited += (s, e) => seen.Add("out " + e.Value);
                var p = new AndroidLocationProvider(Host.Top.Activity, null, null, null);
                // The fence is 0.3° of longitude west of the device, about 23.6 km at this
                // latitude, so the device starts outside it.
                p.AddGeofence(45.3, -93.3, "t5-fence");
                return p;
            });
            Device.Main.WaitIdle();

            // 200 m north of the centre, inside the 300 m circle; then 500 m north, outside.
            Device.Set("location", "45.3018,-93.3");
            AppRun.WaitFor(() => seen.Contains("in t5-fence"), "entered");
            Device.Set("location", "45.3045,-93.3");
            AppRun.WaitFor(() => seen.Contains("out t5-fence"), "exited");
            // Only this fence's events are compared, and they must come in order: entered, then
            // exited.
            Assert.Equal(new[] { "in t5-fence", "out t5-fence" }, Device.Main.Run(() => seen.Where(x => x.EndsWith("t5-fence")).ToArray()));
            Device.Main.Run(() => { provider.RemoveGeofence("t5-fence"); provider.DisconnectAndDispose(); });
        }

        [Fact]
        public void EachGeofenceIsConfirmedOnceAndNotSentAgain()
        {
            // The device starts at the centre of the first fence.
            AppRun.Start(s => { s.Latitude = 45.6; s.Longitude = -93.6; });
            var entered = new List<string>();
            var confirmed = new List<string>();
            var removed = new List<string>();
            var provider = Device.Main.Run(() =>
            {
                new GeofenceListener().RegionEntered += (s, e) => entered.Add(e.Value);
                // The extra callbacks receive the ids confirmed on add and on remove; each removal
                // is recorded as one comma-joined entry.
                return new AndroidLocationProvider(Host.Top.Activity, null, null, null, ids => confirmed.AddRange(ids), ids => removed.Add(string.Join(",", ids)));
            });
            Device.Main.Run(() => provider.AddGeofence(45.6, -93.6, "t5-a"));
            AppRun.WaitFor(() => entered.Contains("t5-a"), "the region the device is in entered");
            // One degree north, about 111 km away, so this fence is only confirmed and never
            // entered.
            Device.Main.Run(() => provider.AddGeofence(46.6, -93.6, "t5-b"));
            AppRun.WaitFor(() => confirmed.Contains("t5-b"), "the second region confirmed");
            // The pause gives a repeated confirmation or entry time to show up before the counts
            // are checked.
            Thread.Sleep(300);
            Device.Main.WaitIdle();
            Assert.Equal(new[] { "t5-a", "t5-b" }, Device.Main.Run(() => confirmed.ToArray()));
            Assert.Equal(1, Device.Main.Run(() => entered.Count(x => x == "t5-a")));

            // Each remove is confirmed with its ids and leaves the queue; remove-all reports none.
            foreach (var remove in new Action[] { () => provider.RemoveGeofence("t5-a"), () => provider.RemoveGeofence("t5-b"), provider.RemoveAllGeofences })
            {
                int before = Device.Main.Run(() => removed.Count);
                Device.Main.Run(remove);
                AppRun.WaitFor(() => removed.Count > before, "the remove confirmed");
            }
            // Remove-all reports an empty id list, which joins to "".
            Assert.Equal(new[] { "t5-a", "t5-b", "" }, Device.Main.Run(() => removed.ToArray()));
            Device.Main.Run(provider.DisconnectAndDispose);
        }

        [Fact]
        public void ActivityOfConfidence70OrMoreReachesTheListenerAndLessIsDropped()
        {
            // Type 1 at confidence 69 sits just under the threshold.
            AppRun.Start(s => { s.ActivityType = 1; s.ActivityConfidence = 69; });
            var seen = new List<int>();
            var provider = Device.Main.Run(() =>
            {
                var listener = new ActivityDetectionListener();
                listener.ActivityUpdated += (s, e) => seen.Add(e.DetectedActivity);
                listener.Register();
                return new AndroidLocationProvider(Host.Top.Activity, null, null, null);
            });
            // Detection runs every 5 s: let one pass at confidence 69.
            Thread.Sleep(6000);
            // Type 0 at confidence 70 is exactly on the threshold.
            Device.Set("activity", "0,70");
            AppRun.WaitFor(() => seen.Count > 0, "an activity", 10);

            // Only type 0 ever arrives, so the type 1 reading at 69 was dropped. Distinct allows
            // type 0 to come more than once.
            Assert.Equal(new[] { 0 }, Device.Main.Run(() => seen.Distinct().ToArray()));
            Device.Main.Run(() => { provider.DisableActivityDetection(); provider.DisconnectAndDispose(); });
        }

        [Fact]
        public void DisposedProviderConnectedOrConnectingSendsNoActivity()
        {
            AppRun.Start();
            var seen = new List<int>();
            var connected = Device.Main.Run(() =>
            {
                var listener = new ActivityDetectionListener();
                listener.ActivityUpdated += (s, e) => seen.Add(e.DetectedActivity);
                listener.Register();
                return new AndroidLocationProvider(Host.Top.Activity, null, null, null);
            });
            // Draining the main thread lets the first provider connect before it is disposed.
            Device.Main.WaitIdle();
            // The first provider has connected; the second is disposed while still connecting.
            Device.Main.Run(() =>
            {
                connected.DisconnectAndDispose();
                new AndroidLocationProvider(Host.Top.Activity, null, null, null).DisconnectAndDispose();
            });
            // Anything already sent before disposal is cleared. Waiting 6 s, longer than one
            // detection period, must then bring nothing.
            Thread.Sleep(300);
            Device.Main.Run(seen.Clear);
            Thread.Sleep(6000);
            Assert.Empty(Device.Main.Run(() => seen.ToArray()));
        }

        [Fact]
        public void CoordinatorRaisesErrorWithGeofencingWhenPlayServicesAreMissing()
        {
            AppRun.Start(s => s.PlayServices = false);
            int errors = 0;
            // The error is awaited rather than checked at once, so it may be raised after
            // construction returns.
            Device.Main.Run(() => new GeoLocationCoordinator(Host.Top.Activity).ErrorWithGeofencing += (s, e) => errors++);
            AppRun.WaitFor(() => errors > 0, "ErrorWithGeofencing");
        }

        [Fact]
        public void ServicesConnectedShowsThePlayServicesDialogWhenMissing()
        {
            AppRun.Start(s => s.PlayServices = false);
            // Without Play services, ServicesConnected returns false and shows the dialog that
            // offers them.
            Assert.False(Device.Main.Run(() => LocationHelpers.ServicesConnected(Host.Top.Activity)));
            AppRun.WaitForScreen("Get Google Play services");
        }
    }
}
