using System;
using Calabash.Log.Other;

namespace Calabash.Log.Inerface
{
	/// <summary>
	/// Appenders may delegate their error handling
	/// to <see cref="IErrorHandler"/>.
	/// </summary>
	public interface IErrorHandler
	{
		/// <summary>
		/// Handles the error and information about the error condition
		/// associated with the exception and error code.
		/// </summary>
		/// <param name="message">the message associated with the error</param>
		/// <param name="e">the <see cref="Exception"/> that was thrown when the error occurred</param>
		/// <param name="errorCode">the error code associated with the error</param>
		void Error(string message, Exception e, ErrorCode errorCode);

		/// <summary>
		/// Handles the error and information about the error condition
		/// associated with the exception.
		/// </summary>
		/// <param name="message">the message associated with the error</param>
		/// <param name="e">the <see cref="Exception"/> that was thrown when the error occurred</param>
		void Error(string message, Exception e);

		/// <summary>
		/// Handles the error and information about the error condition.
		/// </summary>
		/// <param name="message">the message associated with the error</param>
		void Error(string message);
	}
}
