namespace SoundCheckMono.Common
{
	/// <summary>
	/// Model Class for Locations that are available from Zenrovio's website
	/// </summary>
	/// <remarks>
	/// Not all locations have Phone and Email fields, it is determined by the country. 
	/// See ZenrovioLocationStore for the raw data and how this class is determined.
	/// </remarks>
	public class ZenrovioLocation : System.IComparable<ZenrovioLocation> {

		#region Constructors
		public ZenrovioLocation() {
		}
		#endregion

		#region Properties
		public int Id { get; set; }
		public string Country { get; set; }
		public string Phone { get; set; }
		public string Email { get; set; }
		#endregion

		/// <summary>
		/// Determines if the location has multiple options, phone or email, most do, but a few have only email
		/// </summary>
		/// <returns>true wheter there are more than one option </returns>
		public bool HasMultipleOptions() {
			// Both Phone and Email must be non-empty, so a location with only one of them reports
			// false.
			return ((!string.IsNullOrEmpty(Phone)) && (!string.IsNullOrEmpty(Email)));
		}

		#region IComparable<ZenrovioLocation> implementation
		/// <summary>
		/// Compares To other ZenrovioLocations, used to sort list of Locations based on Country
		/// </summary>
		/// <remarks>
		/// In the case where the other item being compared is null, this method 
		/// causes the null item to be listed AFTER the non-null item
		/// </remarks>
		public int CompareTo(ZenrovioLocation other) {

			//null evaluation, null goes to the bottom
			if (other == null) {
				// A negative value sorts this instance before a null one, so nulls end up at the
				// bottom of a sorted list.
				return -1;
			}

			//sort based on Country
			return Country.CompareTo(other.Country);
		}
		#endregion
	}
}
