/*
 * Platform hook that passes context to a MAUI page, or removes it.
 */
namespace EventApp.Core.Interfaces;
public interface IHandleNavigationiOS
{
    void RemoveContext(Microsoft.Maui.Controls.Page p);
    void PassContext(Microsoft.Maui.Controls.Page p);
}
