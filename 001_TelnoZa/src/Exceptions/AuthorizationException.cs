/*
 * An exception type that carries only a message, for authorization failures.
 */
using System;

namespace TelnoZa.Exceptions
{
    public class AuthorizationException : Exception
    {
        public AuthorizationException(string message) : base(message)
        {
        }
    }
}
