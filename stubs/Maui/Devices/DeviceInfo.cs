// Stand-in for MAUI's DeviceInfo (Microsoft.Maui.Devices): the served package's net10.0 build throws
// NotImplementedInReferenceAssemblyException. The device stand-in is a phone.
namespace Microsoft.Maui.Devices
{
    /// <summary>
    /// The kind of device, compared by name as MAUI's struct is.
    /// </summary>
    public readonly struct DeviceIdiom
    {
        readonly string name;

        DeviceIdiom(string name)
        {
            this.name = name;
        }

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");
        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");

        public override string ToString() => name ?? "Unknown";
    }

    public static class DeviceInfo
    {
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
    }
}
