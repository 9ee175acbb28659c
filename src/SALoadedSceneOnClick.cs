/*
 * When clicked, loads the scene named in levelName through the shared level loader.
 */
using UnityEngine;

public class SALoadedSceneOnClick : SAOnClickAction {

	public string levelName;


	protected override void OnClick () {
		SA_Singleton<SALevelLoader>.instance.LoadLevel(levelName);
	}

}
