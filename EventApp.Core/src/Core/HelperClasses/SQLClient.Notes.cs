using System;
using System.Collections.Generic;
using System.Linq;
using EventApp.Models;
using MyInformation = EventApp.Core.Model.MyInformation;

namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// The participant's own notes and information of an event, in the event's database file.
    /// </summary>
    public partial class SQLClient
    {
        /// <summary>
        /// The participant's notes of the event, the latest first.
        /// </summary>
        public List<Notes> GetNotes(int eventId, int participantId)
        {
            lock (conn)
            {
                return conn.Table<Notes>().Where(x => x.eventId == eventId && x.participantId == participantId).OrderByDescending(x => x.NoteDateTime).ThenByDescending(x => x.Id).ToList();
            }
        }

        /// <summary>
        /// One of the participant's notes of the event, or null.
        /// </summary>
        public Notes GetNoteById(int eventId, int participantId, int noteId)
        {
            lock (conn)
            {
                return conn.Table<Notes>().FirstOrDefault(x => x.Id == noteId && x.eventId == eventId && x.participantId == participantId);
            }
        }

        /// <summary>
        /// Stores a new, unread note; its id, or 0 when it could not be stored.
        /// </summary>
        public int InsertNotes(string text, int eventId, int participantId, DateTime time)
        {
            try
            {
                var note = new Notes { NoteDescription = text, eventId = eventId, participantId = participantId, NoteDateTime = time };
                lock (conn)
                {
                    conn.Insert(note);
                }
                return note.Id;
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("SQLClient InsertNotes Error : " + e.Message);
                return 0;
            }
        }

        /// <summary>
        /// Changes the text and time of a stored note; its id, or 0 when there is no such note.
        /// </summary>
        public int UpdateNotes(int noteId, string text, int eventId, int participantId, DateTime time)
        {
            try
            {
                lock (conn)
                {
                    int changed = conn.Execute("UPDATE Notes SET NoteDescription = ?, NoteDateTime = ? WHERE Id = ? AND eventId = ? AND participantId = ?",
                        text, time, noteId, eventId, participantId);
                    return changed > 0 ? noteId : 0;
                }
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("SQLClient UpdateNotes Error : " + e.Message);
                return 0;
            }
        }

        public void NoteIsRead(int noteId)
        {
            lock (conn)
            {
                conn.Execute("UPDATE Notes SET IsRead = 1 WHERE Id = ?", noteId);
            }
        }

        public void deleteNotesById(int noteId)
        {
            lock (conn)
            {
                conn.Delete<Notes>(noteId);
            }
        }

        /// <summary>
        /// The participant's information rows, in the order the server sent them.
        /// </summary>
        public List<MyInformation> GetMyInformation(int participantId)
        {
            lock (conn)
            {
                return conn.Table<MyInformation>().Where(x => x.participantId == participantId).OrderBy(x => x.Id).ToList();
            }
        }

        /// <summary>
        /// Replaces the participant's information rows with those just fetched for the event and
        /// records the time of the fetch.
        /// </summary>
        internal void SaveMyInformation(int eventId, int participantId, List<MyInformation> rows)
        {
            lock (conn)
            {
                conn.RunInTransaction(() =>
                {
                    conn.Execute("DELETE FROM MyInformation WHERE participantId = ?", participantId);
                    conn.InsertAll(rows);
                    var utility = conn.Find<Utility>(eventId) ?? new Utility { eventId = eventId };
                    utility.MyInformationDateTime = DateTime.Now;
                    conn.InsertOrReplace(utility);
                });
            }
        }
    }
}
