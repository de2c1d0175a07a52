/*
 * Plain shapes for evaluation, segment and problem-detail exchanges; none of them carries SQLite
 * attributes, so they serve only serialization and in-memory use.
 */
using System;
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace RenleDex.Standard.Model
{
    public class Choice
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class ResponseMessage
    {
        public Status Status { get; set; }

        /// <summary>
        /// Typed as object, so readers must check or cast its runtime type before using it.
        /// </summary>
        public object Value { get; set; }
    }

    public class SegmentCompletedResponseModel
    {
        /// <summary>
        /// Defaults to false, so a missing flag reads as not completed.
        /// </summary>
        public bool Completed { get; set; } = false;
    }
    public class SegmentResponse
    {
        public int Id { get; set; }
        public object Value { get; set; }
    }
    public class SegmentResponseObject
    {
        public List<SegmentResponse> SegmentResponses { get; set; }
    }
    public class ParticipantSegment
    {
        public string Title { get; set; }
        public string Introduction { get; set; }
        public List<Segment> Segments { get; set; }
    }
    public class ProblemDetails
    {
        public string Title { get; set; }
        public string Detail { get; set; }
        /// <summary>
        /// Unlike ResponseMessage.Status, this Status is a plain bool.
        /// </summary>
        public bool Status { get; set; }
        public string Type { get; set; }
    }
}
