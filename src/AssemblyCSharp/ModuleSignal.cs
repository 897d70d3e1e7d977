/*
 * Static signals shared between modules. UserModule dispatches user, login and item-obtained
 * changes, and ShopModule listens for user updates and dispatches catalogue and owned-item lists.
 */
using System.Collections.Generic;
using AssemblyCSharp.Api;
using UnityEngine;
using strange.extensions.signal.impl;

namespace AssemblyCSharp{
    public class ModuleSignal {
        public static readonly Signal<User> UserInfoUpdate = new Signal<User>();

        public static readonly Signal<string,List<Item>> CategoryListUpdate = new Signal<string,List<Item>>();

        public static readonly Signal<List<Item>> MineItemsUpdate = new Signal<List<Item>>();

        public static readonly Signal<bool> LoginStatusChanged = new Signal<bool>();

        public static readonly Signal<Item,ItemObtainChannel> ObtainItemEvent = new Signal<Item,ItemObtainChannel>();
        
        
    }
}
