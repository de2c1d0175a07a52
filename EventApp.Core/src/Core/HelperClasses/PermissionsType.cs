/*
 * Device sources a permission is asked for: the camera or the gallery.
 */
namespace EventApp.Core.HelperClasses
{
    public enum PermissionsType
    {
        Camera,
        Gallery
    }
}
