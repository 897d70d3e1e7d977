/*
 * Base class for the scene tests. Its constructor captures console output, wipes PlayerPrefs,
 * restarts the program against one shared account server and waits for the shop to load. Its
 * helpers advance frames until a condition holds, replay event lines, sign in, buy, and read
 * texts, sprites and owned items from the scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AssemblyCSharp;
using AssemblyCSharp.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the program anew, as the example does: new modules and signal listeners, empty
/// PlayerPrefs, the scene, against an account server stand-in; the console is the log.
/// </summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Started once for the whole run and shared by every test; each SignIn passes a new random id.
    /// </summary>
    protected static readonly AccountServer Server = new AccountServer().Start();
    protected readonly StringWriter log = new StringWriter();

    protected GameTest()
    {
        // Redirected before Start so that anything printed during start-up lands in this test's
        // log.
        Console.SetOut(log);
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "game-tests-playerprefs.json");
        PlayerPrefs.DeleteAll();
        Start(Server.Url);
        // Shop item 1 being available marks that the shop data has arrived, so tests can open the
        // shop straight away.
        Until(() => ShopModule.Instance.GetItem(1) != null);
    }

    /// <summary>A start of the program; PlayerPrefs stay as they are.</summary>
    protected static void Start(string serverUrl)
    {
        Host.Clear();
        // Clears the private listener on each signal held in a ModuleSignal field, so that
        // listeners from an earlier start are dropped before the scene is built again.
        foreach (FieldInfo signal in typeof(ModuleSignal).GetFields())
        {
            signal.FieldType.GetField("listener", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(signal.GetValue(null), null);
        }
        // Nulling these static fields keeps modules from an earlier start from being reused.
        foreach (Type module in new[] { typeof(UserModule), typeof(ShopModule), typeof(GameModule) })
        {
            module.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
        Next.Game.Game.currentGame = null;
        Apis.BaseUrl = serverUrl;
        Scene.Build();
    }

    public void Dispose() => Host.Clear();

    protected static void Until(Func<bool> condition, int frames = 250)
    {
        // The condition is checked before each frame, so one that already holds costs no frames;
        // after the limit it is checked once more and the test fails if it still does not hold.
        for (int i = 0; i < frames && !condition(); i++) Scene.Frame();
        Assert.True(condition());
    }

    protected static void Run(params string[] events)
    {
        foreach (string line in events) Scene.Run(line);
    }

    protected static GameObject Find(string path) => Scene.Find(path);
    /// <summary>
    /// Throws when the object is absent, since Find then gives null; Sprite returns null for an
    /// image with no sprite.
    /// </summary>
    protected static string Text(string path) => Find(path).GetComponent<Text>().text;
    protected static string Sprite(string path) => Find(path).GetComponent<Image>().sprite?.name;
    protected static int[] Mine() => ShopModule.Instance.GetMineItems().Select(i => i.id).ToArray();

    protected static void SignIn()
    {
        bool done = false;
        UserModule.Instance.GoogleLogin(Guid.NewGuid().ToString(), (err, user) => done = true);
        Until(() => done);
    }

    /// <summary>
    /// Returns the error passed to the purchase callback, or null when the purchase succeeded.
    /// </summary>
    protected static Exception Buy(int itemId)
    {
        Exception error = null;
        bool done = false;
        UserModule.Instance.BuyItem(itemId, (err, item) => { error = err; done = true; });
        Until(() => done);
        return error;
    }
}
