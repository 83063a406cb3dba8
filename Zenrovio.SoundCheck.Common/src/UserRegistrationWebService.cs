/*
 * Registers a user by POSTing an URL-encoded form to the configured URL. RegisterAsync takes the
 * email, first name, phone and zip from the info and adds fixed campaign fields, the same ones the
 * hearing guide request sends. It writes the body, then awaits and disposes the response without
 * reading it. A WebException, including one for an error status code, is rethrown as
 * UserRegistrationServiceException, and the original is kept as the inner exception.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Net;

namespace Zenrovio.SoundCheck.Common
{
    public class UserRegistrationWebService : IUserRegistrationService
    {
        private string _url;

        public UserRegistrationWebService(string url)
        {
            _url = url;
        }

        public async Task RegisterAsync(UserRegistrationInfo info)
        {
            try 
            {
                var request = (HttpWebRequest)WebRequest.Create(_url);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";

                // A null field is sent as an empty value; a null ZipCode gives "zip_code=" in the
                // body.
                string requestValues = string.Format(
                    CultureInfo.InvariantCulture,
                    "email={0}&first_name={1}&phone_number={2}&zip_code={3}&cd_visitorkey={4}&utm_campaign={5}&utm_source={6}&utm_medium={7}&appointment_disposition={8}&campaign_activity={9}&campaign_response_type={10}&owner={11}&source_campaign={12}",
                    new[] {
                    info.EmailAddress, 
                    info.FirstName, 
                    info.PhoneNumber, 
                    info.ZipCode, 
                    "VISITOR_KEY_PLACEHOLDER", 
                    String.Empty, 
                    String.Empty, 
                    String.Empty, 
                    "No Appointment", 
                    "Zenrovio_BetterHearingGuide2016_PDF_Download", 
                    "Brochure Webform", 
                    "Svc DynLead", 
                    "Zenrovio Brochure"
                    // Each value is escaped on its own, so the & and = separators stay literal.
                    }.Select(value => Uri.EscapeDataString(value ?? string.Empty)).ToArray()
                );

                // The body must be complete and the stream closed, which disposing the writer
                // does, before GetResponseAsync is awaited.
                using (var streamWriter = new StreamWriter(await request.GetRequestStreamAsync())) 
                {
                    streamWriter.Write(requestValues);
                }

                (await request.GetResponseAsync()).Dispose();
            }
            catch (WebException e) 
            {
                // Only WebException is wrapped; other exceptions, such as one from
                // WebRequest.Create for a malformed URL, propagate unchanged.
                throw new UserRegistrationServiceException("Error contacting web server. Please check your internet connection and try again.", e);
            }
        }
    }
}
