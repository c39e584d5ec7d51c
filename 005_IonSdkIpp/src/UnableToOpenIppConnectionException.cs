/*
 * Exception raised when an IPP connection cannot be opened, wrapping the underlying cause.
 */
using System;

namespace Ion.Sdk.Ipp {
	internal class UnableToOpenIppConnectionException : Exception {
		internal UnableToOpenIppConnectionException(Exception innerException) :
			base(p.ao("", 61487), innerException) {
		}
	}
}
