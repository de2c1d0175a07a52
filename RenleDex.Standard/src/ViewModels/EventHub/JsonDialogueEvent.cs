/*
 * Event payload built from an auth value and a route, with participant, program and survey ids and
 * an array of items, each holding a type, id, text and Id/Val pairs.
 */
namespace RenleDex.Standard.ViewModels.EventHub
{
    public class JsonDialogueEvent
    {
        /// <summary>
        /// Only Auth and Route are set here; the ids stay 0 and Items stays null until they are
        /// assigned.
        /// </summary>
        public JsonDialogueEvent(string auth, string route)
        {
            this.Auth = auth;
            this.Route = route;
        }

        public string Auth { get; set; }
        public int ParticipantId { get; set; }
        public int ProgramId { get; set; }
        public int SurveyId { get; set; }
        public string Route { get; set; }
        public Item[] Items { get; set; }
    }

    public class Item
    {
        public string Type { get; set; }
        public int ItemId { get; set; }
        public string Text { get; set; }
        public Data[] Data { get; set; }
    }

    public class Data
    {
        public int Id { get; set; }
        public int Val { get; set; }
    }
}
