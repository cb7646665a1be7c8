/// <summary>
/// Pairs a speaker name with an avatar string; both fields are public.
/// </summary>
public class AvgSpeaker
{
    public string name;
    public string avatar;

    public AvgSpeaker()
    {

    }

    public AvgSpeaker(string n, string a)
    {
        name = n;
        avatar = a;
    }
}
