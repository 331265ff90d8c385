/*
 * Exception thrown by the JSON serializer and its extension methods for null data, types with no
 * registered serializer, or failed conversions.
 */
using System;

namespace Prinelix.Serialization.Json
{
	public class JSerializerException : Exception
	{
		public JSerializerException() {}
		
		public JSerializerException(string message) : base(message) {}
		
		public JSerializerException(string message, Exception inner) : base (message, inner) {}
	}
}
