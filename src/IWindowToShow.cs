/// <summary>
/// A pop-up window; WindowsWithResourceImages loads pictures in Show and destroys itself in Remove.
/// </summary>
public interface IWindowToShow
{
    void Show();
    void Remove();
}
