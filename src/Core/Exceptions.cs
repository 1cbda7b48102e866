/*
 * Defines the app's exception types. AuthorizationException, InvalidOfficeIstatCodeException and
 * SACException derive from CertificatiBaseException, and SACCredentialNotSetException derives from
 * SACException, so a handler for SACException also catches missing-credential cases and a handler
 * for CertificatiBaseException catches all of them. AccessRevokedException and
 * NoTokenProvidedException derive straight from Exception and slip past those handlers. Each type
 * carries the same four constructors.
 */
using System;
using System.Runtime.Serialization;

namespace cyriLia.Certificati.Core
{
    /// <summary>
    /// Catching this type covers every app-specific exception except AccessRevokedException and
    /// NoTokenProvidedException.
    /// </summary>
    [Serializable]
    public class CertificatiBaseException : Exception
    {
        public CertificatiBaseException() { }
        public CertificatiBaseException(string message) : base(message) { }
        public CertificatiBaseException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// The protected serialization constructor pairs with the Serializable attribute so
        /// instances can be rebuilt from SerializationInfo; derived types chain to it.
        /// </summary>
        protected CertificatiBaseException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class AuthorizationException : CertificatiBaseException
    {
        public AuthorizationException() { }
        public AuthorizationException(string message) : base(message) { }
        public AuthorizationException(string message, Exception inner) : base(message, inner) { }
        protected AuthorizationException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class InvalidOfficeIstatCodeException : CertificatiBaseException
    {
        public InvalidOfficeIstatCodeException() { }
        public InvalidOfficeIstatCodeException(string message) : base(message) { }
        public InvalidOfficeIstatCodeException(string message, Exception inner) : base(message, inner) { }
        protected InvalidOfficeIstatCodeException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class SACException : CertificatiBaseException
    {
        public SACException() { }
        public SACException(string message) : base(message) { }
        public SACException(string message, Exception inner) : base(message, inner) { }
        protected SACException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Inherits from SACException, so code catching SACException also handles this case.
    /// </summary>
    [Serializable]
    public class SACCredentialNotSetException : SACException
    {
        public SACCredentialNotSetException() { }
        public SACCredentialNotSetException(string message) : base(message) { }
        public SACCredentialNotSetException(string message, Exception inner) : base(message, inner) { }
        protected SACCredentialNotSetException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Derives from Exception rather than CertificatiBaseException, so it needs its own catch.
    /// </summary>
    [Serializable]
    public class AccessRevokedException : Exception
    {
        public AccessRevokedException() { }
        public AccessRevokedException(string message) : base(message) { }
        public AccessRevokedException(string message, Exception inner) : base(message, inner) { }
        protected AccessRevokedException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Like AccessRevokedException, this sits outside the CertificatiBaseException hierarchy.
    /// </summary>
    [Serializable]
    public class NoTokenProvidedException : Exception
    {
        public NoTokenProvidedException() { }
        public NoTokenProvidedException(string message) : base(message) { }
        public NoTokenProvidedException(string message, Exception inner) : base(message, inner) { }
        protected NoTokenProvidedException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }
}
