extern alias ziplib;

using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using Zip = ziplib::ICSharpCode.SharpZipLib.Zip;

namespace BriroNex.Tests
{
    public class DiskDataSourceTests
    {
        [Fact]
        public void ZipFileTakesTheFilesOfBothDataSources()
        {
            string strDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(strDir);
            string strStatic = Path.Combine(strDir, "static.txt");
            string strDynamic = Path.Combine(strDir, "dynamic.txt");
            File.WriteAllText(strStatic, "static data");
            File.WriteAllText(strDynamic, "dynamic data");

            // The zip types come through the ziplib alias, not the plain using, because both name
            // ICSharpCode.SharpZipLib.Zip.
            using (Zip.ZipFile zip = Zip.ZipFile.Create(Path.Combine(strDir, "test.zip")))
            {
                zip.BeginUpdate(new Zip.DiskArchiveStorage(zip), new DynamicDiskDataSource());
                zip.Add(new StaticDiskDataSource(strStatic), "static.txt");
                zip.Add(strDynamic, "dynamic.txt");
                // Entries can be read back only after the commit has written the archive.
                zip.CommitUpdate();

                foreach (string strName in new[] { "static.txt", "dynamic.txt" })
                {
                    using (StreamReader sr = new StreamReader(zip.GetInputStream(zip.GetEntry(strName))))
                    {
                        Assert.Equal(File.ReadAllText(Path.Combine(strDir, strName)), sr.ReadToEnd());
                    }
                }
            }
            // This is reached only when every assert passes, so a failing run leaves the temporary
            // folder behind.
            Directory.Delete(strDir, true);
        }
    }
}
