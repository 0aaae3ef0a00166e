// Stand-in for the vendor's offer, banner and upgrade servers, which can't be had. It serves the
// files of www/ on http://localhost:8080/, answers the offer feed with only its responsecacheid when
// the client already holds that cache, answers every banner language with www/banner/en.htm, serves
// the stand-in installer stubs/Setup as /setup.exe and packs it as the updater into /upgrade.zip.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;

namespace OfferServer
{
    class Program
    {
        static readonly string _strBaseDir = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string _strSetupPath = Path.Combine(_strBaseDir, "Setup.exe");

        static void Main()
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:8080/");
            listener.Start();
            Console.WriteLine("Stand-in offer server listening on " + string.Join(" ", listener.Prefixes));

            // The client keeps one response open while it asks for the same file again.
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                new Thread(() => Answer(context)).Start();
            } //while
        }

        /// <summary>
        /// Answer one request, with Content-Length, or 404.
        /// </summary>
        static void Answer(HttpListenerContext context)
        {
            string strPath = context.Request.Url.AbsolutePath;
            string strFile = Path.Combine(_strBaseDir, "www", strPath.TrimStart('/'));
            byte[] data = null;
            if (strPath == "/offers.xml")
            {
                data = Offers(strFile, context.Request.QueryString["cacheid"]);
            }
            else if (strPath == "/setup.exe")
            {
                data = File.ReadAllBytes(_strSetupPath);
            }
            else if (strPath == "/upgrade.zip")
            {
                data = UpgradeZip();
            }
            else if (File.Exists(strFile))
            {
                data = File.ReadAllBytes(strFile);
            }
            else if (strPath.StartsWith("/banner/") && strPath.EndsWith(".htm"))
            {
                // One banner page stands in for every language.
                data = File.ReadAllBytes(Path.Combine(_strBaseDir, "www", "banner", "en.htm"));
            } //if

            HttpListenerResponse response = context.Response;
            if (data == null)
            {
                response.StatusCode = 404;
                data = Encoding.UTF8.GetBytes("Not found");
            } //if
            if (strPath.EndsWith(".xml"))
            {
                response.ContentType = "text/xml";
            }
            else if (strPath.EndsWith(".htm"))
            {
                response.ContentType = "text/html";
            } //if
            response.ContentLength64 = data.Length;
            try
            {
                response.OutputStream.Write(data, 0, data.Length);
                response.Close();
            }
            catch (HttpListenerException)
            {
                // The client went away before the answer was sent.
            } //try
        }

        /// <summary>
        /// The offer feed, or only its responsecacheid when the client holds that cache already.
        /// </summary>
        static byte[] Offers(string strFile, string strCacheId)
        {
            byte[] data = File.ReadAllBytes(strFile);
            XmlDocument feed = new XmlDocument();
            feed.Load(new MemoryStream(data));
            XmlNode cacheId = feed.SelectSingleNode("//responsecacheid");
            if (cacheId != null && cacheId.InnerText == strCacheId)
            {
                return Encoding.UTF8.GetBytes(cacheId.OuterXml);
            } //if
            return data;
        }

        /// <summary>
        /// An upgrade package whose Updater folder holds the stand-in installer as updater.exe.
        /// </summary>
        static byte[] UpgradeZip()
        {
            byte[] exe = File.ReadAllBytes(_strSetupPath);
            using (MemoryStream ms = new MemoryStream())
            {
                using (ZipOutputStream zip = new ZipOutputStream(ms))
                {
                    zip.PutNextEntry(new ZipEntry("club_application/Updater/"));
                    zip.PutNextEntry(new ZipEntry("club_application/Updater/updater.exe"));
                    zip.Write(exe, 0, exe.Length);
                } //using
                return ms.ToArray();
            } //using
        }
    }
}
