/*
 * Clickable logo: loads normal and hover sprites from image files beside the game data folder,
 * swaps them on mouse enter and exit, and opens a file from that folder on left click.
 */
using UnityEngine;
using System.IO;

public class ixvotraLogo : MonoBehaviour {
public SpriteRenderer logo;
public Sprite NormalSprite, HoverSprite;
	// Use this for initialization
	void Start () {
		LoadSprites ();		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnMouseEnter(){
		logo.sprite = HoverSprite;
	}
	void OnMouseExit(){
		logo.sprite = NormalSprite;
	}


	public static void OpenFile(string name)
	{
		string p=getPatch()+name;
		// Missing files are ignored.
		if(File.Exists(p))
		{
			System.Diagnostics.Process p2=new System.Diagnostics.Process();
			p2.StartInfo.FileName=p;
			p2.Start();
		}
	}
	/// <summary>
	/// Drops the last path segment of the data path; for "/a/b/Game_Data" the split gives "", "a",
	/// "b", "Game_Data" and the result is "/a/b/".
	/// </summary>
	public static string getPatch()
	{
		string patch = string.Empty;
		string[] s=Application.dataPath.Split('/');
		for(int i=0;i<s.Length-1;i++)
			patch+=s[i]+"/";
		return patch;
	}

	void OnMouseOver(){
		if(Input.GetMouseButtonDown(0)){
			OpenFile("website.url");
		}
	}

	void LoadSprites(){
		string s1 = getPatch()+"fsdata/logo_a.png";
		string s2 = getPatch()+"fsdata/logo_na.png";
		byte[] bytes = new byte[0];
		bool isA=true;
		if(File.Exists(s1))
		{
			bytes=File.ReadAllBytes(s1);
			Texture2D tx = new Texture2D(1,1,TextureFormat.ARGB32,false);
			tx.LoadImage(bytes);
			NormalSprite = GameSettings.CreateSpriteFromTexture(tx,100);
			logo.sprite = NormalSprite;
		}
		else
			isA = false;

		// If only one of the two images exists, both sprites use it.
		if(File.Exists(s2))
		{
			bytes=File.ReadAllBytes(s2);
			Texture2D tx = new Texture2D(1,1,TextureFormat.ARGB32,false);
			tx.LoadImage(bytes);
			HoverSprite = GameSettings.CreateSpriteFromTexture(tx,100);
			if(!isA){
				logo.sprite = HoverSprite;
				NormalSprite=HoverSprite;
			}

		}
		else
			if(isA)
			HoverSprite=NormalSprite;

	}
}
