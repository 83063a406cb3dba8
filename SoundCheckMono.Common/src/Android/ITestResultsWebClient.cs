using Android.Content;
using System.Collections.Generic;
using System.Net;

namespace SoundCheckMono.Common.Android
{
	public interface ITestResultsWebClient
	{
		/// <summary>
		/// Posts json to baseUrl plus add and returns the session cookies.
		/// </summary>
		IEnumerable<Cookie> UploadJson (string baseUrl, string add, string json, Context context); 
		
		bool HasCookie ();
	}
}
