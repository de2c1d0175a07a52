using System.Collections.Generic;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// One segmentation question: free text, or a single choice out of Choices.
    /// </summary>
    public class Segment
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public ChoiceType Type { get; set; }
        public int SortOrder { get; set; }
        public List<Choice> Choices { get; set; }
        public object Value { get; set; }
        public int SelectedChoice { get; set; }
    }
}
