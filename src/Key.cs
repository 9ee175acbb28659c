/// <summary>
/// A keyframe of a piece's motion in the server's simulation: where it is at a time.
/// </summary>
public class Key
{
    public float time;
    public SerializableVector3 position;
}
