/*
 * Shows a ticket line as its quantity and name, so quantity 2 and name "VIP" read "2 x VIP", and
 * reuses that text as the accessibility description. The icon view is looked up, but binding
 * leaves it as the layout defines it.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EventApp.HelperClasses;
using RenleDex.Standard.Model;

namespace EventApp.Adapter.ViewHolder
{
    public class TicketHolder : RecyclerView.ViewHolder
    {
        public TextView TicketName { get; internal set; }
        public ImageView TicketIcon { get; internal set; }

        public TicketHolder(View itemView) : base(itemView)
        {
            TicketName = itemView.FindViewById<TextView>(Resource.Id.ticketName);
            TicketIcon = itemView.FindViewById<ImageView>(Resource.Id.ticketIcon);
        }

        internal void BindText(TicketType ticketType)
        {
            TicketName.Text = ticketType.TicketQuantity.ToString() + " x " + ticketType.TicketName;
            TicketName.ContentDescription = TicketName.Text;
        }
    }
}
