/*
 * Keeps per-event user state locally: a UserStateStore row, read and written through SQLClient,
 * holds the modified date, polling interval and state id, while full state reads and syncs are
 * passed to StateManagerHelper. The methods are async but never await, so each one finishes its
 * work before it returns its Task.
 */
using EventApp.Core.HelperClasses;
using EventApp.Core.Model;
using RenleDex.Standard.HelperClasses;
using System;
using System.Threading.Tasks;
using UserStateManagement.Standard.Interfaces;
using UserStateManagement.Standard.Model;

namespace EventApp.Core.HelperClasses.UserStateAPI
{
    public class UserStateLocalDB : IUserStateLocalDb
    {
        public async Task<string> GetLastModifiedDate(int eventId)
        {
            UserStateStore userState = SQLClient.getInstance().getUserStateStore(eventId);
            // A missing row gives an empty string rather than null.
            return userState != null ? userState.LastModified : string.Empty;
        }

        public async Task<int> GetPollingTimeInterval(int eventId)
        {
            UserStateStore userState = SQLClient.getInstance().getUserStateStore(eventId);
            // A missing row gives a polling interval of 0 seconds.
            return userState != null ? userState.StatePollingIntervalInSeconds : 0;
        }

        public async Task<EventUserStateActivityExtension> ReadUserStateFromDB(int eventId)
        {
            // Any failure while reading is printed and turned into a null result, so callers must
            // handle null.
            try {
            return StateManagerHelper.GetEventUserStateFromDB(eventId);
            }catch(Exception ex){
                ex.PrintWithDetails();
            }
            return null;
        }

        public async Task UpdateUserStateGuid(string guid, int eventId)
        {
            UserStateStore userState = SQLClient.getInstance().getUserStateStore(eventId);

            // An existing row keeps its other fields and only gets the new id; otherwise a row
            // holding just the id and the event is created, and both cases go to
            // SetUserStateStore.
            if (userState != null)
            {
                userState.StateGuid = guid;
                userState.eventid = eventId;
            }
            else
            {
                userState = new UserStateStore
                {
                    StateGuid = guid,
                    eventid = eventId
                };
            }

            SQLClient.getInstance().SetUserStateStore(userState);
        }

        public async Task WriteUserStateToDB(EventUserStateResponse eventUserStateResponse, int eventId)
        {
            // Responses without a state object are ignored and leave local state unchanged; the
            // response itself must not be null.
            if (eventUserStateResponse.EventUserStateObject != null)
            {
               StateManagerHelper.SyncStateToDB(eventUserStateResponse, eventId);
            }
        }
    }
}
