/*
 * Defines two enums and two plain property holders; LocationObject pairs a SoundCheckLocation
 * value with a name.
 */
using SoundCheckMono.Common;

public enum ResolutionScreenSize {
	/// <summary>
	/// None is zero, the default value.
	/// </summary>
	None,
	StandardPhone,
	ExtendedPhone,
	SmallTablet,
	StandardTablet
}

public enum LocationType {
	None,
	Locations,
	Translations,
	DisplayUnit,
}

public class LocationObject {
	public SoundCheckLocation Location { get; set; }
	public string Name { get; set; }
}

public class LocationInstance {
	public string Name { get; set; }
	public int Id { get; set; }
	public string TypeName { get; set; }
}
