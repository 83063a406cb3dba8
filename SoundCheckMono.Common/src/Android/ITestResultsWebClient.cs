using Android.Content;
using System.Collections.Generic;
using System.Net;

namespace SoundCheckMono.Common.Android
{
	public interface ITestResultsWebClient
	{
		/// <summary>
		/// Posts json to baseUrl plus path and returns the session cookies.
		/// </summary>
		IEnumerable<Cookie> UploadJson (string baseUrl, string path, string json, Context context); 
		
		bool HasCookie ();
	}
}
