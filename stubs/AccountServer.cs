// Stand-in for the game's account server: HTTP on 127.0.0.1, with the catalogue and the users in
// memory. Sign-in by provider and token, profile by key, purchase with coins.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;

public class AccountServer : IDisposable
{
    public class Item { public int id; public string name, category; public bool can_purchase; public int cost_coins; }
    public class Licence { public int item_id; }
    public class User { public string key, name; public int level = 1, experience, coins = StartingCoins; public List<Licence> licenses = new List<Licence>(); }

    public const int StartingCoins = 200, RewardItemId = 11;

    public static readonly Item[] Catalogue =
    {
        new Item { id = 1, name = "Classic", category = "Spinner" },
        new Item { id = 2, name = "Ocean", category = "Spinner", can_purchase = true, cost_coins = 100 },
        new Item { id = 3, name = "Gold", category = "Spinner", can_purchase = true, cost_coins = 500 },
        new Item { id = 67, name = "Join", category = "Spinner", can_purchase = true },
        new Item { id = 69, name = "Review", category = "Spinner", can_purchase = true },
        new Item { id = 70, name = "WeChat", category = "Spinner", can_purchase = true },
        new Item { id = 11, name = "Star", category = "Reward" },
        new Item { id = 12, name = "Crown", category = "Reward" },
        new Item { id = 7, name = "Follow", category = "YouTuber", can_purchase = true },
        new Item { id = 8, name = "Tweet", category = "YouTuber", can_purchase = true },
        new Item { id = 9, name = "Like", category = "YouTuber", can_purchase = true },
        new Item { id = 10, name = "Subscribe", category = "YouTuber", can_purchase = true },
    };

    static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
    readonly HttpListener listener = new HttpListener();
    readonly Dictionary<string, User> users = new Dictionary<string, User>(), logins = new Dictionary<string, User>();

    public string Url { get; }

    public AccountServer(int port = 0)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Url = "http://127.0.0.1:" + port + "/";
        listener.Prefixes.Add(Url);
    }

    public AccountServer Start()
    {
        listener.Start();
        Task.Run(Serve);
        return this;
    }

    public void Dispose() => listener.Close();

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            byte[] body;
            lock (users) body = JsonSerializer.SerializeToUtf8Bytes(Answer(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath, context.Request.QueryString), options);
            context.Response.ContentType = "application/json";
            await context.Response.OutputStream.WriteAsync(body);
            context.Response.Close();
        }
    }

    object Answer(string request, NameValueCollection query)
    {
        switch (request)
        {
            case "GET /shop/items":
                return new { status = "success", items = Catalogue.ToDictionary(i => i.id.ToString()) };
            case "GET /user":
                return users.TryGetValue(query["key"] ?? "", out User user) ? Success(user) : Fail("unknown user");
            case "POST /user/buy":
                return Buy(query["key"] ?? "", query["item_id"]);
            case "POST /auth":
                return Auth(query["provider"], query["token"]);
        }
        return Fail("unknown request");
    }

    object Auth(string provider, string token)
    {
        if (string.IsNullOrEmpty(provider) || string.IsNullOrEmpty(token)) return Fail("no provider or token");
        bool firstLogin = !logins.TryGetValue(provider + ":" + token, out User user);
        if (firstLogin)
        {
            user = new User { key = Guid.NewGuid().ToString("N"), name = provider + " player" };
            user.licenses.Add(new Licence { item_id = RewardItemId });
            users[user.key] = logins[provider + ":" + token] = user;
        }
        return new { status = "success", user, firstLogin };
    }

    object Buy(string key, string itemId)
    {
        if (!users.TryGetValue(key, out User user)) return Fail("unknown user");
        Item item = Catalogue.FirstOrDefault(i => i.id.ToString() == itemId);
        if (item == null) return Fail("unknown item");
        if (!item.can_purchase) return Fail("item not for sale");
        if (user.licenses.Any(l => l.item_id == item.id)) return Fail("item already owned");
        if (user.coins < item.cost_coins) return Fail("not enough coins");
        user.coins -= item.cost_coins;
        user.licenses.Add(new Licence { item_id = item.id });
        return Success(user);
    }

    static object Success(User user) => new { status = "success", user };
    static object Fail(string message) => new { status = "fail", message };
}
