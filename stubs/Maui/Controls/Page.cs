// Stand-in for MAUI's Page (Microsoft.Maui.Controls): the code only names it as a parameter type.
namespace Microsoft.Maui.Controls
{
    public class Page
    {
    }
}
