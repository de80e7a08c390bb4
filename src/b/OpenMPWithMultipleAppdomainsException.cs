/*
 * Exception type with only a parameterless constructor and the serialization constructor, so it
 * carries the default message.
 */
using System;
using System.Runtime.Serialization;

namespace b
{
	[Serializable]
	internal class OpenMPWithMultipleAppdomainsException : Exception
	{
		public OpenMPWithMultipleAppdomainsException()
		{
		}

		protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
