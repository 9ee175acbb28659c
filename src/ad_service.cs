using UnityEngine;

public class ad_service : MonoBehaviour {
public string inter;
public string baner;
public GoogleMobileAdBanner banner;

void Awake()
{
 DontDestroyOnLoad(gameObject);
}


// Use this for initialization
void Start () {
   
   // Publishes this component through the static ads.ad so other scripts can reach it without a
   // scene reference.
   ads.ad = GetComponent<ad_service>();



// The AdMob controller is set up before any unit IDs are applied, so Init comes first.
SA_Singleton<AndroidAdMobController>.instance.Init(baner);

SA_Singleton<AndroidAdMobController>.instance.SetInterstisialsUnitID(inter);
 SA_Singleton<AndroidAdMobController>.instance.SetBannersUnitID(baner);

}

public void ShowSmart()
{
  SA_Singleton<AndroidAdMobController>.instance.SetBannersUnitID(baner);
   
 
  // The first call creates the banner; later calls show it again, so HideSmart always reaches it.
  if (banner == null)
  banner =  SA_Singleton<AndroidAdMobController>.instance.CreateAdBanner(TextAnchor.UpperCenter, GADBannerSize.SMART_BANNER);
    
   banner.Show();


 }

public void HideSmart()
{


   if(banner != null) {
     banner.Hide();
    }
   
 }




public void ShowInter()
{

 SA_Singleton<AndroidAdMobController>.instance.SetInterstisialsUnitID(inter);
  
SA_Singleton<AndroidAdMobController>.instance.LoadInterstitialAd();

 SA_Singleton<AndroidAdMobController>.instance.ShowInterstitialAd();

 }



	
	// Update is called once per frame
	void LateUpdate () {


       // Runs after every frame's Update, so in any scene other than "test" the banner is hidden
       // again each frame.
       if(Application.loadedLevelName  != "test") { 
        
        ads.hide_smart();
       }

	}
}
