/*
 * Requests the hearing guide by sending an URL-encoded form POST to the configured URL.
 * RequestHearingGuideAsync builds the body from name, email, phone and zip plus fixed campaign
 * fields, writes it, then awaits the response and disposes it without reading it. A WebException,
 * which HttpWebRequest also raises for error status codes, is rethrown as
 * HearingGuideServiceException with a user-facing message and the original as the inner exception.
 * UserRegistrationWebService builds the same form.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Zenrovio.SoundCheck.Common
{
    /// <summary>
    /// Wraps the network error from RequestHearingGuideAsync; InnerException holds the original
    /// WebException.
    /// </summary>
    public class HearingGuideServiceException : Exception
    {
        public HearingGuideServiceException() { }
        public HearingGuideServiceException(string message) : base(message) { }
        public HearingGuideServiceException(string message, Exception inner) : base(message, inner) { }
    }

    public class HearingGuideWebService : IHearingGuideService
    {
        /// <summary>
        /// Target URL, used as given, with no path added.
        /// </summary>
        private string _url;

        public HearingGuideWebService(string url)
        {
            _url = url;
        }

        public async Task RequestHearingGuideAsync(string name, string email, string phone, string zip)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(_url);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";

                // Escaping turns the email "a b@c" into "a%20b%40c". A null argument is sent as an
                // empty value, so the key still appears, as in "phone_number=&".
                string requestValues = string.Format(
                    CultureInfo.InvariantCulture,
                    "email={0}&first_name={1}&phone_number={2}&zip_code={3}&cd_visitorkey={4}&utm_campaign={5}&utm_source={6}&utm_medium={7}&appointment_disposition={8}&campaign_activity={9}&campaign_response_type={10}&owner={11}&source_campaign={12}",
                    new[] {
                    email,
                    name,
                    phone,
                    zip,
                    "VISITOR_KEY_PLACEHOLDER",
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    "No Appointment",
                    "Zenrovio_BetterHearingGuide2016_PDF_Download",
                    "Brochure Webform",
                    "Svc DynLead",
                    "Zenrovio Brochure"
                    // Each value is escaped on its own, so the & and = separators pass through
                    // unchanged.
                    }.Select(value => Uri.EscapeDataString(value ?? string.Empty)).ToArray());

                // Disposing the writer closes the request stream, which finishes the body; this
                // must happen before the response is requested.
                using (var streamWriter = new StreamWriter(await request.GetRequestStreamAsync()))
                {
                    streamWriter.Write(requestValues);
                }

                (await request.GetResponseAsync()).Dispose();
            }
            catch (WebException e)
            {
                // Only WebException is caught here; an error such as a malformed URL thrown by
                // WebRequest.Create passes through unwrapped.
                throw new HearingGuideServiceException(
                    "Error contacting web server. Please check your internet connection and try again.",
                    e
                );
            }
        }
    }
}
