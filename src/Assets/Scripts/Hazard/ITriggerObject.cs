/// <summary>
/// Lets a caller set an object off through one parameterless Trigger call.
/// </summary>
public interface ITriggerObject
{
    void Trigger();
}
