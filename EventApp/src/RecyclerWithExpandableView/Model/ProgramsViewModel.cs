/*
 * Turns program items into flat lists of ProgramItemVM rows for a list display, where programType
 * tells the kind of each row. Each builder groups items by the calendar date of StartDate and
 * writes a ProgramSection header before that date's rows. SetViewModelForAllProgramItems also
 * folds items that share a track into one ProgramTrack row, which holds them as subProgramItems.
 * SetViewModelForMyProgramItems and SetViewModelForFilterProgramItems list every item flat, and
 * the filter builder leaves out tags. All three fill programDate through
 * GetProgramCompleteDateTimeFormat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using EventApp.Core.HelperClasses;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;

namespace RecyclerWithExpandableView.Model
{
    public class ProgramsViewModel
    {
        public DateTime SectionDate { get; set; }
        public List<ProgramItemVM> ListOfProgramItems{ get; set; }
    }

    public class DisplayedPogramViewModel
    {
        public bool IsTrackItem { get; set; }
        public List<ProgramItemVM> SubProgramItems { get; set; }
        public ProgramItemVM SelfProgramItem { get; set; }
    }

    public class ProgramItemVM
    {
        public int Id { get; set; }
        public int programId { get; set; }
        public string title { get; set; }
        public string Track { get; set; }
        public string ImageUrl { get; set; }
        /// <summary>
        /// True for rows nested inside a track row's subProgramItems.
        /// </summary>
        public bool IsTrackSubItem { get; set; }
        /// <summary>
        /// Filled only on ProgramTrack rows; null on other rows.
        /// </summary>
        public List<ProgramItemVM> subProgramItems { get; set; }
        public string programDate { get; set; }
        /// <summary>
        /// Defaults to ProgramItem, so header and track rows must set it explicitly.
        /// </summary>
        public ProgramType programType { get; set; } = ProgramType.ProgramItem;
        public DateTime startDate { get; set; }
        public DateTime endDate { get; set; }
        public bool IsExpanded { get; set;}
        public bool IsFavourite { get; set; }
        public string TrackImageUrl { get; set; }
        public string TrackColor { get; set; }
        /// <summary>
        /// Names of the application tags attached to the program; left null by
        /// SetViewModelForFilterProgramItems.
        /// </summary>
        public string[] tags { get; set; }

        public List<ProgramItemVM> SetViewModelForAllProgramItems(
            Context context,
            List<ProgramItems> prgItems,
            List<TrackInformations> _allTracks,
            AllEvents eventDetails,
            String topNavBackgroundColor,
            List<	Tags> applicationInstanceTags)
        {
            var itemList = new List<ProgramItemVM>();
            // GroupBy keeps the order in which each date first appears and the input order within
            // a date, so row order follows prgItems. An empty prgItems yields an empty list.
            var groupedByDate = prgItems
                .GroupBy(x => x.StartDate.Date);

            // Ids for plain rows count up across all dates and are never reset; header and track
            // rows keep the default 0.
            int x = 0;
            var subitemcount = 0;
            foreach (var dateItem in groupedByDate)
            {
                // Holds only the tracks already emitted for this date, so a track that runs on two
                // dates gets a track row under each date.
                var trackList = new List<string>();
                itemList.Add(
                    new ProgramItemVM
                    {
                        title = DateTimeStandardFormatsHelper.Instance.GetProgramListDateHeader(dateItem.Key),
                        programType = ProgramType.ProgramSection,
                    });
                foreach (var item in dateItem)
                {
                    // Reset for each item; it only numbers the sub-items built for one track row
                    // as 0, 1, 2 and so on.
                    subitemcount = 0;
                    // Any Track that fails IsValidString is treated as no track.
                    var trackName = item.Track.IsValidString() ? item.Track : null;
                    if (string.IsNullOrEmpty(trackName))
                    {
                        // A track-less item becomes one plain row. Its tags are the names of the
                        // applicationInstanceTags whose Id appears in item.Tags, in
                        // applicationInstanceTags order.
                        itemList.Add(
                        new ProgramItemVM
                        {
                            Id = x++,
                            programId = item.Id,
                            title = item.Title,
                            programType = ProgramType.ProgramItem,
                            ImageUrl = item.IconUrl,
                            IsFavourite = item.MyProgram,
                            programDate = GetProgramCompleteDateTimeFormat(
                                context,
                                item,
                                eventDetails),
                            startDate = item.StartDate,
                            endDate = item.EndDate,
                            tags = applicationInstanceTags
                                .Where(x=>item.Tags.Contains(x.Id))
                                .Select(x=>x.TagName)
                                .ToArray(),
                        });
                    }

                    else
                    {
                        // The first item of a track on this date builds the track row, and later
                        // items of that track are skipped here because the row already holds them.
                        // If _allTracks is null or empty, or has no entry with this exact Name,
                        // the item yields no row at all.
                        if (!trackList.Contains(trackName) && _allTracks !=null&& _allTracks.Any())
                        {
                            // The Name match is case-sensitive and takes the first matching track.
                            TrackInformations trackItem = _allTracks.Where(x => x.Name.Equals(trackName)).FirstOrDefault();
                          
                            if (trackItem!=null)
                            {
                                trackList.Add(trackName);
                                // Example: a date with A (track T), B (no track) and C (track T)
                                // yields a header, track row T holding A and C, and then B, with
                                // the track row placed where A was. Sub-items are all of this
                                // date's items whose Track equals trackName exactly, in input
                                // order. Both the track row and its sub-items fall back to
                                // topNavBackgroundColor when the track has no valid colour.
                                itemList.Add(
                              new ProgramItemVM
                              {
                                  title = trackName,
                                  programType = ProgramType.ProgramTrack,
                                  ImageUrl = trackItem.IconUrl.IsValidString() ? trackItem.IconUrl : string.Empty,
                                  IsExpanded = false,
                                  TrackColor = trackItem.TrackColor.IsValidString() ? trackItem.TrackColor : topNavBackgroundColor,
                                  subProgramItems = dateItem.ToList().Where(x => !string.IsNullOrWhiteSpace(x.Track)
                                  && x.Track == trackName)
                                  .Select(programItem => new ProgramItemVM
                                  {
                                      title = programItem.Title,
                                      programId = programItem.Id,
                                      Track = trackName,
                                      ImageUrl = programItem.IconUrl.IsValidString() ? programItem.IconUrl : string.Empty,
                                      programType = ProgramType.ProgramItem,
                                      IsTrackSubItem = true,
                                      TrackColor = trackItem.TrackColor.IsValidString() ? trackItem.TrackColor : topNavBackgroundColor,
                                      IsFavourite = programItem.MyProgram,
                                      programDate = GetProgramCompleteDateTimeFormat(
                                      context,
                                      programItem,
                                      eventDetails),
                                      startDate = programItem.StartDate,
                                      endDate = programItem.EndDate,
                                      Id = subitemcount++,// this is because a Id should be set to enable displaying expandable item as ordered,
                                      tags = applicationInstanceTags.Where(x => programItem.Tags.Contains(x.Id))
                                                 .Select(x => x.TagName).ToArray(),
                                  }).ToList(),
                              });
                            }

                        }
                    }
                }
            }
            return itemList;
        }


        private string GetProgramEndDateTimeString(Context context,ProgramItems item,AllEvents eventDetails){
            return DateTimeStandardFormatsHelper.Instance.GetProgramListTime(item.EndDate);
        }

        private string GetProgramStartDateTimeString(Context context,ProgramItems item,AllEvents eventDetails){
            return DateTimeStandardFormatsHelper.Instance.GetProgramListTime(item.StartDate);
        }
        private DateTime GetProgramTimeZoneDate(DateTime startDate, string timeZoneIanaName)
        {
            return startDate;
        }

        /// <summary>
        /// Works like the all-programs builder but without track grouping: every item, tracked or
        /// not, becomes its own plain row under its date header.
        /// </summary>
        public List<ProgramItemVM> SetViewModelForMyProgramItems(Context context,
             List<ProgramItems> prgItems, AllEvents eventDetails,
             List<Tags> applicationInstanceTags)
        {
            var itemList = new List<ProgramItemVM>();
            var groupedByDate = prgItems
                .GroupBy(x => x.StartDate.Date);

            int x = 0;
            foreach (var dateItem in groupedByDate)
            {
                itemList.Add(
                    new ProgramItemVM
                    {
                        title = DateTimeStandardFormatsHelper.Instance.GetProgramListDateHeader(dateItem.Key),
                        programType = ProgramType.ProgramSection,
                    });
                foreach (var item in dateItem)
                {
                    itemList.Add(
                        new ProgramItemVM
                        {
                            Id = x++,
                            programId = item.Id,
                            title = item.Title,
                            programType = ProgramType.ProgramItem,
                            ImageUrl = item.IconUrl,
                            IsFavourite = item.MyProgram,
                            programDate = GetProgramCompleteDateTimeFormat(
                                context,
                                item,
                                eventDetails),
                            startDate = item.StartDate,
                            endDate = item.EndDate,
                            tags = applicationInstanceTags.Where(x => item.Tags.Contains(x.Id))
                                                    .Select(x => x.TagName).ToArray(),
                        }
                    );
                }
            }
            return itemList;
        }

        /// <summary>
        /// Same layout as SetViewModelForMyProgramItems, but the rows carry no tags, so tags stays
        /// null and readers must allow for that.
        /// </summary>
        public List<ProgramItemVM> SetViewModelForFilterProgramItems(
            Context context,
            List<ProgramItems> prgItems, AllEvents eventDetails)
        {
            var itemList = new List<ProgramItemVM>();
            var groupedByDate = prgItems
                .GroupBy(x => x.StartDate.Date);

            int x = 0;
            foreach (var dateItem in groupedByDate)
            {
                itemList.Add(
                    new ProgramItemVM
                    {
                        title = DateTimeStandardFormatsHelper.Instance.GetProgramListDateHeader(dateItem.Key),
                        programType = ProgramType.ProgramSection,
                    });
                foreach (var item in dateItem)
                {
                    itemList.Add(
                        new ProgramItemVM
                        {
                            Id = x++,
                            programId = item.Id,
                            title = item.Title,
                            programType = ProgramType.ProgramItem,
                            ImageUrl = item.IconUrl,
                            IsFavourite = item.MyProgram,
                            programDate = GetProgramCompleteDateTimeFormat(
                                context,
                                item,
                                eventDetails),
                            startDate = item.StartDate,
                            endDate = item.EndDate,
                        }
                    );
                }
            }
            return itemList;
        }


        /// <summary>
        /// Gives the start time alone when HideEndTimeDuration is set, else the start and end times
        /// joined by " - ". If the helper formats the times as 9:00 and 10:30, the result is "9:00
        /// - 10:30".
        /// </summary>
        private string GetProgramCompleteDateTimeFormat(
            Context context,
            ProgramItems item,
            AllEvents eventDetails)
        {
            if (item.HideEndTimeDuration)
            {
                return GetProgramStartDateTimeString(
                    context,
                    item,
                    eventDetails)
                    ;
            }
            return GetProgramStartDateTimeString(
                context,
                item,
                eventDetails)
                + " - " +
                GetProgramEndDateTimeString(
                context,
                item,
                eventDetails);
        }

        public enum ProgramFragmentType
        {
            ProgramMain,
            MyProgram,
        }
        /// <summary>
        /// Row kind read by the list: a date header, a single program, or an expandable track that
        /// holds programs.
        /// </summary>
        public enum ProgramType
        {
            ProgramSection,
            ProgramItem,
            ProgramTrack,
        }
    }
}
