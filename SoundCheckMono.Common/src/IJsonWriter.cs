namespace SoundCheckMono.Common
{
	/// <summary>
	/// Serialized objects to Json.
	/// </summary>
	public interface IJsonWriter
	{
		/// <summary>
		/// Returns this object serialized as JSON.
		/// </summary>
		string ToJson ();
	}
}
