/*
 * Posts JSON to a server over HttpWebRequest and keeps one cookie container for the client's
 * lifetime, so cookies set by one response are sent with later uploads and counted by HasCookie.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Generic;

using Android.Content;

namespace SoundCheckMono.Common.Android
{
	public class TestResultsWebClient : ITestResultsWebClient
	{
		private CookieContainer _cookies;

		public TestResultsWebClient ()
		{
			_cookies = new CookieContainer ();
		}

		public IEnumerable<Cookie> UploadJson (string baseUrl, string path, string json, Context context)
		{
			var request = (HttpWebRequest)WebRequest.Create (baseUrl + path);

			request.ContentType = "application/json; charset=\"utf-8\"";
			request.ContentLength = Encoding.UTF8.GetByteCount (json);
			request.Method = "POST";
			// With redirects off, a redirect response is returned rather than followed, and the
			// cookies it sets stay in the container.
			request.AllowAutoRedirect = false;
			request.CookieContainer = _cookies;

			using (StreamWriter sw = new StreamWriter(request.GetRequestStream())) {
				sw.Write(json);
				sw.Flush();
			}

			HttpWebResponse response = null;
			try {

				response = (HttpWebResponse)request.GetResponse ();				
				response.Close ();
				// Returns the container's cookies for baseUrl, including any from earlier calls; a
				// WebException is logged and rethrown.
				var returnCookies = _cookies.GetCookies(new Uri(baseUrl));
				if (returnCookies != null) {
					var cookieList = new List<Cookie>();
					foreach(var cookie in returnCookies) {
						cookieList.Add((Cookie)cookie);
					}
					return cookieList;
				}
				return new List<Cookie>();
			} catch (WebException ex) {
				Console.WriteLine (ex.ToString());
				throw;
			}
		}
		
		public bool HasCookie ()
		{			
			return _cookies.Count > 0;
		}
	}
}
