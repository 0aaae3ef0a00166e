using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace BriroNex.Tests
{
    public class EulaTests
    {
        [Fact]
        public void EveryLanguageOfTheListHasAnRtfEula()
        {
            // Five levels up from the test output folder reach the repository root, so this
            // depends on how deep that output folder lies.
            string strSource = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "src", "BriroNex", "MainWindow.xaml");
            XNamespace ns = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
            string[] tags = XDocument.Load(strSource).Descendants(ns + "ComboBoxItem").Select(item => (string)item.Attribute("Tag")).ToArray();
            // This count must change whenever a language is added to or removed from the list.
            Assert.Equal(16, tags.Length);

            // The folder rule of MainWindow.LoadLang, in the output that holds BriroNex.exe
            string strExeDir = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string strTag in tags)
            {
                // A Tag must be a numeric LCID; a missing or non-numeric Tag throws here, and an
                // unknown LCID throws CultureNotFoundException.
                CultureInfo ci = new CultureInfo(Convert.ToInt32(strTag));
                // Chinese keeps the full name, since zh-CN and zh-TW share "zh". For example, 2052
                // gives "zh-CN", while 1031 gives "de".
                string strLang = ci.TwoLetterISOLanguageName == "zh" ? ci.Name : ci.TwoLetterISOLanguageName;
                string strEula = Path.Combine(strExeDir, strLang, "eula.rtf");
                Assert.True(File.Exists(strEula), strEula);
                Assert.StartsWith(@"{\rtf1", File.ReadAllText(strEula));
            }
        }
    }
}
