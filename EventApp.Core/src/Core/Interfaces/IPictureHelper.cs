/*
 * Gives an image as a stream, and opens an image by URL on a page with a title and an orientation.
 */
using Microsoft.Maui.Controls;

namespace EventApp.Core.Interfaces;

public interface IPictureHelper
{
    Task<Stream> GetImageStreamAsync();
    void OpenImage(string url, Page p, string title, string imageOrientation);
}
