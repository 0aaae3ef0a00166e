// Stand-in for the third-party installers that the offers download and for the updater that an
// upgrade brings: it writes the arguments it was started with to setup.log beside itself and exits.
using System;
using System.IO;

namespace Setup
{
    class Program
    {
        static int Main(string[] args)
        {
            string strLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "setup.log");
            File.AppendAllText(strLog, string.Join(" ", args) + Environment.NewLine);
            return 0;
        }
    }
}
