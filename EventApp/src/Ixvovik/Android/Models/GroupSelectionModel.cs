/*
 * Holds a group name, which is set only through the constructor.
 */
namespace Ixvovik.Android.Models;

public class GroupSelectionModel
{
    public string GroupName { get; set; }

    public GroupSelectionModel(string groupName)
    {
        GroupName = groupName;
    }
}
