// Stand-in for android.os.Build: the device's maker and model come from the device settings.
namespace Android.OS
{
    public static class Build
    {
        public static string Manufacturer => StandIn.Device.Settings.Manufacturer;
        public static string Model => StandIn.Device.Settings.Model;

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public enum BuildVersionCodes
    {
        Tiramisu = 33
    }
}
