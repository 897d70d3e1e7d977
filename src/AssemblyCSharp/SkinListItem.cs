/*
 * One row of the skin shop. SetItemData stores an Item and runs Init, which fills the name, lock
 * icon, preview sprite and action button from that item, from ShopModule ownership and from
 * UserModule's current selection. The button's handler depends on state: buy (a fixed external
 * page plus a request for the listed ids), prompt to log in, or equip. A purchase spawns a Loading
 * overlay that BuyCallback removes; on success the returned Item replaces itemData and Init
 * redraws the row, and on failure a toast shows the error. SetIsLogin must be called before
 * SetItemData, because SetButton reads isLogin.
 */
using System;
using AssemblyCSharp.Api;
using UnityEngine;
using UnityEngine.UI;

namespace AssemblyCSharp
{
	public class SkinListItem : MonoBehaviour
	{
		public Image spinBackgroundImg;
		public Text spinNameText;
		public Image spinLockImg;
		public Image spinImg;
		public Button spinBuyButton;
		public Text spinBuyButtonCoinText;

		public int[] snsItemIds = {
			7, 8, 9, 10, 67, 69
		};

		// error message
		public ErrorMessage errorMessageUIPrefab;
		public Loading loadingUIPrefab;
		/// <summary>
		/// Holds the overlay created in OnBuy so that BuyCallback or the per-platform helpers can
		/// destroy it later.
		/// </summary>
		public GameObject loadingUI;
		public bool isLogin;
		public Item itemData;
		/// <summary>
		/// Copied from itemData.id in SetItemData and used for every ownership, sprite and purchase
		/// lookup below.
		/// </summary>
		private int itemId;

		public void SetIsLogin(bool isLoginStatus)
		{
			isLogin = isLoginStatus;
		}

		/// <summary>
		/// data must be non-null, because its id and fields are read immediately, and the whole row
		/// is rebuilt from it.
		/// </summary>
		public void SetItemData(Item data)
		{
			itemData = data;
			itemId = itemData.id;
			Init();
		}

		private void Init()
		{
			SetSpinName(itemData.name);
			SetSpinLockImg(itemData.can_purchase);
			SetSpinImg();
			SetButton();
		}

		private void SetSpinName(string spinName)
		{
			spinNameText.text = spinName;
		}

		/// <summary>
		/// Lock visibility depends only on ShopModule ownership: an owned item hides the lock, and
		/// anything else shows it.
		/// </summary>
		private void SetSpinLockImg(bool can_purchase)
		{
			if (ShopModule.Instance.IsOwner(itemId))
			{
				HideSkinLockImg();
			}
			else
			{
				ShowSkinLockImg();
			}
		}

		private void SetSpinImg()
		{
			// The path is built from the id; for example, id 12 loads
			// TextureAssets/spin/items-t12. A missing asset makes the cast yield null, so the code
			// falls back to items-t1.
			Sprite spriteItem = Resources.Load("TextureAssets/spin/items-t" + itemId, typeof(Sprite)) as Sprite;
			if(spriteItem == null)
			{
				spriteItem = Resources.Load("TextureAssets/spin/items-t1" , typeof(Sprite)) as Sprite;
			}
			spinImg.sprite = spriteItem;

		}

		/// <summary>
		/// Picks one of five states, in order: purchasable and not owned, currently selected,
		/// owned, reward category, or hidden. The first match wins, so a purchasable item that is
		/// not owned never reaches the selected branch.
		/// </summary>
		private void SetButton()
		{
			Button btn = spinBuyButton.GetComponent<Button>();
			if (itemData.can_purchase && !ShopModule.Instance.IsOwner(itemId))
			{
				string btnTxt = string.Empty;
				string btnImgName = "buy_by_coins";
				bool isUseCoin = false;
				// Ids 7, 8, 9, 10, 67, 69 and 70 get a fixed label and sprite. Any other id shows
				// a coin price when logged in and a login prompt otherwise. For example, id 42
				// with isLogin true and cost_coins 300 uses the coin_cost sprite, and the coin
				// label reads 300.
				switch (itemId)
				{
					case 7:
						btnTxt = "好评获取";
						btnImgName = "follow";
						break;
					case 8:
						btnTxt = "好评获取";
						btnImgName = "tweet";
						break;
					case 9:
						btnTxt = "好评获取";
						btnImgName = "like";
						break;
					case 10:
						btnTxt = "好评获取";
						btnImgName = "subscribe";
						break;
					case 67:
						btnTxt =  "好评获取";
						btnImgName = "join";
						break;
					case 69:
						btnTxt =  "好评获取";
						btnImgName = "join";
						break;
					case 70:
						btnTxt =  "好评获取";
						btnImgName = "join";
						break;
					default:
					if(isLogin)
					{
						isUseCoin = true;
						btnTxt = "购买" + itemData.cost_coins.ToString();
						btnImgName = "coin_cost";
					}
					else{
						btnTxt = "登录购买";
						btnImgName = "logintobuy";
					}

					break;

				}
				SetButtonText(btnTxt,isUseCoin);
				SetButtonImg(btn, btnImgName);
				// Even the fixed-id items reach OnBuy only when logged in; otherwise the click
				// goes to LoginToBuy. AddListener appends, so handlers from earlier Init calls
				// stay attached until OnBuy's RemoveAllListeners runs.
				if (isLogin)
				{
					btn.onClick.AddListener(delegate ()
					{
						OnBuy(btn);
					});
				}
				else
				{
					btn.onClick.AddListener(delegate ()
					{
						LoginToBuy(btn);
					});
				}

			}
			// 是否当前选中
			else if(itemId == UserModule.Instance.CurrentItemId)
			{
				// The selected row gets the checked background and a hidden coin label, and its
				// button shrinks to a 48x48 icon and is disabled so it cannot be pressed again.
				ChangeSpinBackground(true);
				SetButtonText(string.Empty,false);
				var rectTransform = btn.GetComponent<RectTransform>();
				rectTransform.sizeDelta = new Vector2(48, 48);
				SetButtonImg(btn, "ic_item_checked");
				btn.enabled = false;
			}
			else if (ShopModule.Instance.IsOwner(itemId))
			{
				// An owned item that is not selected gets a button that equips it through UseIt.
				SetButtonText("使用",false);
				SetButtonImg(btn, "use");
				btn.onClick.AddListener(delegate ()
				{
					UseIt(btn);
				});
			}
			else if(itemData.category == Category.Reward.ToString()){
				SetButtonText("未解锁", false);
				SetButtonImg(btn, "unlock");
				btn.enabled = false;
			}
			else
			{
				// Any remaining case (not purchasable, not owned and not a reward) deactivates the
				// button's GameObject.
				HideBuyButton();
			}
		}

		/// <summary>
		/// Loads TextureAssets/&lt;name&gt; as a Sprite; a missing asset leaves the button's sprite
		/// null.
		/// </summary>
		private void SetButtonImg(Button btn, string btnImgName)
		{
			Sprite bg = Resources.Load("TextureAssets/" + btnImgName, typeof(Sprite)) as Sprite;
			btn.image.sprite = bg;
		}

		/// <summary>
		/// Only the coin label changes here: it is filled and shown when isUseCoin is true and
		/// hidden otherwise.
		/// </summary>
		private void SetButtonText(string btnTxt, bool isUseCoin)
		{
			ChangeSpinBuyButtonStyle(isUseCoin);
		}

		/// <summary>
		/// Puts a Loading overlay under the scene Canvas, clears the button's listeners, and then
		/// dispatches by id. Ids 7 to 10 go through helpers that drop the overlay at once, open an
		/// external page and request the item. Ids 67, 69 and 70 open the page and request their
		/// own id, and any other id just requests itself. Every request reports back to
		/// BuyCallback.
		/// </summary>
		private void OnBuy(Button btn)
		{
			// 显示加载动画
			Loading loading = UnityEngine.Object.Instantiate<Loading>(loadingUIPrefab, GameObject.Find("Canvas").gameObject.transform);
			loadingUI = loading.gameObject;


			// 每次添加监听之前先清除监听器
			btn.onClick.RemoveAllListeners();
			switch (itemId)
			{
				case 7:
					TwitterFollow();
					break;
				case 8:
					TwitterTweet();
					break;
				case 9:
					FacebookLike();
					break;
				case 10:
					YoutubeSubscribe();
					break;
				case 67:
					Application.OpenURL("https://www.taptap.com/app/APP_ID");
					UserModule.Instance.BuyItem(67, BuyCallback);
					break;
				case 69:
					Application.OpenURL("https://www.taptap.com/app/APP_ID");
					UserModule.Instance.BuyItem(69, BuyCallback);
					break;
				case 70:
					Application.OpenURL("https://www.taptap.com/app/APP_ID");
					UserModule.Instance.BuyItem(70, BuyCallback);
					break;
				default:
					UserModule.Instance.BuyItem(itemId, BuyCallback);
					break;
			}
		
		}

		/// <summary>
		/// Uses the same toast as the other panels but keeps it for three seconds; a GameObject
		/// named Canvas must exist.
		/// </summary>
		private void ShowErrorMessage(string errorMessage)
		{
			ErrorMessage error = UnityEngine.Object.Instantiate<ErrorMessage>(errorMessageUIPrefab, GameObject.Find("Canvas").gameObject.transform);
			error.SetErrorMessageText(errorMessage);
			error.transform.SetAsLastSibling();
			UnityEngine.Object.Destroy(error.gameObject, 3);
		}
		/// <summary>
		/// Sets the global current item and sends RefreshSkinShop to this object and its parents.
		/// With Unity's default option, an error is logged if none of them handles it. The row
		/// itself is not redrawn here.
		/// </summary>
		private void UseIt(Button btn)
		{
			UserModule.Instance.CurrentItemId = itemId;
			SendMessageUpwards("RefreshSkinShop");
		}

		/// <summary>
		/// Receives either an error or the updated Item. The overlay is removed in both cases if it
		/// still exists, since the platform helpers may already have destroyed it. An error shows
		/// its message as a toast; a success replaces itemData and reruns Init.
		/// </summary>
		public void BuyCallback(Exception err, Item item)
		{
			if (loadingUI != null)
			{
				UnityEngine.Object.Destroy(loadingUI);
			}
			if (err != null)
			{
				ShowErrorMessage(err.Message);
			}
			else
			{
				// 刷新
				itemData = item;
				Init();				
			}

		}

		/// <summary>
		/// Only logs and shows a toast; no request is made while logged out.
		/// </summary>
		private void LoginToBuy(Button btn)
		{
			Debug.Log("+++ login to buy +++");
			ShowErrorMessage("购买前请先登录");

		}

		/// <summary>
		/// Destroys the overlay immediately instead of waiting for BuyCallback, then opens the page
		/// and requests itemId; the helpers below repeat these same steps.
		/// </summary>
		private void TwitterFollow()
		{
			Debug.Log("+++ twitter follow +++");
			if (loadingUI != null)
			{
				UnityEngine.Object.Destroy(loadingUI);
			}

			Application.OpenURL("https://www.taptap.com/app/APP_ID");
			UserModule.Instance.BuyItem(itemId, BuyCallback);
		}

		private void TwitterTweet()
		{
			Debug.Log("+++ twitter tweet +++");
			if (loadingUI != null)
			{
				UnityEngine.Object.Destroy(loadingUI);
			}

			Application.OpenURL("https://www.taptap.com/app/APP_ID");
			UserModule.Instance.BuyItem(itemId,BuyCallback);
		}
		
		private void FacebookLike()
		{
			Debug.Log("+++ facebook like +++");
			if (loadingUI != null)
			{
				UnityEngine.Object.Destroy(loadingUI);
			}

			Application.OpenURL("https://www.taptap.com/app/APP_ID");
			UserModule.Instance.BuyItem(itemId,BuyCallback);
		}

		private void YoutubeSubscribe()
		{
			Debug.Log("+++ youtube subscribe +++");
			if (loadingUI != null)
			{
				UnityEngine.Object.Destroy(loadingUI);
			}
			Application.OpenURL("https://www.taptap.com/app/APP_ID");
			UserModule.Instance.BuyItem(itemId,BuyCallback);
		}

		private void DiscordJoin()
		{
			Debug.Log("+++ discord join +++");
			if (loadingUI != null)
			{
				UnityEngine.Object.Destroy(loadingUI);
			}
			Application.OpenURL("https://www.taptap.com/app/APP_ID");
			UserModule.Instance.BuyItem(itemId,BuyCallback);
		}

		private void SetSpinBuyButtonCoinText()
		{
			spinBuyButtonCoinText.text = itemData.cost_coins.ToString();
		}

		/// <summary>
		/// Toggles only the Image component, so the lock's GameObject stays active.
		/// </summary>
		private void ShowSkinLockImg()
		{
			Image lockImg = spinLockImg.GetComponent<Image>();
			lockImg.enabled = true;
		}

		private void HideSkinLockImg()
		{
			Image lockImg = spinLockImg.GetComponent<Image>();
			lockImg.enabled = false;
		}

		private void ShowBuyButton()
		{
			GameObject buyButton = spinBuyButton.GetComponent<Button>().gameObject;
			buyButton.SetActive(true);
		}

		private void HideBuyButton()
		{
			GameObject buyButton = spinBuyButton.GetComponent<Button>().gameObject;
			buyButton.SetActive(false);
		}

		/// <summary>
		/// The coin label is visible only for the coin-purchase case chosen in SetButton.
		/// </summary>
		private void ChangeSpinBuyButtonStyle(bool isUseCoin)
		{
			if (isUseCoin)
			{
				SetSpinBuyButtonCoinText();
				ShowSpinBuyButtonCoinText();
			}
			else
			{
				HideSpinBuyButtonCoinText();
			}
		}

		/// <summary>
		/// selected picks bg_itemcase_checked and otherwise bg_itemcase_normal, both loaded from
		/// TextureAssets.
		/// </summary>
		private void ChangeSpinBackground(bool selected)
		{
			string imgName = "bg_itemcase_normal";
			if (selected)
			{
				imgName = "bg_itemcase_checked";
			}
			Sprite bg = Resources.Load("TextureAssets/" + imgName, typeof(Sprite)) as Sprite;
			spinBackgroundImg.sprite = bg;
		}

		private void ShowSpinBuyButtonCoinText()
		{
			GameObject buyButtonCoinText = spinBuyButtonCoinText.GetComponent<Text>().gameObject;
			buyButtonCoinText.SetActive(true);
		}

		private void HideSpinBuyButtonCoinText()
		{
			GameObject buyButtonCoinText = spinBuyButtonCoinText.GetComponent<Text>().gameObject;
			buyButtonCoinText.SetActive(false);
		}

	}
}
