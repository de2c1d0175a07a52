/*
 * Opens the device calendar's insert screen filled with a program item's title, description, place
 * and start and end times; a null item does nothing.
 */
using RenleDex.Standard.Model;

namespace EventApp
{
    /// <summary>
    /// Hands a session to the phone's calendar app as a new event to save.
    /// </summary>
    public static class AddtoCalendar
    {
        public static void AddEventoCalendar(Activity activity, ProgramItems item)
        {
            if (item == null)
            {
                return;
            }
            var intent = new Intent(Intent.ActionInsert);
            intent.SetData(Android.Net.Uri.Parse("content://com.android.calendar/events"));
            intent.PutExtra("title", item.Title);
            intent.PutExtra("description", item.Description);
            // Empty parts are skipped. For example, Location "Hall A", an empty Address and City
            // "Oslo" give "Hall A, Oslo".
            intent.PutExtra("eventLocation", string.Join(", ", new[] { item.Location, item.Address, item.City }.Where(x => !string.IsNullOrEmpty(x))));
            // DateTimeOffset treats a DateTime of unspecified kind as local time before converting
            // it to Unix milliseconds.
            intent.PutExtra("beginTime", new DateTimeOffset(item.StartDate).ToUnixTimeMilliseconds());
            intent.PutExtra("endTime", new DateTimeOffset(item.EndDate).ToUnixTimeMilliseconds());
            activity.StartActivity(intent);
        }
    }
}
