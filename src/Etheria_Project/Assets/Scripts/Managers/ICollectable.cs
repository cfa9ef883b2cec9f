/// <summary>
/// Collectable with Collect, Save and Spawn steps.
/// </summary>
public interface ICollectable
{
    void Collect();
    void Save();
    void Spawn();
}
