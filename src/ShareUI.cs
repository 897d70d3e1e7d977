/*
 * Base for share screens. It passes a platform name to the share manager, or on null hides the
 * share channels through GameMainController.
 */
using UnityEngine;
using UnityEngine.UI;


public class ShareUI : MonoBehaviour
{
	private GameMainController gameBehavior;
	/// <summary>
	/// Protected so that subclasses can call it from their own Awake.
	/// </summary>
	protected void Awake()
	{
		gameBehavior = Camera.main.GetComponent<GameMainController>();
	}

	public void OnShareClick(string platformType)
	{
		if (platformType == null)
		{
			Debug.Log("platformType is null");
			HideShareChannels();

			return;
		}
		Services.LoginAndShareManager.Instance().OnShare(platformType);
	}

	public void HideShareChannels()
	{
		gameBehavior.HideShareChannels();
	}

}
