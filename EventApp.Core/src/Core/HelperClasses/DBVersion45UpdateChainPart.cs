/*
 * Moves notification data from the old Dialogue, NotificationOptions and ScaleStatementDimensions
 * tables into the Notification, NotificationOption and NotificationDimension tables, all inside
 * one transaction. Dialogue rows are read into memory, the Dialogue table is dropped, the new
 * tables are created, and each dialogue is mapped to a Notification whose options and dimensions
 * are read from the old child tables by NotificationId. The notifications are inserted with their
 * children, the old child tables are dropped, and Utility dates are copied into
 * RequestedTimeUtility before the commit; any exception rolls everything back and is not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EventApp.Models;
using RenleDex.Standard.Model;
using SQLite;
using SQLiteNetExtensions.Extensions;
using Dialogue = EventApp.Models.Dialogue;
using Notification = RenleDex.Standard.Model.Notification;
using NotificationDimension = RenleDex.Standard.Model.NotificationDimension;
using NotificationOption = RenleDex.Standard.Model.NotificationOption;

namespace EventApp.Core.HelperClasses;

internal class DBVersion45UpdateChainPart : IDBVersionUpdateChainPart
{
    public void Execute(string dbPath)
    {
        using var database = new SQLiteConnection(dbPath);
        try
        {
            // Every step below runs in this transaction, so the drops, creates and inserts are
            // either all kept by the commit or all undone by the rollback.
            database.BeginTransaction();

            // The rows must be read before the drop below, because the drop deletes them.
            var notifications = database.Table<Dialogue>().ToList();

            // If anything after this line throws, the catch rolls the transaction back and the old
            // dialogue data is kept.
            database.DropTable<Dialogue>();

            // Create new databse tables
            database.CreateTables<Notification, NotificationOption, NotificationDimension,
                RequestedTimeUtility, NotificationLinkedItems>();

            // Insert notifications again
            if (notifications != null && notifications.Any())
            {
                var notificationList = new List<Notification>();
                // The old option and dimension tables are queried once per dialogue inside this
                // loop, which is why they are dropped only after it.
                foreach (var dialogue in notifications)
                {
                    // Most fields carry across under the same name; IsAnswered has no old column
                    // and is derived from TextAnswer, so a dialogue with TextAnswer "Yes" is
                    // marked answered while one with null, empty or only-space text is not.
                    var notification = new Notification
                    {
                        Id = dialogue.NotificationId,
                        eventId = dialogue.eventId,
                        Title = dialogue.Title,
                        Description = dialogue.Description,
                        Created = dialogue.Created,
                        PublishedUTCDate = dialogue.PublishedUTCDate,
                        NotificationType = dialogue.NotificationType,
                        NotificationGroup = dialogue.NotificationGroup,
                        SortOrder = dialogue.SortOrder,
                        Group = dialogue.Group,
                        ThumbnailUrl = dialogue.ThumbnailUrl,
                        Code = dialogue.Code,
                        ImageUrl = dialogue.ImageUrl,
                        EnableClientShowResults = dialogue.EnableClientShowResults,
                        EnableResponseAnonymously = dialogue.EnableResponseAnonymously,
                        IsRead = dialogue.isRead,
                        TextAnswer = dialogue.TextAnswer,
                        IsRespondOnlyOnce = dialogue.IsRespondOnlyOnce,
                        ParentQuestionnaireId = dialogue.ParentQuestionnaireId,
                        IdentityIndex = dialogue.IndentityId,
                        IsAllowNoResponse = dialogue.IsAllowNoResponse,
                        ShowCorrectFeedbackToClients = dialogue.ShowCorrectFeedbackToClients,
                        NotificationCorrectOption = dialogue.NotificationCorrectOption,
                        IsAnswered = !string.IsNullOrWhiteSpace(dialogue.TextAnswer)
                    };

                    //Insert Dialogue Notification Options
                    var notificationOptions = database.Table<NotificationOptions>()
                        .Where(x => x.NotificationId == dialogue.NotificationId).ToList();

                    if (notificationOptions != null && notificationOptions.Any())
                    {
                        var options = new List<NotificationOption>();
                        foreach (var newNotificationOption in notificationOptions)
                        {
                            // The old integer IsSelected becomes a bool, so 1 gives true and 0 or
                            // any other value gives false; SortOrder is filled from the initial
                            // rank, which is also kept in its own field.
                            options.Add(new NotificationOption
                            {
                                Id = newNotificationOption.NotificationItemId,
                                NotificationId = newNotificationOption.NotificationId,
                                Text = newNotificationOption.Text,
                                IsSelected = newNotificationOption.IsSelected == 1,
                                SortOrder = newNotificationOption.NotificationItemInitialRank,
                                NotificationItemInitialRank = newNotificationOption.NotificationItemInitialRank,
                                NotificationItemGivenRank = newNotificationOption.NotificationItemGivenRank,
                                GivenScaleValue = newNotificationOption.GivenScaleValue
                            });
                        }

                        if (options.Any())
                        {
                            // With no old options the property is left unassigned here.
                            notification.NotificationOptions = options;
                        }
                    }

                    //Insert Dialogue Notification Dimenstions
                    var scaleDimensions = database.Table<ScaleStatementDimensions>()
                        .Where(x => x.NotificationId == dialogue.NotificationId).ToList();
                    if (scaleDimensions != null && scaleDimensions.Any())
                    {
                        var dimenstions = new List<NotificationDimension>();
                        foreach (var dimension in scaleDimensions)
                        {
                            // Label and Value are renamed to NotificationDimensionLabel and
                            // NotificationDimensionValue; Id and NotificationId are kept, so the
                            // dimensions stay linked to the same notification.
                            dimenstions.Add(new NotificationDimension
                            {
                                Id = dimension.Id,
                                NotificationId = dimension.NotificationId,
                                NotificationDimensionLabel = dimension.Label,
                                NotificationDimensionValue = dimension.Value
                            });
                        }

                        if (dimenstions.Any())
                        {
                            notification.NotificationDimensions = dimenstions;
                        }
                    }

                    notificationList.Add(notification);
                }

                // With recursive set, InsertAllWithChildren also inserts the options and
                // dimensions attached to each notification.
                if (notificationList.Any())
                {
                    // Insert all notifications with children
                    database.InsertAllWithChildren(notificationList, recursive: true);
                }
            }

            //drop old notification option table
            database.DropTable<NotificationOptions>();
            
            //drop old notification dimension table
            database.DropTable<ScaleStatementDimensions>();

            // Copy old utility dates into the requested time utility table
            var dialogueUtility = database.Table<Utility>().ToList();

            // Rows with eventId 0 are removed only from this in-memory list, not from Utility, so
            // rows with eventId 0, 5 and 7 yield two RequestedTimeUtility rows, for 5 and 7.
            dialogueUtility?.RemoveAll(x => x.eventId == 0);

            if (dialogueUtility != null && dialogueUtility.Any())
            {
                var utilities = new List<RequestedTimeUtility>();
                foreach (var dialogue in dialogueUtility)
                {
                    // Only the event id and NotificationDatetime are carried over; the Utility
                    // table itself is left in place.
                    utilities.Add(new RequestedTimeUtility
                    {
                        eventid = dialogue.eventId,
                        NotificationDatetime = dialogue.NotificationDatetime,
                    });
                }

                if (utilities.Any())
                {
                    database.InsertAll(utilities);
                }
                
            }
            // The commit is the only point at which the drops and inserts become permanent.
            database.Commit();
        }
        catch (Exception)
        {
            // rolled back; otherwise ignored
            database.Rollback();
        }
    }
}
