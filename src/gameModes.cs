/// <summary>
/// The kinds of match. The names go over the wire in invitations, so they keep their spelling.
/// </summary>
public class gameModes
{
    public enum emodes { none, ai, blitz, blitzBids, champ, friend, worlchamp, worlchampBids }
}
