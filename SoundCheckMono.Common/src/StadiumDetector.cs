/*
 * Watches for the device entering any of a fixed set of circular geofences and reports the
 * matching Stadium through StadiumEntered. The constructor builds the region list; StartMonitoring
 * hooks the service's entered and exited events and registers every region, and StopMonitoring
 * undoes both. Entry looks the stadium up by region id, while any exit reports Stadium.None.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SoundCheckMono.Common {

	public class StadiumDetector {
		
		private List<StadiumInfo> _stadiums;
		/// <summary>
		/// Start and stop both run under this lock and check _isMonitoring, so repeated or
		/// concurrent calls subscribe the handlers and register the regions at most once.
		/// </summary>
		private object _monitorStartStopLock = new object();
		private bool _isMonitoring;

		public StadiumDetector ( IGeoRegionDetectionService geoRegionService) {
			CreateListOfStadiums();
			GeoRegionService = geoRegionService;
		}

		protected IGeoRegionDetectionService GeoRegionService {
			get; private set;
		}

		public event EventHandler<StadiumEnteredEventArgs> StadiumEntered;

		protected void OnStadiumEntered( Stadium stadium) {
			if(StadiumEntered != null) {
				
				var eventArgs = new StadiumEnteredEventArgs(stadium);
				StadiumEntered(this, eventArgs);
			}
		}
		
		/// <summary>
		/// Returns false only when the service cannot detect regions; when monitoring is already on
		/// it returns true without changing anything.
		/// </summary>
		public bool StartMonitoring() {
			if (GeoRegionService.CanDetectGeoRegions == false) {
				return false;				
			}

			lock(_monitorStartStopLock) {				
				if (_isMonitoring == false) {		
					GeoRegionService.StartMonitoring();
					
					GeoRegionService.RegionEntered += GeoRegionService_RegionEntered;
					GeoRegionService.RegionExited += GeoRegionService_RegionExited;
					
					foreach(var stadium in _stadiums) {
						GeoRegionService.RemoveCircularRegion(stadium.Region);
						GeoRegionService.AddCircularRegion(stadium.Region);      
					}
						
					_isMonitoring = true;
				}
			}		
			
			return true;
		}
		
		public void StopMonitoring() {
			
			lock(_monitorStartStopLock) {
				if (_isMonitoring) {
					GeoRegionService.StopMonitoring();				
					
					foreach(var stadium in _stadiums) {
						GeoRegionService.RemoveCircularRegion(stadium.Region);
					}
										
					GeoRegionService.RegionEntered -= GeoRegionService_RegionEntered;
					GeoRegionService.RegionExited -= GeoRegionService_RegionExited;
					
					_isMonitoring = false;
				}
			}
		}

		void GeoRegionService_RegionEntered (object sender, CircularGeoRegionEnteredEventArgs e) {
			
			// Regions are matched on the string form of their Guid; Single throws if no region, or
			// more than one, has that id.
			var stadium = _stadiums.Single(s => s.Region.ID.ToString() == e.RegionId);
			OnStadiumEntered(stadium.ID);
		}
		
		void GeoRegionService_RegionExited (object sender, CircularGeoRegionExitedEventArgs e) {
			// Exit is reported through the same event with Stadium.None, whichever region was
			// left.
			OnStadiumEntered(Stadium.None);			
		}
		
		/// <summary>
		/// Defines the geofence for the different stadiums.
		/// </summary>
		void CreateListOfStadiums () {
			
			// Each CircularGeoRegion gets a fresh Guid, so these two entries stay distinct in the
			// lookup even though both report Stadium.Vikings; their radii are 2000 and 175 meters.
			_stadiums = new List<StadiumInfo>();
			
			// Stadiums
			_stadiums.Add(new StadiumInfo(Stadium.Vikings, "TCF Bank Stadium", new CircularGeoRegion(44.884139, -93.403991, 2000)));

			// Demo Point
			_stadiums.Add(new StadiumInfo(Stadium.Vikings, "TCF Bank Stadium", new CircularGeoRegion(44.97656, -93.224528, 175)));
		}
	}

	public class StadiumEnteredEventArgs : EventArgs {
		public StadiumEnteredEventArgs(Stadium stadium) {
			Stadium = stadium;
		}

		public Stadium Stadium { get; private set;}
	}
	
	public class StadiumInfo {
		public StadiumInfo (Stadium id, string title, ICircularGeoRegion region) {
			ID = id;
			Title = title;
			Region = region;
		}
		
		public Stadium ID { get; set; }
		
		public string Title { get; set; }
		
		internal ICircularGeoRegion Region { get; set; }
	}
}
