/*
 * Shows a progress dialog with a message and dismisses it again.
 */
namespace EventApp.Core.Interfaces
{
    public interface IShowProgressDialog
    {
        void showDialog(string message);
        void dissmissDialog();
    }
}
