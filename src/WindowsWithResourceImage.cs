/// <summary>
/// The one-picture window: Images and ImagePaths hold a single entry.
/// </summary>
public class WindowsWithResourceImage : WindowsWithResourceImages
{
}
