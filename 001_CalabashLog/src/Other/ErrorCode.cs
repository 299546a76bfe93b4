namespace Calabash.Log.Other
{
	/// <summary>
	/// Error codes that can be passed to the <see cref="Calabash.Log.Inerface.IErrorHandler"/>.
	/// </summary>
	public enum ErrorCode
	{
		/// <summary>
		/// A general error.
		/// </summary>
		GenericFailure,

		/// <summary>
		/// Error while writing.
		/// </summary>
		WriteFailure,

		/// <summary>
		/// Failed to flush file.
		/// </summary>
		FlushFailure,

		/// <summary>
		/// Failed to close file.
		/// </summary>
		CloseFailure,

		/// <summary>
		/// Unable to open output file.
		/// </summary>
		FileOpenFailure,

		/// <summary>
		/// No layout set.
		/// </summary>
		MissingLayout,

		/// <summary>
		/// Failed to parse address.
		/// </summary>
		AddressParseFailure
	}
}
