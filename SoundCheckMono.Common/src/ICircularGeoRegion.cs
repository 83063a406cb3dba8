/*
 * Describes a circular geofence by its centre coordinates, its radius in meters and an identifier.
 */
using System;

namespace SoundCheckMono.Common
{
	/// <summary>
	/// Circular geo-fencing region.
	/// </summary>
	public interface ICircularGeoRegion
	{
		Guid ID {
			get;
		}
		
		double Latitude {
			get;
		}
		
		double Longitude {
			get;
		}
		
		double RadiusInMeters {
			get;
		}
	}
}
