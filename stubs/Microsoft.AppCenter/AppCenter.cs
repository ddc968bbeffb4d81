// Stand-in for Microsoft.AppCenter with Analytics and Crashes: the start, events and crash reports are printed;
// nothing is sent anywhere.
using System;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            Console.WriteLine("[AppCenter] started " + string.Join(", ", services.Select(service => service.Name)));
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name)
        {
            Console.WriteLine("[Analytics] " + name);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception)
        {
            Console.Error.WriteLine("[Crash] " + exception);
        }
    }
}
