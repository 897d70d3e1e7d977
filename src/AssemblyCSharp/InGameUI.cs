/*
 * Forwards the in-game quit action to the GameMainController that Awake finds on the main camera.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AssemblyCSharp
{
	public class InGameUI : MonoBehaviour
	{
		private GameMainController gameBehavior;

		private void Awake()
		{
			gameBehavior = Camera.main.GetComponent<GameMainController>();
		}

		public void OnQuit()
		{
			gameBehavior.LeaveGame();
		}

	}
}
