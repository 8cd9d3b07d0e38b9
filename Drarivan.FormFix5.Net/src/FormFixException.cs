using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace Drarivan.FormFixSdk
{
	/// <summary>
	/// FormFix exception-type.
	/// </summary>
	[Serializable]
	public class FormFixException : Exception
	{
		private ErrorNumber errorNumber;

		/// <summary>
		/// Constructor.
		/// </summary>
		public FormFixException() : base()
		{
		}
	
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="number">An error number code from <see cref="ErrorNumber"/></param>
		/// <param name="message">A message to go with the error</param>
		public FormFixException(ErrorNumber number, string message) : base(message)
		{
			errorNumber = number;
		}
	
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">A message to go with the error</param>
		public FormFixException(string message) : base(message)
		{
		}
	
		/// <summary>
		/// Construtor.
		/// </summary>
		/// <param name="message">A message about the error</param>
		/// <param name="inner">The inner exception, eg. the true cause of the error</param>
		public FormFixException(string message, Exception inner) : base(message, inner)
		{
		}

		/// <summary>
		/// The <see cref="ErrorNumber"/> code from this exception.
		/// </summary>
		public ErrorNumber ErrorNumber
		{
			get
			{
				return errorNumber;
			}
		}

		/// <summary>
		/// When overridden in a derived class, sets the <see cref="SerializationInfo"/> with
		/// information about the exception.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized
		/// object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="StreamingContext"/> that contains contextual
		/// information about the source or destination.</param>
		/// <exception cref="ArgumentNullException">If info is a null reference.</exception>
		[SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			if (info == null)
				throw new ArgumentNullException("info");

			// The error number is stored under the key "errorNumber".
			info.AddValue("errorNumber", errorNumber);
		}
		
		/// <summary>
		/// Construtor.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized
		/// object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="StreamingContext"/> that contains contextual
		/// information about the source or destination.</param>
		protected FormFixException(SerializationInfo info, StreamingContext context):
			base(info, context)
		{
		}

		/// <summary>
		/// This always throws and never returns, and callers rely on that to stop after a failed
		/// native call.
		/// </summary>
		internal static void ThrowErrorInfo(ErrorInfo errorInfo)
		{
			// For common exceptions, separate out unique exception types.
			switch ((ErrorNumber)errorInfo.Number)
			{
				case ErrorNumber.NullArgument:
					throw new System.ArgumentNullException(errorInfo.Message);
				case ErrorNumber.ParmRange:
					throw new System.ArgumentOutOfRangeException(errorInfo.Message);
				case ErrorNumber.NullImage:
					throw new System.InvalidOperationException(errorInfo.Message);
				case ErrorNumber.BadEnumeration:
					throw new System.ComponentModel.InvalidEnumArgumentException(errorInfo.Message);
				case ErrorNumber.OutOfMemory:
					throw new System.OutOfMemoryException(errorInfo.Message);
				// The native message is dropped here and replaced by the fixed DisposeException
				// text.
				case ErrorNumber.NotInitialized:
					// This is thrown when the element is already Disposed.  Don't throw
					// the real exception.
					throw new DisposeException();
				// Any other code keeps both its number and the native message.
				default:
					throw new FormFixException((ErrorNumber)errorInfo.Number, errorInfo.Message);
			}
		}
	}

	/// <summary>
	/// Dispose exception-type.
	/// </summary>
	[Serializable]
	public class DisposeException : FormFixException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DisposeException() : base(ErrorNumber.NotInitialized, "This object has been Disposed and can no longer be used.")
		{
		}
	
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">The error message.</param>
		public DisposeException(string message) : base(message)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">The error message.</param> 
		/// <param name="inner">The inner exception that led up to this one.</param>
		public DisposeException(string message, Exception inner) : base(message, inner)
		{
		}
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized
		/// object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="StreamingContext"/> that contains contextual
		/// information about the source or destination.</param>
		protected DisposeException(SerializationInfo info, StreamingContext context):
			base(info, context)
		{
		}
	}
}
