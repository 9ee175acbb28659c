/*
 * Runs one tutorial scene of a shooting lesson and moves the player on after a goal or sends them
 * back on a fault. Start clears the shared GameSettings shot state, registers this component,
 * plays the hint animation for the lesson type and shows the localized info panel after one
 * second. Kick fails the lesson when the flag for the current type is not set, and GOAL (if not
 * already finished or failed) plays the goal effects, then chains OnFade and NextTutorial. Update
 * watches the simulator and mouse input. A fault chains FailSet, Fail and ResetTut, which reloads
 * the same scene and hands the target scene over through a static field.
 */
using UnityEngine;

public class tutorial : MonoBehaviour {
	
	/// <summary>
	/// Static so it survives the reload in ResetTut; Start copies it into the scene targets and
	/// then clears it.
	/// </summary>
	public static string loadSceneReturn = string.Empty;

	/// <summary>
	/// Static guard so the first-launch analytics event in NextTutorial is sent at most once per
	/// run.
	/// </summary>
	public static bool isFirstLaunch;
	/// <summary>
	/// Chooses the NextTutorial branch; it is cleared before loading the game scene, so it affects
	/// a single exit.
	/// </summary>
	public static bool isOpenGame;

	public GameObject mball;
	public GameObject shootStartPoint;
	public GameObject secondShootPoint;

	public Animator anim;
	public Animator anim2;
	public Animator vorota;

	/// <summary>
	/// Selects the hint animation in Start and show, and which of the is* flags Kick requires.
	/// </summary>
	public eType type;

	public bool finish;
	public AudioClip clip;
	public bool kick;
	public Animator animGoal;
	public Animator animFoul;
	public Animator fade;
	public string nameNextScene;
	public string nameGameScene;

	public Rigidbody2D[] rigs;

	/// <summary>
	/// fail and finish block each other: GOAL does nothing once fail is set, and Update's fault
	/// check is skipped once either is set.
	/// </summary>
	public bool fail;
	/// <summary>
	/// In this class these flags are read only by Kick, and each is checked only for its own lesson
	/// type.
	/// </summary>
	public bool isSlice;
	public bool isNormal;
	public bool isBack;
	public bool isMega;
	public bool isSlow;

	public bool isEndTutiorial = false;
	/// <summary>
	/// isMegaDist is set when a press starts on shootStartPoint in a mega lesson; isMegaTime
	/// follows the drag distance while held; both reset on release.
	/// </summary>
	private bool isMegaDist = false;
	private bool isMegaTime = false;

	public enum eType {
		one,
		board,
		mega,
		slice,
		slow
	}

	public GameObject timer;
	public GameObject buttons;

	public GameObject skipBtn;
	public GameObject endTutorialInfo;

	public open_scene backButton;
	public GameInfoPanel infoPanel;
	public string tutorialTextID;

	public void GOAL()
    {
		if (!finish && !fail) {
			vorota.SetTrigger ("on");
			AudioSource.PlayClipAtPoint (clip, Vector3.zero, 0.5f);

			animGoal.SetTrigger ("on");
			finish = true;
			// Invoke uses the method name, so renaming OnFade would silently stop the chain. This
			// leads to a 3 s wait, then the fade, then NextTutorial 1 s later.
			Invoke ("OnFade", 3);
		}
	}
	public void Kick()
    {
		kick = true;
		anim.gameObject.SetActive (false);
		anim2.gameObject.SetActive (false);
		// Cancels a pending hint re-show so the hint does not reappear after the shot.
		CancelInvoke ("show"); 
		CancelInvoke ("Show2");
		// The type checks are independent, but only the one matching the current type can call
		// FailSet.
		if (type == eType.one && !isNormal) {
			FailSet ();
		}
		if (type == eType.board && !isBack) {
			FailSet ();
		}
		if (type == eType.slice && !isSlice) {
			FailSet ();
		}
		if (type == eType.mega && !isMega) {
			FailSet ();
		}
		if (type == eType.slow && !isSlow) {
			FailSet ();
		}
	}
	public void OnFade()
    {
		fade.SetTrigger ("out");
		Invoke ("NextTutorial", 1);
	}

	/// <summary>
	/// Also reached directly from the skip button in Update. It resets the shot state and sets
	/// player to none before leaving the scene.
	/// </summary>
	public void NextTutorial()
	{
		GameSettings.player = GameSettings.eplayer.none;
		GameSettings.kick = false;
		GameSettings.findVel = false;
		GameSettings.motion = false;
		// On the last tutorial step, shows the button panel instead of loading a scene.
		if (isEndTutiorial) {
			buttons.SetActive (true);
			return;
		}
		if (!isOpenGame) {
			if (GameSettings.isFirstLaunch && !isFirstLaunch) {
				gstat_manager.SetEventFirstLaunch ("FirstLaunch", "End Tutorial");
				isFirstLaunch = true;
			}
			LoadNextScene ();
		} else {
			if (GameSettings.isFirstLaunch && !isFirstLaunch) {
				gstat_manager.SetEventFirstLaunch ("FirstLaunch", "End Tutorial - To Mode -" + GameSettings.mode);
				isFirstLaunch = true;
			}
			isOpenGame = false;
			LoadGameScene ();
		}
	}

	private void LoadGameScene()
	{
		Application.LoadLevel (nameGameScene);
	}

	/// <summary>
	/// Loads the next level of the tutorial.
	/// </summary>
	private void LoadNextScene()
	{
		Application.LoadLevel (nameNextScene);
	}


	public void Fail()
    {
		fade.SetTrigger ("out");
		Invoke ("ResetTut", 1);
	}
	public void ResetTut()
    {
		// Unlike NextTutorial, sets player1, because the same lesson is replayed.
		GameSettings.player = GameSettings.eplayer.player1;
		GameSettings.kick = false;
		GameSettings.findVel = false;

		// Keeps the current game-scene target across the reload; Start of the reloaded scene
		// applies it.
		loadSceneReturn = nameGameScene;

		Application.LoadLevel (Application.loadedLevel);
	}

	void Start() {
		Prefs.SetInt ("tutorial", 1);

		GameSettings.player = GameSettings.eplayer.player1;
		GameSettings.kick = false;
		GameSettings.findVel = false;
		GameSettings.motion = false;
		// Publishes this instance through GameSettings.tutr.
		GameSettings.tutr = gameObject.GetComponent<tutorial> ();
		// Slow lessons reuse the single-shot hint.
		if (type == eType.one || type == eType.slow) {
			OneShoot ();
		}
		if (type == eType.board) {
			BoardShoot ();
		}
		if (type == eType.slice) {
			SliceShoot ();
		}
		if (type == eType.mega) {
			MegaShoot ();
		}

		// Set only when arriving from ResetTut: both exits and the back button point to the stored
		// scene, and clearing it lets a fresh load keep the inspector values.
		if (loadSceneReturn != string.Empty) {
            nameGameScene = loadSceneReturn;
            nameNextScene = loadSceneReturn;
            backButton.scene = loadSceneReturn;
            loadSceneReturn = string.Empty;
        }

		Invoke ("ShowInfoPanel", 1);
	}

	private void ShowInfoPanel()
    {
        // The panel is optional; when assigned, it gets the localized text and the value 3.
        if(infoPanel)
            infoPanel.Show(Localization.get(tutorialTextID), 3);
    }

    /// <summary>
    /// Each hint method moves the first animator to shootStartPoint and turns it toward the ball
    /// before firing its trigger.
    /// </summary>
    public void OneShoot () {
		anim.gameObject.SetActive (true);
		anim2.gameObject.SetActive (false);
		anim.gameObject.transform.position = shootStartPoint.transform.position;
		anim.gameObject.transform.localRotation = GetToBallRotation (anim.gameObject.transform.position);
	
		anim.SetTrigger ("oneshoot");
	}
	public void BoardShoot ()
	{
		anim.gameObject.SetActive (true);
		anim2.gameObject.SetActive (false);
		anim.gameObject.transform.position = shootStartPoint.transform.position;
		anim.gameObject.transform.localRotation = GetToBallRotation (anim.gameObject.transform.position);

		anim.SetTrigger ("boardshoot");
	}
	public void SliceShoot () {
		anim.gameObject.SetActive (true);
		anim2.gameObject.SetActive (false);
		anim.gameObject.transform.position = shootStartPoint.transform.position;
		anim.gameObject.transform.localRotation = GetToBallRotation (anim.gameObject.transform.position);
		// The second hint is placed now but enabled 1 s later by Show2.
		anim2.gameObject.transform.position = secondShootPoint.transform.position;
		anim2.gameObject.transform.localRotation = GetToBallRotation (anim2.gameObject.transform.position);
		Invoke ("Show2", 1);
		anim.SetTrigger ("double");
	}
	public void MegaShoot () {
		anim.gameObject.SetActive (true);
		anim2.gameObject.SetActive (false);
		anim.gameObject.transform.position = shootStartPoint.transform.position;
		anim.gameObject.transform.localRotation = GetToBallRotation (anim.gameObject.transform.position);

		anim.SetTrigger ("mega");
	}
	public void Show2()
    {
		anim2.gameObject.SetActive (true);
		anim2.SetTrigger ("double");
	}
	public Quaternion GetToBallRotation(Vector2 pos)
    {
		// Takes the angle from GameSettings.Angle2 between the given point and the ball, adds 180
		// degrees and applies it around the Z axis.
		return Quaternion.Euler (0, 0, GameSettings.Angle2 (pos, mball.transform.position, 1) + 180);
	}
	/// <summary>
	/// Re-shows the hint after a release; it has no slow branch, so slow lessons get no repeat
	/// hint.
	/// </summary>
	private void show()
    {
		if (type == eType.one) {
			OneShoot ();
		}
		if (type == eType.board) {
			BoardShoot ();
		}
		if (type == eType.slice) {
			SliceShoot ();
		}
		if (type == eType.mega) {
			MegaShoot ();
		}
	}
	/// <summary>
	/// Timing: the info panel appears at 1 s and Fail at 4 s, whose fade plus 1 s reloads the scene
	/// about 5 s after the fault.
	/// </summary>
	public void FailSet()
    {
		fail = true;
		animFoul.SetTrigger ("on");
		Invoke ("ShowInfoPanel", 1);
		Invoke ("Fail", 4);
	}
	void Update () {
		// motion latches true while the simulator plays. If play then stops with neither a goal
		// nor a fail, for example the puck comes to rest, the lesson fails.
		if (Simulation.Simulator.Instance.isPlay) {
			GameSettings.motion = true;
		}
		if (!Simulation.Simulator.Instance.isPlay && GameSettings.motion && !fail && !finish) {
			FailSet ();
		}

		if (Input.GetMouseButtonDown (0)) {
			CancelInvoke ("show");
			CancelInvoke ("Show2");
			anim.gameObject.SetActive (false);
			anim2.gameObject.SetActive (false);
			// Casts along +Z from the click point and collects every collider hit, so the skip
			// button is found even behind other colliders.
			RaycastHit2D[] hits = Physics2D.RaycastAll (Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector3.forward);
			foreach (var h in hits) {
				if (type == eType.mega && !kick && h.collider != null && h.collider.gameObject == shootStartPoint) {
					isMegaDist = true;
				}
				if (h.collider.gameObject == skipBtn) {
					NextTutorial ();
				}
			}
		}

		if (Input.GetMouseButton (0) && !kick && isMegaDist && type == eType.mega) {
			// In a mega lesson, isMegaTime is true while the pointer is at least 2 world units
			// from the start point.
			if (Vector2.Distance (shootStartPoint.transform.position, 
							Camera.main.ScreenToWorldPoint (Input.mousePosition)) >= 2) {
				isMegaTime = true;
			}
			else
				isMegaTime = false;
		}

		if (Input.GetMouseButtonUp (0)) {
			isMegaDist = false;
			isMegaTime = false;
			// Queues the hint 2 s after release; Kick or a new press cancels it.
			if(!kick)
				Invoke ("show", 2);
		}
	}
}
