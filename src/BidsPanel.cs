using UnityEngine;

/// <summary>
/// The bidding before a match with stakes: the place of each player's bid, and what the opponent has closed.
/// </summary>
public class BidsPanel : MonoBehaviour
{
    public int[] bidPositions = new int[3];
    public bool noBids, player2Closed, noHints;

    public void NoBids()
    {
        noBids = true;
    }

    public void SetBidPlayer(int player, int pos)
    {
        bidPositions[player] = pos;
    }

    public void ClosePlayer2Bid()
    {
        player2Closed = true;
    }

    public void NoHints()
    {
        noHints = true;
    }
}
