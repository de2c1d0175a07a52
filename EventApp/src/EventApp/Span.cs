/*
 * Holds one range of text from Start to End, with its text, Guid and LinkSpan.
 */
using EventApp.HelperClasses;
using Java.Lang;

namespace EventApp;


public class Span
{
    public string Guid { get; set; }
    public int Start { get; set; }
    public int End { get; set; }
    public string Text { get; set; }
    public LinkSpan LinkSpan { get; set; }
}
