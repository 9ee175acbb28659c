using UnityEngine;

public class skins_sprites : MonoBehaviour {

/// <summary>
/// Flag skins; index 0 is the default used when no premium skin is active.
/// </summary>
public Sprite[] flags;
/// <summary>
/// Premium skins, indexed by the number in a "premium_N" ID minus one.
/// </summary>
public Sprite[] premium;


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
