/*
 * A post to send to the feed: its type, text, raw photo bytes and a compression flag.
 */
namespace RenleDex.Standard.Model
{
    public class FeedPost
    {
        public int Id { get; set; }
        public string PostType { get; set; }
        public  string Comment { get; set; }
        public byte[] Photo { get; set; }
        public bool DoMoreCompress { get; set; }
    }


}
