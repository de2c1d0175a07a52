namespace Ixvovik.Android
{
    using _Microsoft.Android.Resource.Designer;

    /// <summary>
    /// Helper class to reference a resource from code.
    /// </summary>
    public class Resource : ResourceConstant
    {
    }
}
