/*
 * Checks for on-screen navigation keys and reports the navigation bar height as a float.
 */
namespace EventApp.Core.Interfaces
{
    public interface ICheckSoftKeys
    {
        bool HasSoftKeys();

        float CalculateNavigationBarHeight();
    }
}
