// Part of the stand-in for ODOTPWWrappers (see PWWrappers.cs): what the installed programs tell.
// No ProjectWise client and no Bentley CAD program is installed here, so it finds no programs, no
// install path and no supported ProjectWise version.
using System.Collections.Generic;

namespace ODOTPWWrappers.Resources
{
    public static class PWSettings
    {
        public class ConnectPrograms
        {
            public string Name { get; set; }
            public string apppath { get; set; }
        }

        public static List<ConnectPrograms> getInstalledConnectPrograms()
        {
            return new List<ConnectPrograms>();
        }

        public static string getPWInstalledPath()
        {
            return "";
        }

        public static bool isPWVersionSupported()
        {
            return false;
        }
    }
}
