/// <summary>
/// Lets whoever plays a dialog tell its source to stop.
/// </summary>
public interface IDialog
{
    void StopDialog();
}
