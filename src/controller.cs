/*
 * Startup scene logic: Start reads the splash images, starts a server version check, and hides the
 * preloader on first launch or when it is disabled. The check sets isOnline, which Update uses to
 * move on to the target scene, either once the preloader is hidden or, in branded builds, after
 * the splash time. An outdated version shows an update dialog instead, and ConnectedYesNO handles
 * its answer.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.IO;

public class controller : MonoBehaviour {

	public string scene;
	public int version=0;
	public bool isOnline=false;
	public string url;
	public string url_market;
	public string appstore;
	public bool isIXVOTRABuild=false;
	public Sprite splash1,splash2;
	public float ixvotraLogoTime = 0;
	public Animator anim;
	public SpriteRenderer logo;
	public GameObject cam;
	// Use this for initialization
	void Start () {
		print ("Loaded Scene Init");
		isOnline = false;

		StartCoroutine (chekversion ());

		LoadSprites ();
		anim.enabled = isIXVOTRABuild;

		// Runs only while the stored flag is still false, and the flag is set to true here.
		if (!Prefs.GetBool ("isFirstLaunch")) {
			GameSettings.isFirstLaunch=true;
			Prefs.SetBool ("isFirstLaunch", true);
			PreloaderPanel.Hide ();
			PreloaderPanel.IsShown=false;
			gstat_manager.SetEventFirstLaunch ("FirstLaunch", "Init Scene");
		}
		if (!GameSettings.preloaderEnable) {
			PreloaderPanel.Hide();
			PreloaderPanel.IsShown=false;
		}
	}

	void LoadSprites(){
		string s1 = ixvotraLogo.getPatch()+"fsdata/splash1.jpg";
		string s2 = ixvotraLogo.getPatch()+"fsdata/splash2.jpg";
		byte[] bytes = new byte[0];
		bool isA=true;
		if(File.Exists(s1))
		{
			bytes=File.ReadAllBytes(s1);
			Texture2D tx = new Texture2D(1,1);
			tx.LoadImage(bytes);
			// Each splash that is found adds the current time plus four seconds, so at time 0,
			// with both files present and a start value of 0, the deadline is 8.
			ixvotraLogoTime += Time.time+4;
			splash1 = GameSettings.CreateSpriteFromTexture(tx,100);
			logo.sprite = splash1;
		}
		else
			isA = false;

		if(File.Exists(s2))
		{
			bytes=File.ReadAllBytes(s2);
			Texture2D tx = new Texture2D(1,1);
			tx.LoadImage(bytes);
			ixvotraLogoTime += Time.time+4;
			splash2 = GameSettings.CreateSpriteFromTexture(tx,100);
			// Splash2 is shown only when splash1 was missing.
			if(!isA)
				logo.sprite = splash2;
		}
	}

	void NextSplash(){
		logo.sprite = splash2;
	}
	// Update is called once per frame
	void Update () {
		// Non-branded builds wait for the preloader to be hidden.
		if (!PreloaderPanel.isShow() && isOnline && !isIXVOTRABuild) {
			print("Preloader button Next");
			SceneManager.LoadScene(scene);
		}
		if (isIXVOTRABuild && isOnline && Time.time > ixvotraLogoTime) {
			SceneManager.LoadScene(scene);
		}
	}

	IEnumerator chekversion(){
		WWW www = new WWW("http://updates.example/promotion/version.txt"); 
		yield return www;
		int serverVersion;
		// A reply that is an error or not an integer goes to the offline branch.
		if(string.IsNullOrEmpty(www.error) && int.TryParse(www.text, out serverVersion)){
			if(serverVersion>version){
				GameObject o = Instantiate(Resources.Load("yesno"),Vector3.zero,Quaternion.identity) as GameObject;
				o.GetComponent<MessageDialog>().SetWin(Localization.get("update"),Localization.get("new_version"),Localization.get("update"),Localization.get("offline"));
				o.GetComponent<MessageDialog>().OnResult+=ConnectedYesNO;
				GameSettings.online=false;
				isOnline=false;
				GameSettings.old_version=true;
				PreloaderPanel.Hide();
				PreloaderPanel.IsShown=false;
				cam.SetActive(true);
			}else isOnline=true;
		}
		else{
			// If the server cannot be reached or gives no version, the game goes straight on to offline play.
			GameSettings.online=false;
			isOnline=false;
			GameSettings.old_version=true;
			PreloaderPanel.IsShown=false;
			SceneManager.LoadScene(scene);
		}
	}

	void ConnectedYesNO(MessageDialog.eresult obj){
		if(obj==MessageDialog.eresult.ok){
			Application.OpenURL(url_market);
		}
		// An ok result only opens the store link and does not load the scene.
		if(obj==MessageDialog.eresult.no){
			GameSettings.old_version=true;
			GameSettings.online=false;
			SceneManager.LoadScene(scene);
		}
	}
}
