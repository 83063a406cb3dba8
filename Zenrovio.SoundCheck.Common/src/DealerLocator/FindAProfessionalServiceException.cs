/*
 * Exception type for the professional search, with the standard empty, message, and
 * message-plus-inner constructors; nothing shown here throws it.
 */
using System;

namespace Zenrovio.SoundCheck.Common.DealerLocator
{
    public class FindAProfessionalServiceException : Exception
    {
        public FindAProfessionalServiceException() { }
        public FindAProfessionalServiceException(string message) : base(message) { }
        public FindAProfessionalServiceException(string message, Exception inner) : base(message, inner) { }
    }
}
