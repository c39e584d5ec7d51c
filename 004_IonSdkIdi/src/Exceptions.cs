using Ion.Sdk.Ddr;
using System;

namespace Ion.Sdk.Idi
{
	/// <summary>
	/// Exception thrown when a container is not in the given region
	/// </summary>
	public class NotInRegionException : Exception
	{
		/// <summary>
		/// The region that was accessed
		/// </summary>
		public Region Region { get; }

		/// <summary>
		/// Create an exception
		/// </summary>
		/// <param name="region">The region that was accessed</param>
		public NotInRegionException(Region region) : base($"Attempted access to data in region ({region.RegionId},{region.ChildRegionId}) \n" +
			"This object did not exist in the region at the time it was originally accessed \n" +
			"This is a special case of RegionMismatchException")
		{
			Region = region;
		}
	}

	/// <summary>
	/// Exception thrown when the given container is in a different region
	/// </summary>
	public class RegionMismatchException : Exception
	{
		/// <summary>
		/// Create an exception
		/// </summary>
		/// <param name="text">A custom exception message / specialised extension of this</param>
		public RegionMismatchException(string text = null) : base(text)
		{
		}
	}

	/// <summary>
	/// Exception thrown when a custom value is not allowed
	/// </summary>
	public class CustomValueNotAllowedException : Exception
	{
		/// <summary>
		/// Create an exception
		/// </summary>
		public CustomValueNotAllowedException() : base("Custom values are not allowed on this object member")
		{
		}
	}

	/// <summary>
	/// Exception thrown when a custom value is not valid
	/// </summary>
	public class InvalidCustomValueException : Exception
	{
		/// <summary>
		/// Create an exception
		/// </summary>
		/// <param name="text">Message as to why it is invalid</param>
		public InvalidCustomValueException(string text) : base("Value is invalid: " + text + "\nCheck the Info object with GetInfoByCustomValue")
		{
		}
	}

	/// <summary>
	/// Exception thrown when an IDI object is expected to be writable but is not
	/// </summary>
	public class UnmodifiableException : Exception
	{
		/// <summary>
		/// Create an exception
		/// </summary>
		public UnmodifiableException(string text = null) : base(text) { }
	}

	/// <summary>
	/// Exception thrown when an IDI object is expected to be read only but is not
	/// </summary>
	public class UnsettableException : Exception
	{
		/// <summary>
		/// Create an exception
		/// </summary>
		public UnsettableException(string text = null) : base(text) { }
	}

	/// <summary>
	/// This usually indicates a problem with the design.
	/// Should never be thrown by a released version
	/// </summary>
	public class ImplementationException : Exception
	{
		/// <summary>
		/// Create an exception
		/// </summary>
		public ImplementationException() { }

		/// <summary>
		/// Create an exception
		/// </summary>
		/// <param name="msg">Message as to why it is invalid</param>
		public ImplementationException(string msg) : base(msg) { }

		/// <summary>
		/// Create an exception
		/// </summary>
		/// <param name="msg">Message as to why it is invalid</param>
		/// <param name="innerException">Inner exception to wrap with this one</param>
		public ImplementationException(string msg, Exception innerException) : base(msg, innerException) { }
	}

	/// <summary>
	/// General exceptions related to IDI SDK
	/// </summary>
	public class IdiException : Exception
	{
		public IdiExceptionType IdiType { get; set; }
		/// <summary>
		/// Create an exception
		/// </summary>
		/// <param name="idiType">Type of exception</param>
		public IdiException(IdiExceptionType idiType)
		{
			IdiType = idiType;
		}
		/// <summary>
		/// Create an exception
		/// </summary>
		/// <param name="msg">Message as to why it is invalid</param>
		/// <param name="idiType">Type of exception</param>
		public IdiException(string msg, IdiExceptionType idiType) : base(msg)
		{
			IdiType = idiType;
		}
		/// <summary>
		/// Create an exception
		/// </summary>
		/// <param name="msg">Message as to why it is invalid</param>
		/// <param name="idiType">Type of exception</param>
		/// <param name="innerException">Inner exception to wrap with this one</param>
		public IdiException(string msg, IdiExceptionType idiType, Exception innerException) : base(msg, innerException)
		{
			IdiType = idiType;
		}
	}

	/// <summary>
	/// Exception thrown when a structure object is added to a parent that the catalogue does not allow for it
	/// </summary>
	public class UnsupportedStructureObjectParentException : Exception
	{
		public int StructureObjectId { get; }

		/// <summary>
		/// Create an exception
		/// </summary>
		/// <param name="structureObjectId">The id of the parent structure object</param>
		public UnsupportedStructureObjectParentException(int structureObjectId) : base($"The structure object {structureObjectId} cannot be the parent of this structure object.")
		{
			StructureObjectId = structureObjectId;
		}
	}
}
