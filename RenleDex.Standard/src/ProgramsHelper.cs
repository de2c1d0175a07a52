/*
 * Counts program items per track and indexes the tracks by name.
 */
using RenleDex.Standard.Model;
using System.Collections.Generic;
using System.Linq;

namespace RenleDex.Standard
{
  public class ProgramsHelper
    {
        /// <summary>
        /// Sets each track's NoOfItems to the number of programs whose Track equals its Name
        /// (programs on A, A, B give A=2 and B=1) and keys the track by Name. The passed track
        /// objects are changed in place, and a repeated or null name makes Dictionary.Add throw.
        /// </summary>
        public static Dictionary<string, TrackInformations> FilterPrograms(List<ProgramItems> programs, 
            List<TrackInformations> tracks)
        {
            Dictionary<string, TrackInformations> localTracks = new Dictionary<string, TrackInformations>();
            foreach (TrackInformations pt in tracks)
            {
                pt.NoOfItems = programs.Count(x => x.Track == pt.Name);
                localTracks.Add(pt.Name, pt);
            }
            return localTracks;
        }
    }
}
