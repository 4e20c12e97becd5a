/// <summary>
/// Kinds of item a character can carry: potatoes and peels.
/// </summary>
public enum CarryableType
{
    Potato,
    Peels,
}
