namespace EventApp
{
    /// <summary>
    /// The list adapter of a session's linked items. The session detail declares one but fills its
    /// linked-information list with a MediaListAdapter, so nothing of it is called.
    /// </summary>
    public class LinkedProgramStringAdapter
    {
    }
}
