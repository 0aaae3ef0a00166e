using System;
using System.IO;

namespace ICSharpCode.SharpZipLib.Zip
{

	#region BaseStorage
	/// <summary>
	/// BaseArchiveStorage provides a common base for both fixed and disk based storage systems.
	/// </summary>
	public abstract class BaseArchiveStorage : IArchiveStorage
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="BaseArchiveStorage"/> class.
		/// </summary>
		/// <param name="updateMode">The storage update mode wished for.</param>
		protected BaseArchiveStorage(FileUpdateMode updateMode)
		{
			// The mode is fixed at construction and is the only state this base class keeps.
			updateMode_ = updateMode;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Get the update mode applicable.
		/// </summary>
		public FileUpdateMode UpdateMode
		{
			// Derived storage classes can consult this to decide how to handle updates.
			get { return updateMode_; }
		}
		#endregion

		#region IArchiveStorage Members
		/// <summary>
		/// Obtain the best <see cref="Stream"/> for temporary output.
		/// </summary>
		/// <returns>Returns the temporary output stream.</returns>
		public abstract Stream GetTemporaryOutput();

		/// <summary>
		/// Convert a temporary output stream to a final stream.
		/// </summary>
		/// <returns>Returns the final output stream.</returns>
		public abstract Stream ConvertTemporaryToFinal();

		/// <summary>
		/// Make a temporary copy of a stream.
		/// </summary>
		/// <param name="stream">The <see cref="Stream"/> to copy.</param>
		/// <returns>Returns a temporary output <see cref="Stream"/> that is a copy of the input.</returns>
		public abstract Stream MakeTemporaryCopy(Stream stream);

		/// <summary>
		/// Return a stream suitable for performing direct updates on the original source.
		/// </summary>
		/// <param name="stream">The current stream.</param>
		/// <exception cref="ZipException">Thrown if a stream is unobtainable for direct updates.</exception>
		/// <returns>Returns a stream suitable for direct updating.</returns>
		/// <remarks>If the <paramref name="stream"/> passed can be updated directly it should be returned unchanged. For example
		/// a memory based storage class could return the <paramref name="stream">input</paramref> unchanged.
		/// </remarks>
		public abstract Stream OpenForDirectUpdate(Stream stream);

		/// <summary>
		/// Disposes this instance.
		/// </summary>
		public abstract void Dispose();
		#endregion

		#region Instance Fields
		/// <summary>
		/// Readonly, so the mode cannot change after construction. Every call on an instance sees
		/// the same value.
		/// </summary>
		readonly FileUpdateMode updateMode_;
		#endregion
	}
	#endregion

}
