// Plain stand-ins for Stan's Assets' AdMob controller and banner: no ad is shown; what the game asks is recorded.
using System.Collections.Generic;
using UnityEngine;

public class AndroidAdMobController : MonoBehaviour
{
	public readonly List<string> asked = new List<string>();

	public void Init(string bannerUnitId) {
		asked.Add("Init " + bannerUnitId);
	}
	public void SetInterstisialsUnitID(string unitId) {
		asked.Add("SetInterstisialsUnitID " + unitId);
	}
	public void SetBannersUnitID(string unitId) {
		asked.Add("SetBannersUnitID " + unitId);
	}
	public GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size) {
		asked.Add("CreateAdBanner " + anchor + " " + size);
		return new GoogleMobileAdBanner();
	}
	public void LoadInterstitialAd() {
		asked.Add("LoadInterstitialAd");
	}
	public void ShowInterstitialAd() {
		asked.Add("ShowInterstitialAd");
	}
}

public class GoogleMobileAdBanner
{
	public bool IsShown;

	public void Show() {
		IsShown = true;
	}
	public void Hide() {
		IsShown = false;
	}
}
