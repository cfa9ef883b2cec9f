/// <summary>
/// Tutorial ids; the single value is fixed at 2.
/// </summary>
public enum DemoTutorials
{
    DEMO_EXTRA_SPAWN = 2
}
