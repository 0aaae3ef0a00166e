using System.IO;

namespace ICSharpCode.SharpZipLib.Zip
{
	#region DiskDataSource
	/// <summary>
	/// Encapsulates access to data for a file on disk.
	/// </summary>
	public class DynamicDiskDataSource : IDynamicDataSource
	{
		#region IDynamicDataSource Members
		/// <summary>
		/// Get a source for an <see cref="ZipEntry"/> given its file name on disk.
		/// </summary>
		/// <param name="entry">The <see cref="ZipEntry"/> being updated.</param>
		/// <param name="name">The name of the file on disk.</param>
		/// <returns>Returns a <see cref="Stream">stream</see> to use for supplying data; null if no data is required.</returns>
		public Stream GetSource(ZipEntry entry, string name)
		{
			Stream result = null;
			// A null name means the entry needs no data, so null is returned and no file is
			// opened.
			if ( name != null ) {
				// The caller owns the returned stream and must dispose of it.
				result = File.OpenRead(name);
			}

			return result;
		}
		#endregion
	}
	#endregion

}
