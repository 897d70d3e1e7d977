/*
 * Caches the shop catalogue fetched through Apis, both by id and grouped by category, and works
 * out the items the user owns. GetShopItems retries every three seconds until a fetch succeeds. It
 * then hands the data to UpdateShopItem, which rebuilds the caches, announces the supported
 * categories and rebuilds the owned list. The owned list is rebuilt from scratch whenever the user
 * changes or a local item is added. It always starts with the default item, then the server
 * licenses, then locally granted items.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UniRx;
using AssemblyCSharp.Api;

namespace AssemblyCSharp{
    public class ShopModule{
        /// <summary>
        /// Grouped by Item.category. A refresh clears the dictionary, so lists handed out earlier
        /// are not refilled; GetCategoryList makes new ones.
        /// </summary>
        Dictionary<string,List<Item>> categoryGroups;
        List<Item> myItems;
        /// <summary>
        /// Mirrors myItems so that IsOwner is a set lookup.
        /// </summary>
        HashSet<int> myItemIds;
        Dictionary<int,Item> allItems;
        /// <summary>
        /// Item ids granted on the client before a server license exists. UpdateMyItems drops an id
        /// once a license for it arrives.
        /// </summary>
        HashSet<int> localSnsIds;
        
        private static ShopModule _instance = null;
        /// <summary>
        /// Only these categories get a CategoryListUpdate after a refresh.
        /// </summary>
        private Category[] supportCategory = new Category[] {Category.Spinner,Category.Reward,Category.YouTuber};
        
        private ShopModule(){
            categoryGroups = new Dictionary<string,List<Item>>();
            allItems =  new Dictionary<int,Item>();
            myItems = new List<Item>();
            myItemIds = new HashSet<int>();
            // Subscribes when Instance is first touched, so user updates dispatched earlier are
            // not seen here.
            ModuleSignal.UserInfoUpdate.AddListener(OnUserInfoUpdate);
            
            // get local presented itemId
            localSnsIds =  new HashSet<int>();
        }

        public static ShopModule Instance {
            get {
                return _instance ?? (_instance = new ShopModule());
            }
        }

        /// <summary>
        /// Returns null for any id outside the catalogue, which includes every id before the first
        /// successful fetch.
        /// </summary>
        public Item GetItem(int itemId){
            if(allItems.ContainsKey(itemId)){
                return allItems[itemId];
            }
            return null;
        }

        bool IsSnsId(int itemId){
            switch(itemId){
                case 7:
                case 8:
                case 9:
                case 10:
                case 67:
                case 69:
                case 70:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Ids outside the IsSnsId list are ignored. An accepted id rebuilds the owned list at once
        /// and dispatches MineItemsUpdate, and adding the same id twice has no extra effect.
        /// </summary>
        public void AddLocalSnsItem(int itemId){
            if(!IsSnsId(itemId)){
                return;
            }
            localSnsIds.Add(itemId);
            UpdateMyItems();
        }

        public bool IsOwner(int itemId){
            return myItemIds.Contains(itemId);
        }
        
        public void GetShopItems(){
          Apis.GetShopItems(delegate(Exception err, RespItemDictionary data){
              if(err != null){
                  Debug.Log("get shop item failed");
                  // A TimeSpan of 30,000,000 ticks of 100 ns each is 3 seconds. Retries have no
                  // limit.
                  Observable.Timer(new TimeSpan(30000000)).Subscribe(x => GetShopItems());
                  return;
              }
              if(data.status != Status.success.ToString()){
                  Debug.Log(data.message);
                  Observable.Timer(new TimeSpan(30000000)).Subscribe(x => GetShopItems());
                  return;
              }
              UpdateShopItem(data.items);
              return;
          });  
        }

        public List<Item> GetMineItems(){
            return myItems;
        }
        
        public void OnUserInfoUpdate(User data){
            UpdateMyItems();
        }

        /// <summary>
        /// An unknown category gets an empty list that is stored, so this never returns null and
        /// repeated calls return the same instance.
        /// </summary>
        public List<Item> GetCategoryList(string category){
            List<Item> list;
            if(categoryGroups.ContainsKey(category)){
                list = categoryGroups[category];
            }else{
                list = new List<Item>();
                categoryGroups.Add(category,list);
            }
            return list;
        }

        void AddCategoryItem(Item item){
            List<Item> list = GetCategoryList(item.category);
            list.Add(item);
        }

        /// <summary>
        /// Each local id needs a catalogue entry. Before the catalogue loads, every local id is
        /// logged as unknown and skipped.
        /// </summary>
        void AddLocalSnsItem(){
            foreach (int itemId in localSnsIds){
                Item item = GetItem(itemId);
                if(item == null){
                    Debug.LogError("unknown item:"+itemId);
                    continue;
                }
                myItems.Add(item);
                myItemIds.Add(item.id);
            }
        }

        void UpdateMyItems(){
            myItems.Clear();
            myItemIds.Clear();
            // If the catalogue lacks the default item, a bare Item with only its id stands in.
            Item defaultItem = GetItem(UserModule.DEFAULT_ITEM_ID);
            if(defaultItem == null){
                defaultItem = new Item();
                defaultItem.id = UserModule.DEFAULT_ITEM_ID;
            }
            myItems.Add(defaultItem);
            myItemIds.Add(UserModule.DEFAULT_ITEM_ID);
            List<Licenses> licenses = UserModule.Instance.Me.licenses;
            // The list is still dispatched with the default item when there are no licenses or no
            // catalogue yet, so listeners always receive a non-empty list.
            if(licenses == null || licenses.Count == 0 || allItems.Count == 0){
                Debug.LogWarning("return for empty check");
                AddLocalSnsItem();
                ModuleSignal.MineItemsUpdate.Dispatch(myItems);
                return;
            }
            foreach(Licenses item in licenses){
                Item detail = GetItem(item.item_id);
                if(detail == null){
                    Debug.LogError("unknown item:"+item.item_id);
                    continue;
                }
                myItems.Add(detail);
                myItemIds.Add(detail.id);
                // Once the server license covers the id, the local grant is dropped so the item is
                // not added twice.
                localSnsIds.Remove(detail.id);
            }
            AddLocalSnsItem();
            ModuleSignal.MineItemsUpdate.Dispatch(myItems);
        }

        void UpdateShopItem(Dictionary<string,Item> data){
            categoryGroups.Clear();
            allItems.Clear();
            foreach(KeyValuePair<string,Item> kvp in data){
                AddCategoryItem(kvp.Value);
                // Dictionary.Add throws if two entries share an Item.id.
                allItems.Add(kvp.Value.id,kvp.Value);
            }
            foreach(Category category in supportCategory){
                NotifyCategoryUpdate(category.ToString());
            }
            UpdateMyItems();
        }

        void NotifyCategoryUpdate(string category){
            ModuleSignal.CategoryListUpdate.Dispatch(category,GetCategoryList(category));
        }

        /// <summary>
        /// Loads "TextureAssets/spin/items-t" plus the id; id 12 gives "items-t12". A missing
        /// sprite falls back to items-t1, and the result is still null if that one is missing too.
        /// </summary>
        public static Sprite GetSpriteById(uint itemId){
            Sprite sprite = Resources.Load("TextureAssets/spin/items-t"+itemId, typeof(Sprite)) as Sprite;
            if(sprite == null){
                sprite =  Resources.Load("TextureAssets/spin/items-t1", typeof(Sprite)) as Sprite;
            }
            return sprite;
        }

    }
}
