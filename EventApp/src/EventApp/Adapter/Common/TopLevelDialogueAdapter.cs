/*
 * Shows DialogueItemModel cards in a RecyclerView, inflating each card from toplevel_card_view and
 * binding it through a DialogueHolder. Every holder gets the shared event info and a click
 * callback. Holder clicks come back out as the ItemClick event with an int argument. updateList
 * swaps in new contents and lets DialogueDiff send only the needed change notifications. In that
 * diff, items match by DialogueItemId, and their contents match when their JSON serializations are
 * equal.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter.ViewHolder;
using EventApp.Models;
using RenleDex.Standard.Model;
using Newtonsoft.Json;

namespace EventApp.Adapter.Common;

public class TopLevelDialogueAdapter : RecyclerView.Adapter
{
    /// <summary>
    /// ItemCount and OnBindViewHolder read this same list, so any outside edit made without
    /// notifying the adapter leaves the view out of step.
    /// </summary>
    public List<DialogueItemModel> DialogueItemModelList;
    public AllEvents _eventInfo;
    public event EventHandler<int> ItemClick;

    public TopLevelDialogueAdapter(AllEvents _eventInfo)
    {
        this._eventInfo = _eventInfo;
        DialogueItemModelList = new List<DialogueItemModel>();
    }

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        // Passing the parent with attachToRoot false gives the card correct layout params while
        // leaving it to RecyclerView to attach the view.
        return new DialogueHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.toplevel_card_view,
            parent, false), OnClick, _eventInfo);
    }

    private void OnClick(int obj)
    {
        // Because of the null check, clicks are ignored while no handler is subscribed.
        ItemClick?.Invoke(this, obj);
    }

    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
        (holder as DialogueHolder).BindText(DialogueItemModelList[position]);
    }

    public override int ItemCount => DialogueItemModelList.Count;

    public void updateList(List<DialogueItemModel> newList)
    {
        // The diff must run before Clear, because DialogueDiff keeps a reference to this same list
        // as its old list.
        var result = DiffUtil.CalculateDiff(new DialogueDiff(DialogueItemModelList, newList));
        DialogueItemModelList.Clear();
        DialogueItemModelList.AddRange(newList);
        // Notifications go out only after the swap, so the adapter already reports the new count.
        result.DispatchUpdatesTo(this);
    }
}

public class DialogueDiff : DiffUtil.Callback
{
    List<DialogueItemModel> list;
    List<DialogueItemModel> newList;

    public DialogueDiff(List<DialogueItemModel> list, List<DialogueItemModel> newList)
    {
        this.list = list;
        this.newList = newList;
    }

    public override int OldListSize => list.Count;

    public override int NewListSize => newList.Count;

    public override bool AreContentsTheSame(int oldItemPosition, int newItemPosition)
    {
        // Items with the same id but any differing serialized field compare unequal and get
        // rebound.
        return JsonConvert.SerializeObject(list[oldItemPosition])
            .Equals(JsonConvert.SerializeObject(newList[newItemPosition]));
    }

    public override bool AreItemsTheSame(int oldItemPosition, int newItemPosition)
    {
        return list[oldItemPosition].DialogueItemId == newList[newItemPosition].DialogueItemId;
    }
}
