// Stand-in for MAUI's Android host activity (Microsoft.Maui.MauiAppCompatActivity); the app only looks at its type.
namespace Microsoft.Maui
{
    public partial class MauiAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
    }
}
