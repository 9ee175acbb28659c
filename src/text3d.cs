using UnityEngine;

[ExecuteInEditMode]
public class text3d : MonoBehaviour {
    public string layer;
	// Use this for initialization
	void Start () {
        // With ExecuteInEditMode this sorting layer also applies in the editor.
        GetComponent<TextMesh>().GetComponent<Renderer>().sortingLayerName = layer;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
