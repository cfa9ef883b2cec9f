/// <summary>
/// Room particle effect that can be switched on and off.
/// </summary>
public interface IRoomParticle
{
    void Enable();
    void Disable();
}
