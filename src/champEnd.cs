/*
 * Shows the final leaderboard once the server says it has ended, and works out the local player's
 * prize. Start subscribes to the fox event and asks GameClient for the list. The reply fills the
 * player's own row and the ranked rows, and SetBonus passes the prize to cbonus and sets isBonus.
 * If the reply has no result, or the player taps the button collider, NextMenu opens the bonus
 * menu or the start menu and hides this panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.Score;

public class champEnd : MonoBehaviour
{
    /// <summary>
    /// Indexed by position minus one, so the row order in the scene must match rank order.
    /// </summary>
    public List<champLider> users;
    public champLider me;
    public Animator anim;
    public GameObject button;

    public GameObject StartMenu;
    public GameObject BonusMenu;

    public champBonus cbonus;

    /// <summary>
    /// Chooses the menu NextMenu opens; only SetBonus sets it true, for positions 1 to 100.
    /// </summary>
    public bool isBonus = false;

    // Use this for initialization
    void Start()
    {
        // Without fox no request is sent, and the panel stays up until the button is tapped.
        if (GameSettings.fox != null)
        {
            GameSettings.fox.OnGetLidersChampOfEnd += OnGetLidersChampOfEnd;
            GameClient.getLidersChampOfEnd();
        }
    }

    /// <summary>
    /// Removes the handler in case no reply came before this object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (GameSettings.fox != null)
            GameSettings.fox.OnGetLidersChampOfEnd -= OnGetLidersChampOfEnd;
    }

    private void OnGetLidersChampOfEnd(SFSObject prm)
    {
        // Unsubscribes first so each request is handled only once; the removal in OnDestroy is
        // then a harmless no-op.
        GameSettings.fox.OnGetLidersChampOfEnd -= OnGetLidersChampOfEnd;
        // When false the panel closes at once; isBonus is still false here, so the start menu
        // opens.
        if (prm.GetBool("endchamp"))
        {
            ISFSObject ms = prm.GetSFSObject("me");
            me.login = ms.GetUtfString("login");
            me.score.text = ms.GetInt("score").ToString();
            me.num.text = ms.GetInt("position").ToString();
            // Each space becomes a line break, so every word of the name sits on its own line.
            me.NamePlayer.text = ms
                .GetUtfString("name")
                .Replace(" ", "\n");
            me.LoadPhoto();
            int pos = ms.GetInt("position");
            int jackpot = prm.GetInt("jackpot");
            int score = ms.GetInt("score");
            int id = prm.GetInt("id");
            SetBonus(pos, jackpot, score, id);
            foreach (SFSObject obj in prm.GetSFSArray("users"))
            {
                // The player's own row is hidden when they already appear among the ranked rows,
                // so they are not shown twice.
                if (ms.GetUtfString("login") == obj.GetUtfString("login"))
                {
                    me.gameObject.SetActive(false);
                }
                // Positions are 1-based: position 1 fills users[0]. Position 0, or a position past
                // users.Count, is skipped.
                int t = obj.GetInt("position") - 1;
                if (t >= 0 && t < users.Count)
                {
                    users[t].login = obj.GetUtfString("login");
                    users[t].score.text = obj.GetInt("score").ToString();
                    users[t].num.text = obj.GetInt("position").ToString();
                    users[t].NamePlayer.text = obj
                        .GetUtfString("name")
                        .Replace(" ", "\n");
                    users[t].LoadPhoto();
                }
            }

            anim.SetTrigger("on");
        }
        else
        {
            NextMenu();
        }
    }

    private void NextMenu()
    {
        if (!isBonus)
        {
            StartMenu.SetActive(true);
        }
        else
        {
            BonusMenu.SetActive(true);
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Chooses the prize from the position band and the id tier. For example, pos 5 with id 2 gives
    /// energy 10, gold 0 and boost -1. A pos outside 1 to 100 keeps isPrize false and leaves
    /// isBonus as it was. An id other than 1 or 2 inside a band gives a prize flag with nothing in
    /// it.
    /// </summary>
    private void SetBonus(int pos, int jackpot, int score, int id)
    {
        int gold = 0;
        int energy = 0;
        int boost = -1;
        bool isPrize = false;

        if (pos == 1)
        {
            if (id == 1)
            {
                gold = 250000;
                boost = 0;
            }
            if (id == 2)
            {
                gold = 1500000;
                boost = 3;
            }
            isPrize = true;
            isBonus = true;
        }
        if (pos == 2)
        {
            if (id == 1)
            {
                gold = 150000;
                boost = 1;
            }
            if (id == 2)
            {
                gold = 500000;
                boost = 4;
            }
            isPrize = true;
            isBonus = true;
        }
        if (pos == 3)
        {
            if (id == 1)
            {
                gold = 50000;
                boost = 2;
            }
            if (id == 2)
            {
                gold = 250000;
                boost = 5;
            }
            isPrize = true;
            isBonus = true;
        }
        if (pos > 3 && pos <= 10)
        {
            if (id == 1)
                energy = 3;
            if (id == 2)
                energy = 10;
            isPrize = true;
            isBonus = true;
        }
        if (pos > 10 && pos <= 50)
        {
            if (id == 1)
                energy = 1;
            if (id == 2)
                energy = 5;
            isPrize = true;
            isBonus = true;
        }
        if (pos > 50 && pos <= 100)
        {
            if (id == 1)
                energy = 1;
            if (id == 2)
                energy = 1;
            isPrize = true;
            isBonus = true;
        }

        // Called every time, even when there is no prize, so cbonus always gets the position.
        cbonus.SetPrize(pos, gold, energy, boost, isPrize, true);
        // Only the top three report their score, and only when the googlePlay preference is 1; the
        // callback ignores the result.
        if (pos == 1 || pos == 2 || pos == 3)
        {
            if (PlayerPrefs.GetInt("googlePlay")==1)
            {
                if (id == 1)
                {
                    NPBinding.GameServices.ReportScoreWithID("LEADERBOARD_ID_CHAMP_1", score, (bool a, string b) =>
                    {
                        return;
                    });
                }
                if (id == 2)
                {
                    NPBinding.GameServices.ReportScoreWithID("LEADERBOARD_ID_CHAMP_2", score, (bool a, string b) =>
                    {
                        return;
                    });
                }
            }
        }
    }

    private void GetFunny()
    {
        PlayerPrefs.SetInt("isBuy-d3D1", 1);
        PlayerPrefs.SetInt("isBuy-d3D2", 1);
        PlayerPrefs.SetInt("isBuy-d3D3", 1);
        PlayerPrefs.SetInt("isBuy-d3D5", 1);
        PlayerPrefs.SetInt("isBuy-d3D6", 1);
        PlayerPrefs.SetInt("isBuy-d3D9", 1);
        PlayerPrefs.SetInt("isBuy-d3D10", 1);

        PlayerPrefs.SetInt("isBuy-premium3", 1);
        PlayerPrefs.SetInt("isBuy-premium5", 1);
        PlayerPrefs.SetInt("isBuy-premium6", 1);
    }

    /// <summary>
    /// Casts a 2D ray from the clicked world point, so the button needs a 2D collider and the scene
    /// needs a main camera.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Vector3 worldPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(worldPoint, Vector3.forward);
            if (hit.collider != null && hit.collider.gameObject == button)
            {
                NextMenu();
            }
        }
    }
}
