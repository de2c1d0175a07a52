// Stand-in for MAUI's Device (Microsoft.Maui.Controls): the served package's net10.0 build throws
// NotImplementedInReferenceAssemblyException. The device played here is an Android phone.
namespace Microsoft.Maui.Controls
{
    public static class Device
    {
        public static string RuntimePlatform => "Android";
    }
}
