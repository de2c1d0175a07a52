/// <summary>
/// One menu row, matched across list updates by its Id.
/// </summary>
public class MenuItem
{
    public string Id { get; set; }
    public string Title { get; set; }
    public string Icon { get; set; }
    public bool IsVisible { get; set; }

    public string IsSelected { get; set; } = string.Empty;
}
