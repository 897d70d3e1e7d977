/*
 * Recommendation panel whose buttons act through the GameMainController on the main camera. One
 * button opens an external page and requests item 69, another opens the code-entry skin panel, and
 * a third closes this panel.
 */
using System;
using AssemblyCSharp.Api;
using UnityEngine;
using UnityEngine.UI;

namespace AssemblyCSharp
{
	public class RecommendUI : MonoBehaviour
	{
		private GameMainController gameBehavior;
		public GameObject OKBtn;
		public GameObject cancelBtn;

		private void Awake()
		{
			gameBehavior = Camera.main.GetComponent<GameMainController>();
		}

		private void Start()
		{
		}

		private void Update()
		{
		}

		public void bugItemRecommend()
		{
			Application.OpenURL("https://www.taptap.com/app/APP_ID");
			UserModule.Instance.BuyItem(69, BuyCallback);
		}

		public void showGetUI()
		{
			gameBehavior.ShowGetSkinPanel();
		}

		public void BuyCallback(Exception err, Item item)
		{
		}

		public void HideRecommend()
		{
			gameBehavior.HideRecommendPanel();
		}
	}
}
