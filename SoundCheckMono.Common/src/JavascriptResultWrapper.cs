namespace SoundCheckMono.Common {
	
	/// <summary>
	/// For getting the id from the a Javascript callback webview, this only handles the scenario we need it for
	/// </summary>
	public class JavascriptResultWrapper {
		
		public JavascriptResultWrapper() {
		}

		public int Id { get; set; }

		public static JavascriptResultWrapper GetInstance(string url) {

			if (string.IsNullOrEmpty(url)) {
				return null;
			}

			//can trigger these using a web link of 
			//
			// 		javascript:location.href="myapp://dosomething?list=10";
			//
			if (url.Contains(Strings.FindDealerJavascriptIdentifier))  {
				var wrapper = new JavascriptResultWrapper();
				var parsedUrl = url.Split(Strings.FindDealerJavascriptFirstSplit, System.StringSplitOptions.RemoveEmptyEntries)[1].Split(Strings.FindDealerJavascriptSecondSplit, System.StringSplitOptions.RemoveEmptyEntries);
				// The text after the first "=" must parse as an int, or int.Parse throws. With the
				// example url the result is 10.
				int id = int.Parse(parsedUrl[0].Split(Strings.FindDealerEqualSplit, System.StringSplitOptions.RemoveEmptyEntries)[1]);
				wrapper.Id = id;
				return wrapper;
			} else {
				return null;
			}
		}
	}
}
