/*
 * Builds the fixed list of dealer contact entries, one per country, and serializes such a list
 * together with a Location into JSON. GetZenrovioLocations creates a new list on each call,
 * numbers the entries in the order they are added, then sorts them by country name through
 * ZenrovioLocation.CompareTo. ToJson wraps the given list and location in one anonymous object and
 * writes it as indented JSON with Json.NET.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SoundCheckMono.Common
{
	/// <summary>
	/// Static methods that manage the data contained in ZenrovioLocations
	/// </summary>
	public static class ZenrovioLocationStore 
	{
		/// <summary> 
		/// Gets a list of ZenrovioLocations from Raw Data stored in this function
		/// </summary>
		/// <remarks>
		/// This codified data was discovered by unwrapping the data provided by the dealer finder on the website.
		/// </remarks>
		public static List<ZenrovioLocation> GetZenrovioLocations() {

			var locations = new List<ZenrovioLocation>();

			// Ids follow insertion order, 0 for Australia up to 41 for Spain, and are assigned
			// before the sort, so afterwards an Id no longer matches its list position: Argentina,
			// Id 20, ends up first. Inserting an entry in the middle shifts the Id of every entry
			// added after it.
			var count = 0;

			// A missing Phone or Email leaves that property null, so HasMultipleOptions is true
			// only when both are set: it is false for Brazil, which has only an email, and for
			// Canada, which has only a phone.
			locations.Add(new ZenrovioLocation{ 	Phone="555-0101", 	Country="Australia", 			Email="sales-au@contact.example",				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{ 						Country="Brazil", 				Email="marketing-br@contact.example",			Id=count });
			count++;
			locations.Add(new ZenrovioLocation{ 	Phone="555-0102",	Country="Canada",												Id=count });
			count++;
			locations.Add(new ZenrovioLocation{ 	Phone="555-0103",	Country="China", 				Email="service-cn@contact.example",				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{ 						Country="Colombia",				Email="service-co@contact.example",				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{ 						Country="France",				Email="service-fr@contact.example",				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{ 	Phone="555-0104",	Country="Germany",				Email="service-de@contact.example",				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{	Phone="555-0105",	Country="Hungary",				Email="service-hu@contact.example",				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{	Phone="555-0106",	Country="India",				Email="sales-in@contact.example",				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{	Phone="555-0107",	Country="Italy",				Email="service-it@contact.example",				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{	Phone="555-0108",	Country="Japan",				Email="info-jp@contact.example",				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{ 	Phone="555-0109",	Country="Korea", 														Id=count });
			count++;
			locations.Add(new ZenrovioLocation{	Phone="555-0110",	Country="Mexico",				Email="service-mx@contact.example",				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{ 						Country="New Zealand",			Email="info-nz@contact.example",				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{	Phone="555-0111",	Country="Norway", 															Id=count });
			count++;
			locations.Add(new ZenrovioLocation{	Phone="555-0112",	Country="Poland"															,Id=count });
			count++;
			locations.Add(new ZenrovioLocation{	Phone="555-0113",	Country="Romania",				Email="service-ro@contact.example",				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{	Phone="555-0114", 	Country="Sweeden",				Email="info-se@contact.example",				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{	Phone="555-0115",	Country="United Kingdom",		Email="info-uk@contact.example",				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{	Phone="555-0116",	Country="United States",												Id=count });
			count++;
			// From here several countries share one email address; each still gets its own entry
			// and Id.
			locations.Add(new ZenrovioLocation{						Country="Argentina",			Email="ha_info1@contact.example",				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{						Country="Peru",					Email="ha_info1@contact.example",				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{						Country="Ecuador",				Email="ha_info1@contact.example",				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{						Country="Venezuela",			Email="ha_info1@contact.example",				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{						Country="Croatia",				Email="ha_info2@contact.example", 				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{						Country="Russia",				Email="ha_info2@contact.example", 				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{						Country="Kazakhstan",			Email="ha_info2@contact.example", 				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{						Country="Ukraine",				Email="ha_info2@contact.example", 				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{						Country="Indonesia",			Email="ha_info3@contact.example", 				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{						Country="Philippines",			Email="ha_info3@contact.example", 				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{						Country="Malaysia",				Email="ha_info3@contact.example", 				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{						Country="Singapore",			Email="ha_info3@contact.example", 				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{						Country="Taiwan",				Email="ha_info3@contact.example", 				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{						Country="Thailand",				Email="ha_info3@contact.example", 				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{						Country="Vietnam",				Email="ha_info3@contact.example", 				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{						Country="Egypt",				Email="ha_info4@contact.example", 				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{						Country="Pakistan",				Email="ha_info4@contact.example", 				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{						Country="Iran",					Email="ha_info4@contact.example", 				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{						Country="Saudi Arabia",			Email="ha_info4@contact.example", 				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{						Country="South Africa",			Email="ha_info5@contact.example", 				Id=count });
			count++;
			locations.Add(new ZenrovioLocation{						Country="Turkey",				Email="ha_info5@contact.example",				Id=count });
			count++;
			// No count++ follows the last entry, so the 42 entries carry Ids 0 through 41.
			locations.Add(new ZenrovioLocation{						Country="Spain",				Email="ha_info5@contact.example",				Id=count });

			// Sorts in place with List.Sort, which compares Country with the current culture's
			// string comparison; all country names differ, so the unstable sort has no equal keys
			// to reorder. Spain sorts before Sweeden, and Vietnam comes last.
			locations.Sort();

			return locations;
		}

		/// <summary>
		/// function for creating a JSON of ZenrovioLocations for given location
		/// </summary>
		public static string ToJson(List<ZenrovioLocation> locations, Location location) {
			// The anonymous type's property names become the JSON keys location and locations;
			// with Json.NET's default settings a null location is written as null.
			var result = new {
				location = location,
				locations = locations
			};
			// Indented formatting only adds line breaks and spaces; the data is the same as
			// compact output.
			return JsonConvert.SerializeObject(result, Newtonsoft.Json.Formatting.Indented);
		}

	}
}
