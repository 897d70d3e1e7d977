/*
 * Calls the account server over HTTP. Each public method builds a path with escaped query values,
 * and Call joins it to BaseUrl, read at call time. Call sends the request on a background thread,
 * throws on a non-success status and parses the body with fastJSON into the response type.
 * ObserveOnMainThread then hands the result or the exception to the callback. A body whose status
 * is not success still arrives as data with a null error, so callers check status themselves.
 */
using System;
using System.IO;
using System.Net.Http;
using UniRx;

namespace AssemblyCSharp.Api
{
    /// <summary>
    /// On failure data is default(T), null for the response classes.
    /// </summary>
    public delegate void ApiCallback<T>(Exception err, T data);

    /// <summary>
    /// Client of the account server. Requests run off the main thread and every answer, or the
    /// failure of a request, reaches the callback on the main thread.
    /// </summary>
    public static class Apis
    {
        public static readonly string PROVIDER_GOOGLE = "google";
        public static readonly string PROVIDER_FACEBOOK = "facebook";
        public static readonly string PROVIDER_SINA_WEIBO = "weibo";
        public static readonly string PROVIDER_QQ = "qq";
        public static readonly string PROVIDER_WECHAT = "wechat";

        /// <summary>The account server's address, ending with a slash.</summary>
        public static string BaseUrl = "http://localhost:8080/";

        static readonly HttpClient http = new HttpClient();

        public static void GetShopItems(ApiCallback<RespItemDictionary> cb)
        {
            Call(HttpMethod.Get, "shop/items", cb);
        }

        public static void GetUser(string key, ApiCallback<RespUser> cb)
        {
            // A null key is sent as an empty value rather than left out.
            Call(HttpMethod.Get, "user?key=" + Uri.EscapeDataString(key ?? ""), cb);
        }

        public static void PostUserBuy(string key, int itemId, ApiCallback<RespUser> cb)
        {
            Call(HttpMethod.Post, "user/buy?key=" + Uri.EscapeDataString(key ?? "") + "&item_id=" + itemId, cb);
        }

        public static void AuthByProvider(string provider, string token, ApiCallback<RespAuth> cb)
        {
            // The provider gets no default: Uri.EscapeDataString throws ArgumentNullException on
            // null, on the caller's thread before any request.
            Call(HttpMethod.Post, "auth?provider=" + Uri.EscapeDataString(provider) + "&token=" + Uri.EscapeDataString(token ?? ""), cb);
        }

        static void Call<T>(HttpMethod method, string path, ApiCallback<T> cb)
        {
            Observable.Start(() => {
                HttpResponseMessage response = http.Send(new HttpRequestMessage(method, BaseUrl + path));
                response.EnsureSuccessStatusCode();
                return fastJSON.JSON.ToObject<T>(new StreamReader(response.Content.ReadAsStream()).ReadToEnd());
            }).ObserveOnMainThread().Subscribe(data => cb(null, data), err => cb(err, default(T)));
        }
    }
}
