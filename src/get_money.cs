using UnityEngine;

public class get_money : MonoBehaviour {

    public TextMesh money;
	// Use this for initialization
	void Start () {
        // The custom format groups thousands with a space: 12500 shows as 12 500. It is read once
        // at Start.
        money.text=mt.money.ToString("# ##0");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
