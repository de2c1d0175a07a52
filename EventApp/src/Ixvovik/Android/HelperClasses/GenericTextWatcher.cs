/*
 * Text watcher for a chain of one-character EditText boxes. After a character is typed, focus
 * jumps to the next box, and when a box overflows only the last typed character is kept. Every
 * change also calls the owning activity's CheckOtp.
 */
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using EventApp;

namespace Ixvovik.Android.HelperClasses
{
    public class GenericTextWatcher : Java.Lang.Object, global::Android.Text.ITextWatcher
    {
        public delegate void LoadMoreEventHandler(object sender, bool s);

        public event LoadMoreEventHandler LoadMoreEvent;
        private EditText etCurrent, etNext;
        RegistrationCodeActivity ctx;
        public GenericTextWatcher(RegistrationCodeActivity ctx, EditText etCurrent, EditText etNext)
        {
            this.ctx = ctx;
            this.etCurrent = etCurrent;
            this.etNext = etNext;
        }

        public void AfterTextChanged(IEditable s)
        {
            // etNext is null for the last box, so focus stays there.
            if (etNext != null && s.Length() == 1)
            {
                etNext.RequestFocus();
            }

            // Example: the box holds "4" and "7" is typed after it, giving "47". The box is reset
            // to "7" with the cursor after it. Setting Text fires this watcher again, now with
            // length 1.
            if (s.Length() > 1)
            {
                String enteredValue = s.CharAt(s.Length() - 1).ToString();
                // Update EditText value
                etCurrent.Text = enteredValue;
                etCurrent.SetSelection(1);
            }
        }

        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
        }

        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
            // This runs on every change, including the reset made in AfterTextChanged, so one
            // keystroke can call CheckOtp twice.
            ctx.CheckOtp();

        }
    }
}
