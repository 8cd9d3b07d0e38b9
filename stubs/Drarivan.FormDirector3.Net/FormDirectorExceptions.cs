// Stand-in for the FormDirector wrapper's own exception base and read-error types, which the
// wrapper (Drarivan.FormDirector3.Net) throws but the tree lacks. Compiled into Drarivan.FormDirector3.Net itself, since
// they are part of that assembly's public namespace. Written from the callers only.
using System;
using System.Runtime.Serialization;

namespace Drarivan.FormDirectorSdk
{
	[Serializable]
	public class FormDirectorException : Exception
	{
		public FormDirectorException()
		{
		}

		public FormDirectorException(String message)
			: base(message)
		{
		}

		public FormDirectorException(Int32 errorNumber, String message)
			: base(message)
		{
		}

		public FormDirectorException(String message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected FormDirectorException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	[Serializable]
	public sealed class InternalErrorException : FormDirectorException
	{
		public InternalErrorException(String message) : base(message) { }
		public InternalErrorException(Int32 errorNumber, String message) : base(errorNumber, message) { }
		private InternalErrorException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public sealed class FormDefinitionReadException : FormDirectorException
	{
		public FormDefinitionReadException(Int32 errorNumber, String message) : base(errorNumber, message) { }
		private FormDefinitionReadException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public sealed class FormSetReadException : FormDirectorException
	{
		public FormSetReadException(Int32 errorNumber, String message) : base(errorNumber, message) { }
		private FormSetReadException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public sealed class GeneralReadException : FormDirectorException
	{
		public GeneralReadException(Int32 errorNumber, String message) : base(errorNumber, message) { }
		private GeneralReadException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
