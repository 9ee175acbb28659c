/*
 * Shows a panel for joining two VK communities and tracks the player's membership. Start reads the
 * stored autologin type; for VK players it shows the VK panel and queries membership of both
 * groups through VkApi. The callbacks parse the JSON reply's "response" field into isJoin flags
 * and mark the check done. Update handles taps: a join button acts only after its check succeeded.
 * It opens a yes/no dialog for non-members, whose OK sends the join request, and opens a page for
 * members.
 */
using UnityEngine;
using System.Collections.Generic;
using com.playGenesis.VkUnityPlugin;
using Facebook.MiniJSON;

public class vkJoinGroup : MonoBehaviour {
	public GameObject vkObj;
	public GameObject allObj;
	public GameObject joinObj1;
	public GameObject joinObj2;

	/// <summary>
	/// isCheck flags become true only after a membership reply without error; until then, taps on
	/// join buttons only play their animation.
	/// </summary>
	public bool isVk;
	public bool isCheck1;
	public bool isCheck2;
	public bool isJoin1;
	public bool isJoin2;

	void Start()
	{
		// An empty default means a missing key takes the non-VK branch.
		var _type = PlayerPrefs.GetString ("autologin", string.Empty);
		if (_type == "vk") {
			vkObj.SetActive (true);
			allObj.SetActive (false);
			isVk = true;
		} else {
			vkObj.SetActive (false);
			allObj.SetActive (true);
		}

		if (isVk) {
			CheckGroup1 ();
			CheckGroup2 ();
		}
	}
	public void CheckGroup1()
	{
		// Needs the current VK token, so it is only called when isVk is set.
		VkApi.VkApiInstance.Call("groups.isMember?group_id=97335319&user_id="+VkApi.currentToken.user_id, isMember1);
	}
	public void JoinGroup1()
	{
		// The callback resolves to the private JoinGroup1 overload whose signature matches the
		// delegate, not to this method.
		VkApi.VkApiInstance.Call("groups.join?group_id=97335319", JoinGroup1);
	}
	public void CheckGroup2()
	{
		VkApi.VkApiInstance.Call("groups.isMember?group_id=78616012&user_id="+VkApi.currentToken.user_id, isMember2);
	}
	public void JoinGroup2()
	{
		VkApi.VkApiInstance.Call("groups.join?group_id=78616012", JoinGroup2);
	}

	/// <summary>
	/// Runs only when obj.ei is null. A response of "1" marks the group joined, and any other value
	/// clears the flag.
	/// </summary>
	void JoinGroup1(VkResponseRaw obj, params object[] args)
	{
		if (obj.ei == null) {
			print (obj.text);
			var resp = Json.Deserialize(obj.text) as Dictionary<string, object>;
			if(resp["response"].ToString() == "1")
			{
				isJoin1 = true;
			}
			else
			{
				isJoin1 = false;
			}
		}
	}
	void JoinGroup2(VkResponseRaw obj, params object[] args)
	{
		if (obj.ei == null) {
			print (obj.text);
			var resp = Json.Deserialize(obj.text) as Dictionary<string, object>;
			if(resp["response"].ToString() == "1")
			{
				isJoin2 = true;
			}
			else
			{
				isJoin2 = false;
			}
		}
	}

	void isMember1(VkResponseRaw obj, params object[] args)
	{
		if (obj.ei == null) {
			print (obj.text);
			var resp = Json.Deserialize(obj.text) as Dictionary<string, object>;
			if(resp["response"].ToString() == "1")
			{
				isJoin1 = true;
			}
			else
			{
				isJoin1 = false;
			}
			// Set only on a reply without error, so a failed check leaves the button inert.
			isCheck1 = true;
		}
	}
	void isMember2(VkResponseRaw obj, params object[] args)
	{
		if (obj.ei == null) {
			print (obj.text);
			var resp = Json.Deserialize(obj.text) as Dictionary<string, object>;
			if(resp["response"].ToString() == "1")
			{
				isJoin2 = true;
			}
			else
			{
				isJoin2 = false;
			}
			isCheck2 = true;
		}
	}

	void Update () {
		if (Input.GetMouseButtonDown (0)) 
		{
			// Unlike the tutorial's RaycastAll, only the first collider hit is used.
			var hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector3.forward);
			if (hit.collider != null) {
				var _obj = hit.collider.gameObject;
				if(_obj == joinObj1)
				{
					_obj.GetComponent<Animator>().SetTrigger("push");
					if(isCheck1)
					{
						if(!isJoin1)
						{
							// Each tap creates a new dialog and subscribes to its result.
							var win = (GameObject)Instantiate(Resources.Load("yesno"),
						                                  Vector3.zero,Quaternion.identity);
							win.GetComponent<MessageDialog>().SetWin("Вступление в сообщество", "Вступить в сообщество\nMini Hockey?");
							win.GetComponent<MessageDialog>().OnResult += YesNO1;
						}
						else
						{
							Application.OpenURL("http://studio.example/vk.html");
						}
					}
				}
				if(_obj == joinObj2)
				{
					_obj.GetComponent<Animator>().SetTrigger("push");
					if(isCheck2)
					{
						if(!isJoin2)
						{
							var win = (GameObject)Instantiate(Resources.Load("yesno"),
						                                  Vector3.zero,Quaternion.identity);
							win.GetComponent<MessageDialog>().SetWin("Вступление в сообщество", "Вступить в сообщество\nИгры ВКонтакте?");
							win.GetComponent<MessageDialog>().OnResult += YesNO2;
						}
						else
						{
							Application.OpenURL("https://vk.com/vkgames");
						}
					}
				}
			}
		}
	}
	
	void YesNO1(MessageDialog.eresult obj)
	{
		// Only OK sends the join request; other results are ignored.
		if (obj == MessageDialog.eresult.ok) {
			JoinGroup1();
		}
	}
	void YesNO2(MessageDialog.eresult obj)
	{
		if (obj == MessageDialog.eresult.ok) {
			JoinGroup2();
		}
	}
}
