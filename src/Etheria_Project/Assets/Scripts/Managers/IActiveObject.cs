/// <summary>
/// Room-bound object that shows, hides and returns to its start position.
/// </summary>
public interface IActiveObject
{
    void Show(string roomID);
    void Hide(string roomID);
    void RestartToStartPosition();
}
