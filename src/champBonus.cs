using UnityEngine;

/// <summary>
/// The championship prize: the place with its gold, energy and boost, or that there is none.
/// </summary>
public class champBonus : MonoBehaviour
{
    public TextMesh place;
    public TextMesh gold;
    public TextMesh energy;
    public TextMesh boost;
    public GameObject prize;
    public GameObject noPrize;

    // A boost of -1 is none.
    public void SetPrize(int pos, int gold, int energy, int boost, bool isPrize, bool show)
    {
        gameObject.SetActive(show);
        prize.SetActive(isPrize);
        noPrize.SetActive(!isPrize);
        place.text = pos.ToString();
        this.gold.text = gold.ToString();
        this.energy.text = energy.ToString();
        this.boost.text = boost < 0 ? string.Empty : boost.ToString();
    }
}
