// Stand-in for Android Goodies' AGGPS, written for this project (not the library): a GPS device whose state the host or a test sets.
using System;

namespace DeadMosquito.AndroidGoodies
{
    public static class AGGPS
    {
        public class Location
        {
            internal Location(double longitude, double latitude)
            {
                Longitude = longitude;
                Latitude = latitude;
            }

            public double Latitude { get; }
            public double Longitude { get; }
            public float Bearing { get; }
        }

        static bool gpsEnabled = true;
        static Location lastKnown;
        static Action<Location> onLocationChanged;

        public static bool IsGPSEnabled()
        {
            return gpsEnabled;
        }

        public static Location GetLastKnownGPSLocation()
        {
            return lastKnown;
        }

        public static void RequestLocationUpdates(long minTime, float minDistance, Action<Location> onLocationChanged)
        {
            AGGPS.onLocationChanged = onLocationChanged;
        }

        public static void RemoveUpdates()
        {
            onLocationChanged = null;
        }

        // Host side: the start program's "gps on" / "gps off" lines, or a test.
        public static void SetGPSEnabled(bool enabled)
        {
            gpsEnabled = enabled;
        }

        // Host side: the start program's "gps LON LAT" line, or a test. Delivers the fix to a requested callback at once.
        public static void SetLocation(double longitude, double latitude)
        {
            lastKnown = new Location(longitude, latitude);
            onLocationChanged?.Invoke(lastKnown);
        }

        // Host side: GPS on, no last known location, no callback.
        public static void Reset()
        {
            gpsEnabled = true;
            lastKnown = null;
            onLocationChanged = null;
        }
    }
}

namespace DeadMosquito.AndroidGoodies.Internal
{
    // Only here so that `using DeadMosquito.AndroidGoodies.Internal;` in src/ resolves; nothing in it is used.
    internal static class InternalNamespace
    {
    }
}
