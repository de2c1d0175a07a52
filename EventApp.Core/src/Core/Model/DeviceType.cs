/*
 * Device platform kinds with fixed numeric values, starting at 0.
 */
namespace EventApp.Core.Model;
public enum DeviceType
{
    IPhone = 0,
    Web = 1,
    AndroidFCM = 2
}
