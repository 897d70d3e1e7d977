/*
 * Panel whose Start finds a child WebView, and which hides itself by deactivating its own
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
namespace AssemblyCSharp
{
	public class NoticeUI : MonoBehaviour
	{
		private WebView webview;
		void Start()
		{
			webview = gameObject.GetComponentInChildren<WebView>();
        }

		public void HideNoticeUI()
		{
			gameObject.SetActive(false);

        }
	}
}
