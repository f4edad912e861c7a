/*
 * Defines an exception hierarchy under one abstract base, so callers can catch any authorization
 * failure in one handler or catch only database, service or missing-resource failures. Each class
 * passes its message and inner exception to Exception and keeps the protected serialization
 * constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Autodesk.RevitServer.Enterprise.Authorization.ClientServer
{
	/// <summary>
	/// Abstract, so only the derived kinds can be thrown.
	/// </summary>
	public abstract class AuthorizationException : Exception 
	{

		/// <summary>
		/// Chains to the two-argument constructor with no inner exception.
		/// </summary>
		public AuthorizationException(string errMsg)
			: this(errMsg, null)
		{ }

        public AuthorizationException(string errMsg, Exception innerException)
			: base(errMsg, innerException)
		{ }

		public AuthorizationException()
		{ }

		/// <summary>
		/// Rebuilds an instance from serialized data.
		/// </summary>
		protected AuthorizationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}

	public class AuthorizationDatabaseException : AuthorizationException
	{
		public AuthorizationDatabaseException(string errMsg)
			: this(errMsg, null)
		{ }

		public AuthorizationDatabaseException(string errMsg, Exception innerException)
			: base(errMsg, innerException)
		{ }

		public AuthorizationDatabaseException()
		{ }

		protected AuthorizationDatabaseException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}

	public class AuthorizationServiceException : AuthorizationException
	{
		public AuthorizationServiceException(string errMsg)
			: this(errMsg, null)
		{ }

        public AuthorizationServiceException(string errMsg, Exception innerException)
			: base(errMsg, innerException)
		{ }

		public AuthorizationServiceException()
		{ }

		protected AuthorizationServiceException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}

    public class ResourceNotFoundException : AuthorizationException
    {
        /// <summary>
        /// Only the long constructor sets Id; the other constructors leave it 0.
        /// </summary>
        public long Id { get; set; }

		/// <summary>
		/// For id 42 the message is "Failed to find resource with id 42".
		/// </summary>
		public ResourceNotFoundException(long id)
            : base("Failed to find resource with id " + id)
		{ 
            Id = id;
        }

		public ResourceNotFoundException(string errMsg)
			: this(errMsg, null)
		{ }

        public ResourceNotFoundException(string errMsg, Exception innerException)
			: base(errMsg, innerException)
		{ }

		public ResourceNotFoundException()
		{ }

		protected ResourceNotFoundException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
    }

}
