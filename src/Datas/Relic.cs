/// <summary>
/// Carries only an integer ID, which RelicList.GetRelic matches against.
/// </summary>
public class Relic
{
    public int ID;
}
