using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using SoundCheckMono.Common.Android;
using StandIn.WebServices;
using Xunit;
using Zenrovio.SoundCheck.Common;
using Zenrovio.SoundCheck.Common.DealerLocator;

namespace SoundCheck.Tests.Services
{
    public class WebServiceTests
    {
        /// <summary>
        /// Port 0 lets the operating system pick a free port, and callers build their request URLs
        /// from the address read back out of app.Urls.
        /// </summary>
        static (WebApplication app, string url) StartServer()
        {
            var app = Server.Start("http://127.0.0.1:0", null, null);
            return (app, app.Urls.First());
        }

        static UserRegistrationInfo Info(string email) =>
            new UserRegistrationInfo { FirstName = "Ann", LastName = "Lee", EmailAddress = email, PhoneNumber = "6125550100", ZipCode = "55455", State = "MN" };

        /// <summary>
        /// Single throws if no recorded submission has this zip_code, or if more than one does, so
        /// each test must post a zip value no other test uses. GetValueOrDefault gives null for
        /// submissions without the key instead of throwing.
        /// </summary>
        static IReadOnlyDictionary<string, string> SubmissionOf(string zip) =>
            Server.Submissions.Single(s => s.GetValueOrDefault("zip_code") == zip);

        [Fact]
        public async Task DealerLocatorFindsProfessionalsWithin125MilesNearestFirst()
        {
            var (app, url) = StartServer();
            // await using disposes the server when the test ends, even when an assertion throws
            // first.
            await using var _ = app;

            // The search is expected to keep only professionals within 125 miles of the zip code's
            // coordinates, nearest first.
            var results = await new FindAProfessionalWebService(url + "/locator/").SearchAsync("55455");

            Assert.Equal((44.9733, -93.2354), (results.Latitude, results.Longitude));
            // Duluth (137 mi) and the coastal professionals are beyond 125 miles.
            Assert.Equal(new[] { ("Lakeview Hearing Center", 2), ("Prairie Audiology", 18), ("North Star Hearing Clinic", 61), ("Driftless Hearing Care", 86) },
                results.Professionals.Select(p => (p.Name, p.DistanceMiles)));
            var first = results.Professionals[0];
            Assert.Equal(("100 Example Avenue SE", "Minneapolis, MN 55414", 44.96, -93.27, true, "612-555-0101"),
                (first.Address, first.CityStateZip, first.Latitude, first.Longitude, first.Preferred, first.Phone));

            // An unknown zip code is expected to surface as the raw WebException carrying the
            // server's 404 response, not as an empty result.
            var e = await Assert.ThrowsAsync<WebException>(() => new FindAProfessionalWebService(url + "/locator").SearchAsync("00000"));
            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)e.Response).StatusCode);
        }

        [Fact]
        public async Task RegistrationAndGuideRequestPostTheWebForm()
        {
            var (app, url) = StartServer();
            await using var _ = app;

            // The values with &, =, + and spaces check that the form body is URL-encoded.
            // Unencoded, '+' would decode as a space, and '&' or '=' would split or break fields.
            await new UserRegistrationWebService(url + "/form").RegisterAsync(Info("dee+news@example.com") with { FirstName = "Tom & Jerry", PhoneNumber = "+1 612 555 0100", ZipCode = "t5-reg" });
            await new HearingGuideWebService(url + "/form").RequestHearingGuideAsync("A=B & C", "bo+1@example.com", "+1 612 555 0111", "t5-guide");

            var registration = SubmissionOf("t5-reg");
            // The two form services post to the same endpoint and are told apart by their tags: a
            // registration carries 'No Appointment' in appointment_disposition, and a guide
            // request carries 'Brochure Webform' in campaign_response_type. The guide's name
            // argument lands in first_name.
            Assert.Equal(("dee+news@example.com", "Tom & Jerry", "+1 612 555 0100", "No Appointment"),
                (registration["email"], registration["first_name"], registration["phone_number"], registration["appointment_disposition"]));
            var guide = SubmissionOf("t5-guide");
            Assert.Equal(("bo+1@example.com", "A=B & C", "+1 612 555 0111", "Brochure Webform"),
                (guide["email"], guide["first_name"], guide["phone_number"], guide["campaign_response_type"]));
        }

        [Fact]
        public async Task RefusedOrUnreachablePostsSurfaceAsWebExceptions()
        {
            var (app, url) = StartServer();
            await using var _ = app;
            // Loopback port 1 is expected to refuse the connection, which gives the unreachable
            // case without waiting on a timeout.
            const string nowhere = "http://127.0.0.1:1/form";

            // An empty email is refused with 400. The form client wraps the WebException in its
            // own service exception, and the inner exception's response still holds the status.
            var refused = await Assert.ThrowsAsync<UserRegistrationServiceException>(() => new UserRegistrationWebService(url + "/form").RegisterAsync(Info("")));
            Assert.Equal(HttpStatusCode.BadRequest, ((HttpWebResponse)Assert.IsType<WebException>(refused.InnerException).Response).StatusCode);
            var guideRefused = await Assert.ThrowsAsync<HearingGuideServiceException>(() => new HearingGuideWebService(url + "/form").RequestHearingGuideAsync("Bo", "", "1", "2"));
            Assert.Equal(HttpStatusCode.BadRequest, ((HttpWebResponse)Assert.IsType<WebException>(guideRefused.InnerException).Response).StatusCode);

            // A failed connection has no HTTP status, so only the inner exception's type is
            // asserted.
            var unreachable = await Assert.ThrowsAsync<UserRegistrationServiceException>(() => new UserRegistrationWebService(nowhere).RegisterAsync(Info("a@example.com")));
            Assert.IsType<WebException>(unreachable.InnerException);
            var guideUnreachable = await Assert.ThrowsAsync<HearingGuideServiceException>(() => new HearingGuideWebService(nowhere).RequestHearingGuideAsync("Bo", "b@example.com", "1", "2"));
            Assert.IsType<WebException>(guideUnreachable.InnerException);

            // Unlike the form services, the upload client is expected to throw the WebException
            // itself rather than a wrapper. It also must not keep a cookie after a refused upload.
            var upload = new TestResultsWebClient();
            var notJson = Assert.Throws<WebException>(() => upload.UploadJson(url, "/results/t5-refused", "not json", null));
            Assert.Equal(HttpStatusCode.BadRequest, ((HttpWebResponse)notJson.Response).StatusCode);
            Assert.False(upload.HasCookie());
        }

        [Fact]
        public async Task MockAndNullServicesAnswerWithoutAServer()
        {
            var fixedResults = new ZipCodeSearchResults(1, 2, new[] { new HearingProfessional { Name = "A" } });
            var clock = Stopwatch.StartNew();
            var mock = await new MockFindAProfessionalService(fixedResults, TimeSpan.FromMilliseconds(300)).SearchAsync("x");
            // The mock was given a 300 ms delay; 290 leaves a 10 ms margin for timer rounding.
            Assert.True(clock.ElapsedMilliseconds >= 290, clock.ElapsedMilliseconds + " ms");
            // Assert.Same requires the mock to hand back the very array it was given, not a copy.
            Assert.Same(fixedResults.Professionals, mock.Professionals);
            var none = await new NullFindAProfessionalService().SearchAsync("55455");
            Assert.Equal((0.0, 0.0, 0), (none.Latitude, none.Longitude, none.Professionals.Length));

            // The one variable is overwritten by each mock's callback, so each assert must follow
            // its own call.
            string called = null;
            await new MockUserRegistrationService("reg-1", id => called = id).RegisterAsync(Info("a@example.com"));
            Assert.Equal("reg-1", called);
            await new MockHearingGuideService("guide-1", id => called = id).RequestHearingGuideAsync("a", "b", "c", "d");
            Assert.Equal("guide-1", called);
            // The null services return nothing to check; these calls only have to complete without
            // throwing.
            await new NullUserRegistrationService().RegisterAsync(Info("a@example.com"));
            await new NullHearingGuideService().RequestHearingGuideAsync("a", "b", "c", "d");
        }

        [Fact]
        public async Task ResultsUploadReturnsTheSessionCookieAndSendsItBack()
        {
            var (app, url) = StartServer();
            await using var _ = app;
            var client = new TestResultsWebClient();
            // A fresh GUID keeps this path unique among the shared Server.Uploads records.
            var path = "/results/t5-" + Guid.NewGuid().ToString("N");

            // UploadJson returns the response cookies. The server is expected to issue a single
            // cookie named session, and it records that value as upload.Session.
            var cookies = client.UploadJson(url, path, "{\"score\": 42}", null).ToList();

            var upload = Server.Uploads.Single(u => u.Path == path);
            Assert.Equal("{\"score\": 42}", upload.Body);
            Assert.Equal(("session", upload.Session), (cookies.Single().Name, cookies.Single().Value));
            Assert.True(client.HasCookie());

            // The second upload must send the stored cookie back: the server records the session
            // it received, which has to equal the one it issued on the first upload.
            client.UploadJson(url, path + "/again", "[]", null);
            Assert.Equal(upload.Session, Server.Uploads.Single(u => u.Path == path + "/again").ReceivedSession);
        }
    }
}
