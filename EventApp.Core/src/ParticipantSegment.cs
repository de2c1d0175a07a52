/*
 * Groups a title and introduction text with a list of Segment entries.
 */
using System.Collections.Generic;

namespace EventApp;

public class ParticipantSegment
{
    	public string Title { get; set; }	
    	public string Introduction { get; set; }				
    	public List<Segment> Segments { get; set; }	
}
