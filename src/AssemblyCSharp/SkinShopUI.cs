/*
 * Keeps the latest item list for each category, received through ModuleSignal events that are
 * subscribed in Awake and removed in OnDestroy. Whenever a category list, the owned items or the
 * sign-in state changes, it rebuilds the rows: the old ones are destroyed and one SkinListItem is
 * instantiated per item in every stored category.
 */
using System.Collections.Generic;
using AssemblyCSharp.Api;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// The skin shop screen: one SkinListItem per catalogue item, rebuilt whenever the catalogue,
	/// the owned items, the sign-in or the selected item change; it also opens the obtain-item dialog.
	/// </summary>
	public class SkinShopUI : MonoBehaviour
	{
		public GameObject shopPanel;
		public Transform skinList;
		public SkinListItem skinListItemPrefab;
		public ObtainItemDialog obtainItemDialogPrefab;
		/// <summary>
		/// A newer list for a category replaces the older one; categories are never removed.
		/// </summary>
		private readonly Dictionary<string, List<Item>> categories = new Dictionary<string, List<Item>>();

		private void Awake()
		{
			ModuleSignal.CategoryListUpdate.AddListener(OnCategoryListUpdate);
			ModuleSignal.MineItemsUpdate.AddListener(OnMineItemsUpdate);
			ModuleSignal.LoginStatusChanged.AddListener(OnLoginStatusChanged);
			ModuleSignal.ObtainItemEvent.AddListener(OnObtainItem);
		}

		private void OnDestroy()
		{
			ModuleSignal.CategoryListUpdate.RemoveListener(OnCategoryListUpdate);
			ModuleSignal.MineItemsUpdate.RemoveListener(OnMineItemsUpdate);
			ModuleSignal.LoginStatusChanged.RemoveListener(OnLoginStatusChanged);
			ModuleSignal.ObtainItemEvent.RemoveListener(OnObtainItem);
		}

		private void OnCategoryListUpdate(string category, List<Item> items)
		{
			categories[category] = items;
			RefreshSkinShop();
		}

		private void OnMineItemsUpdate(List<Item> items)
		{
			RefreshSkinShop();
		}

		private void OnLoginStatusChanged(bool isLogin)
		{
			RefreshSkinShop();
		}

		private void OnObtainItem(Item item, ItemObtainChannel channel)
		{
			// A new dialog is made under the shop for every obtained item.
			UnityEngine.Object.Instantiate<ObtainItemDialog>(obtainItemDialogPrefab, transform);
		}

		public void ShowSkinShop()
		{
			shopPanel.SetActive(true);
		}

		public void HideSkinShop()
		{
			shopPanel.SetActive(false);
		}

		public void RefreshSkinShop()
		{
			for (int i = 0; i < skinList.childCount; i++)
			{
				// Unity defers Destroy to the end of the frame, so childCount stays fixed during
				// this loop and the old rows sit beside the new ones until then.
				UnityEngine.Object.Destroy(skinList.GetChild(i).gameObject);
			}
			foreach (List<Item> items in categories.Values)
			{
				foreach (Item item in items)
				{
					SkinListItem skin = UnityEngine.Object.Instantiate<SkinListItem>(skinListItemPrefab, skinList);
					// Names such as Item2 are what Scene.Find paths like Item2/Buy rely on.
					skin.name = "Item" + item.id;
					skin.SetIsLogin(UserModule.Instance.IsLogin);
					skin.SetItemData(item);
				}
			}
		}
	}
}
