/*
 * Holds display data for an item linked to a dialogue: its id, kind and title, optional start and
 * end times, an image and a time zone name.
 */
using RenleDex.Standard.Model;
using System;

namespace RenleDex.Standard
{
  public struct DialogueLinkedItemModel
  {
    public int EntityId;
    public string Title;
    public EntityType EntityType;
    public DateTime? StartDate;
    public DateTime? EndDate;
    public bool HideEndTimeDuration;
    public string ImageUrl;
    public string IanaTimeZone;
  }
}
