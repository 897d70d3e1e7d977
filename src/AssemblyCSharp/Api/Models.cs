/*
 * Response shapes for the account server's JSON, filled by fastJSON, which matches fields by name;
 * hence the snake_case fields. Every response carries status and message, and RespAuth adds
 * firstLogin to the user.
 */
using System.Collections.Generic;

namespace AssemblyCSharp.Api
{
    public enum Status { success }

    public enum Category { Spinner, Reward, YouTuber }

    public enum ItemObtainChannel { LoginReward }

    public class Item
    {
        public int id;
        public string name;
        public string category;
        public bool can_purchase;
        public int cost_coins;
    }

    public class Licenses
    {
        public int item_id;
    }

    public class User
    {
        public string key;
        public string name;
        public int level;
        public int experience;
        public int coins;
        public List<Licenses> licenses;
    }

    public class Resp
    {
        public string status;
        public string message;
    }

    public class RespItemDictionary : Resp
    {
        /// <summary>
        /// Keyed by the item id as text, for example "2".
        /// </summary>
        public Dictionary<string, Item> items;
    }

    public class RespUser : Resp
    {
        public User user;
    }

    public class RespAuth : RespUser
    {
        public bool firstLogin;
    }
}
