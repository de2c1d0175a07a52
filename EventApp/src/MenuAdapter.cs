/*
 * Feeds a list of MenuItem rows to a RecyclerView. OnCreateViewHolder inflates a row and hands it
 * OnClick, which raises ItemClick with the tapped position. OnBindViewHolder passes each row its
 * item plus the adapter's shared branding, dialogue count and selected Id. updateList swaps in a
 * new list and lets DiffUtil, through MenuItemDiff, update only the rows that changed.
 */
using System;
using AndroidX.RecyclerView.Widget;
using RenleDex.Standard.Model;
using System.Collections.Generic;
using Android.Views;
using RenleDex.Standard.HelperClasses;
using Newtonsoft.Json;
using Android.Widget;
using EventApp;
using Resource = EventApp.Resource;

public class MenuAdapter : RecyclerView.Adapter
{
    List<MenuItem> menuItem;
    CustomBranding _customBranding;
    public int count = 0;
    public int pinnedItemClick = 0;
    public string currentItem;
    public event EventHandler<int> ItemClick;
    public MenuAdapter()
    {
        menuItem = new List<MenuItem>();
    }

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        return new MenuViewHolder(
            
            LayoutInflater
                .From(parent.Context)
                .Inflate(Resource.Layout.MenuItem, parent, false),
            OnClick);

    }


    

    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
       

        (holder as MenuViewHolder).Bind(menuItem[position],_customBranding,count,currentItem);
    }

    public void updateColor(CustomBranding customBranding)
    {
        _customBranding = customBranding;
        NotifyDataSetChanged();
    }

    /// <summary>
    /// Only stores the count; rows show it the next time they are bound, such as after updateColor
    /// or updateList.
    /// </summary>
    public void updateDialogueCount(int count)
    {
        this.count = count;
    }

    public void updateSelectedItem(string currentItem)
    {
        this.currentItem = currentItem;

    }

    public override int ItemCount => menuItem.Count;

    void OnClick(int position)
    {
        ItemClick?.Invoke(this, position);
    }

    public void updateList(List<MenuItem> newList)
    {
        // The diff must be worked out before Clear, because MenuItemDiff reads the same list
        // object that Clear empties; clearing first would make the old list look empty.
        var diffResult = DiffUtil.CalculateDiff(new MenuItemDiff(menuItem, newList));
        menuItem.Clear();
        // A copy is kept so later changes to the caller's list do not reach the adapter without a
        // diff.
        this.menuItem = new List<MenuItem>(newList);
        diffResult.DispatchUpdatesTo(this);
    }
}


public class MenuItemDiff : DiffUtil.Callback
{
    List<MenuItem> list;
    List<MenuItem> newList;

    public MenuItemDiff(List<MenuItem> list, List<MenuItem> newList)
    {
        this.list = list;
        this.newList = newList;
    }

    public override int OldListSize => list.Count;

    public override int NewListSize => newList.Count;

    /// <summary>
    /// Any changed property, IsSelected or IsVisible included, makes the JSON text differ, so the
    /// row is rebound.
    /// </summary>
    public override bool AreContentsTheSame(int oldItemPosition, int newItemPosition)
    {
        return JsonConvert
            .SerializeObject(list[oldItemPosition])
            .Equals(JsonConvert
                .SerializeObject(newList[newItemPosition]));
    }

    public override bool AreItemsTheSame(int oldItemPosition, int newItemPosition)
    {
        return list[oldItemPosition].Id == newList[newItemPosition].Id;
    }
}
