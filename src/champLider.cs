using UnityEngine;

/// <summary>
/// A row of the championship standings: the player's login, score, place, name and photo.
/// </summary>
public class champLider : MonoBehaviour
{
    public string login;
    public TextMesh score;
    public TextMesh num;
    public TextMesh NamePlayer;
    public SpriteRenderer photo;
    private bool waiting;

    // The photo comes from PhotoCache; one not there yet is asked of the server and shown when it arrives.
    public void LoadPhoto()
    {
        waiting = !ShowPhoto();
        if (waiting)
            GameClient.GetUserPhoto(login);
    }

    void Update()
    {
        if (waiting)
            waiting = !ShowPhoto();
    }

    private bool ShowPhoto()
    {
        Sprite cached;
        if (!PhotoCache.photos.TryGetValue(login, out cached))
            return false;
        if (cached != null)
            photo.sprite = cached;
        return true;
    }
}
