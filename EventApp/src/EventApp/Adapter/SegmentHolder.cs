/*
 * Binds one question row in a RecyclerView and writes the user's answer back into a shared list of
 * SegmentResponse objects. BindText shows either a free-text field or a spinner of choices,
 * depending on the segment type, and restores any saved answer. The TextChanged and ItemSelected
 * handlers find the response by the segment Id stored in the view's Tag and pass it to onClick.
 * The holder keeps the caller's lists, so the handlers change the caller's response objects in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using RenleDex.Standard.Model;

namespace EventApp.Adapter
{
    public class SegmentHolder : RecyclerView.ViewHolder
    {
        List<SegmentResponse> segmentResponses;
        TextView QuestionTitle;
        EditText UserResponse;
        Spinner UserSelection;
        private Action<SegmentResponse> onClick;
        private List<Segment> items;

        public SegmentHolder(View itemview, List<Segment> items, Action<SegmentResponse> onClick, List<SegmentResponse> segmentResponses) : base(itemview)
        {
            this.items = items;
            this.segmentResponses = segmentResponses;
            this.onClick = onClick;

            QuestionTitle = itemview.FindViewById<TextView>(Resource.Id.QuestionTitle);
            UserResponse = itemview.FindViewById<EditText>(Resource.Id.UserResponse);
            UserSelection = itemview.FindViewById<Spinner>(Resource.Id.UserSelection);

            // Handlers are attached once per holder, not on each bind, so a recycled holder does
            // not collect duplicate subscriptions.
            UserResponse.TextChanged += SegmentQuestionAnswer_TextChanged;
            UserSelection.ItemSelected += Spinner_ItemSelected;
        }

        public void BindText(int Position)
        {
            try
            {
                QuestionTitle.Text = items[Position].Name;
                if (items[Position].Type == ChoiceType.FreeText)
                {
                    UserSelection.Visibility = ViewStates.Gone;
                    UserResponse.Visibility = ViewStates.Visible;
                    // The Tag carries the segment Id so the text handler can find the matching
                    // response without knowing the row position.
                    UserResponse.Tag = items[Position].Id;
                    if (segmentResponses.Any())
                    {
                        foreach (var item in segmentResponses)
                        {
                            if (item.Id == items[Position].Id)
                            {
                                // Setting Text here fires SegmentQuestionAnswer_TextChanged, which
                                // writes the same value back and invokes onClick.
                                UserResponse.Text = item.Value?.ToString();
                            }
                        }
                    }
                }
                else
                {
                    UserResponse.Visibility = ViewStates.Gone;
                    UserSelection.Visibility = ViewStates.Visible;

                    // The placeholder sits at index 0, which shifts every real choice by one:
                    // Choices[i] appears at spinner position i + 1.
                    List<string> lst = new List<string> { ItemView.Context.GetString(Resource.String.PleaseSelect) };
                    lst.AddRange(items[Position].Choices.Select(x => x.Name).ToList());

                    ArrayAdapter<string> adapter = new ArrayAdapter<string>(ItemView.Context, Resource.Layout.spinner_item, lst);

                    UserSelection.Tag = items[Position].Id;
                    adapter.SetDropDownViewResource(Resource.Layout.spinner_item);
                    UserSelection.Adapter = adapter;

                    if (segmentResponses.Any())
                    {
                        foreach (var selectedItem in segmentResponses)
                        {
                            if (selectedItem.Value != "" && selectedItem.Id == items[Position].Id)
                            {
                                // Example: a saved Value of 7 whose choice is at index 2 in
                                // Choices selects spinner position 3, and a Value of 0 leaves the
                                // placeholder. If no choice has that Id, FindIndex returns -1 and
                                // the selection becomes 0.
                                if (Convert.ToInt32(selectedItem.Value) != 0)
                                    UserSelection.SetSelection(items[Position].Choices.FindIndex(x => x.Id == Convert.ToInt32(selectedItem.Value)) + 1);
                            }

                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine("Exception stackTrace: " + ex.StackTrace);
            }
        }

        private void SegmentQuestionAnswer_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            Java.Lang.Object responseId = ((EditText)sender).Tag;

            var segmentResponse = segmentResponses.Where(x => x.Id == (int)responseId).FirstOrDefault();
            if (segmentResponse != null)
            {
                segmentResponse.Value = ((EditText)sender).Text;
            }

            // onClick receives null when no response has this Id.
            onClick.Invoke(segmentResponse);
        }

        private void Spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            int responseId = (int)((Spinner)sender).Tag;
            var segmentResponse = segmentResponses.Where(x => x.Id == responseId).FirstOrDefault();
            // Position 0 is the placeholder, so picking it clears the stored answer.
            if (e.Id == 0 && segmentResponse != null)
            {
                segmentResponse.Value = null;
            }
            if (segmentResponse != null)
            {
                var spinner = (Spinner)sender;
                // For an ArrayAdapter the item id equals the position, so subtracting one maps
                // back into Choices. For example, position 2 stores the Id of Choices[1].
                int positionSelected = (int)spinner.SelectedItemId;
                if (positionSelected != 0)
                {
                    Segment segment = items.Where(x => x.Id == responseId).First();
                    segmentResponse.Value = segment.Choices[positionSelected - 1].Id;
                }
            }
            onClick.Invoke(segmentResponse);
        }
    }
}
