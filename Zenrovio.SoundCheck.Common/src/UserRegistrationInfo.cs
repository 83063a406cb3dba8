/*
 * Registration form values, all stored as strings. The web service sends only the email, first
 * name, phone and zip.
 */
namespace Zenrovio.SoundCheck.Common
{
    public struct UserRegistrationInfo
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhoneNumber { get; set; }
        public string EmailAddress { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
        public string AgeGroup { get; set; }
    }
}
