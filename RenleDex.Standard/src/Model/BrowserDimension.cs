/*
 * Width and height pair for a browser view, as plain integers.
 */
namespace RenleDex.Standard.Model
{
    public class BrowserDimension
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
