/*
 * Wraps the WebException from UserRegistrationWebService; it has the standard empty, message, and
 * message-plus-inner constructors.
 */
using System;

namespace Zenrovio.SoundCheck.Common
{
    public class UserRegistrationServiceException : Exception
    {
        public UserRegistrationServiceException() { }
        public UserRegistrationServiceException(string message) : base(message) { }
        public UserRegistrationServiceException(string message, Exception inner) : base(message, inner) { }
    }
}
