using UnityEngine;

/// <summary>
/// The preloader panel's script (its object is "ValraTia"). It reads the game's config when the panel starts, and again
/// when PreloaderPanel asks after a lost connection.
/// </summary>
public class valratia : MonoBehaviour
{
    public SpriteRenderer button;
    public Sprite spriteExit;

    // PreloaderPanel finds the panel once, so it stays across scenes.
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        LoadConfig();
    }

    // Resources/config.txt: a "name=value" line for each flag, and the server host (sip) that isSip switches to.
    public void LoadConfig()
    {
        foreach (string line in Resources.Load<TextAsset>("config").text.Split('\n'))
        {
            string[] pair = line.Trim().Split('=');
            if (pair.Length != 2)
                continue;
            bool on = pair[1] == "true";
            switch (pair[0])
            {
                case "adEnable": GameSettings.adEnable = on; break;
                case "videoAdEnable": GameSettings.videoAdEnable = on; break;
                case "innapEnable": GameSettings.innapEnable = on; break;
                case "ratemeEnable": GameSettings.ratemeEnable = on; break;
                case "preloaderEnable": GameSettings.preloaderEnable = on; break;
                case "isSip": GameSettings.isSip = on; break;
                case "sip": GameSettings.sip = pair[1]; break;
            }
        }
    }

    public void setSpriteExit()
    {
        button.sprite = spriteExit;
    }
}
