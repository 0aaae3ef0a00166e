using System.IO;

namespace ICSharpCode.SharpZipLib.Zip
{
	#region DiskDataSource

	/// <summary>
	/// Encapsulates access to a single file.
	/// </summary>
	public class StaticDiskDataSource : IStaticDataSource
	{
		#region Constructors
		/// <summary>
		/// Initialise a new instance of the <see cref="StaticDiskDataSource"/> class.
		/// </summary>
		/// <param name="fileName">Filename to obtain data from.</param>
		public StaticDiskDataSource(string fileName)
		{
			// The file is not checked here. A missing or locked file only fails when GetSource is
			// called.
			fileName_ = fileName;
		}
		#endregion

		#region IStaticDataSource Members
		/// <summary>
		/// Get a stream providing data for a file.
		/// </summary>
		/// <returns>A stream.</returns>
		public Stream GetSource()
		{
			// Each call opens a new read-only stream, which the caller must dispose.
			return File.OpenRead(fileName_);
		}
		#endregion

		#region Instance fields
		string fileName_;
		#endregion
	}
	#endregion
}
