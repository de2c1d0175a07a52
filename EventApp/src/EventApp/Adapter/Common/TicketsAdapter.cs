/*
 * Shows TicketType entries in a RecyclerView, one TicketHolder per row, with no click handling.
 */
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.ViewHolder;
using RenleDex.Standard.Model;

namespace EventApp.Adapter.Common
{
    public class TicketsAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The constructor replaces this empty list with the caller's own list, and ItemCount reads
        /// that list live, so the adapter shows whatever it holds at bind time.
        /// </summary>
        public List<TicketType> TicketList = new List<TicketType>();

        public TicketsAdapter(List<TicketType> ticketList)
        {
            TicketList = ticketList;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.TicketsItemChild, parent, false);
            return new TicketHolder(itemView);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as TicketHolder).BindText(TicketList[position]);
        }

        public override int ItemCount => TicketList.Count;
    }
}
