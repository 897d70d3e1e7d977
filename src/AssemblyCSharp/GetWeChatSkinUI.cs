/*
 * Code-entry panel that compares the typed text with one fixed code and, on a match, requests item
 * 70 and closes itself through the GameMainController on the main camera. Every outcome is
 * reported by a short-lived ErrorMessage spawned under the scene's Canvas.
 */
using System;
using AssemblyCSharp.Api;
using UnityEngine;
using UnityEngine.UI;

namespace AssemblyCSharp
{
	public class GetWeChatSkinUI : MonoBehaviour
	{
		private GameMainController gameBehavior;
		public ErrorMessage errorMessageUIPrefab;
		public InputField inputText;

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
		public void HideUI()
		{
			gameBehavior.HideGetSkinPanel();
		}

		/// <summary>
		/// Empty input and wrong text show the same error. The success toast and the panel close
		/// happen as soon as BuyItem returns, without looking at the callback's result.
		/// </summary>
		public void GetSkinBtn()
		{
			string code = inputText.text;
			if (string.IsNullOrEmpty(code))
			{
				ShowErrorMessage("获取码错误，请关注微信公众号！");
				return;
			}
			if (code.Equals("3177"))
			{
				UserModule.Instance.BuyItem(70, BuyCallback);
				ShowErrorMessage("获取成功！");
				gameBehavior.HideGetSkinPanel();
			}
			else {
				ShowErrorMessage("获取码错误，请关注微信公众号！");
			}
		}

		private void ShowErrorMessage(string errorMessage)
		{
			// Requires a GameObject named Canvas in the scene. SetAsLastSibling draws the toast on
			// top, and it is destroyed after one second.
			ErrorMessage error = UnityEngine.Object.Instantiate<ErrorMessage>(errorMessageUIPrefab, GameObject.Find("Canvas").gameObject.transform);
			error.SetErrorMessageText(errorMessage);
			error.transform.SetAsLastSibling();
			UnityEngine.Object.Destroy(error.gameObject, 1);
		}

		public void BuyCallback(Exception err, Item item)
		{
		}

	}
}
