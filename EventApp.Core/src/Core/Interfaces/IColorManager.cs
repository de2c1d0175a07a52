/*
 * Foreground and background colors, plain and themed, plus whether the background color is dark.
 */
using Microsoft.Maui.Graphics;

namespace EventApp.Core.Interfaces;

public interface IColorManager
{
    Color GetForegroundColor();
    Color GetBackgroundColor();
    bool IsBackgroundColorDark();
    
    Color GetThemedForegroundColor();
    Color GetThemedBackgroundColor();
}
