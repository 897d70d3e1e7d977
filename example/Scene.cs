/*
 * Builds the whole game scene in code, then drives it from text events. Build makes four inactive
 * roots, hangs every panel, label and button under them, and wires buttons to named methods by
 * persistent listeners. Only then does it activate the roots, so components wake with their fields
 * already set. Run splits one event line and turns it into either a UI action (click, type, touch,
 * pointer) or a packet for the current Next.Game.Game, then ends with one Frame, which steps the
 * host by FrameTime. Find and Below resolve the paths that events name, and the dragging flag
 * carries pointer state from one event to the next.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using AssemblyCSharp;
using Next.Packets;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The host's part: the game scene as the editor holds it, and the host events typed one a line.
/// Screen points are canvas points: (0, 0) is the bottom left of an 800 x 480 screen.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Seconds of game time per frame; Frame also sleeps this long, 0.02 * 1000 = 20 ms.
    /// </summary>
    public const float FrameTime = 0.02f;

    /// <summary>
    /// Order matters: every field and listener is set while the roots are still inactive, and the
    /// closing loop activates them last, so no Awake or OnEnable sees an unset reference.
    /// </summary>
    public static void Build()
    {
        GameObject camera = Root("Main Camera");
        camera.AddComponent<Camera>();
        // Later fields (menuUI, inGameUI, respawnUI and the panels) are all set on this one
        // controller instance.
        var main = camera.AddComponent<GameMainController>();
        GameObject managers = Root("ManagerCenter");
        managers.AddComponent<ManagerCenter>();
        GameObject orbs = Root("Orbs");
        GameObject canvasObject = Root("Canvas");
        Transform canvas = canvasObject.transform;
        // Centring the 800 x 480 canvas at (400, 240) lines local offsets up with screen points: a
        // child at local (-400, -240) sits at screen (0, 0), given unit scales.
        Place(canvasObject, 400, 240, 800, 480);

        // Prefabs, kept out of the scene.
        GameObject errorObject = Host.Prefab("ErrorMessage");
        var errorPrefab = errorObject.AddComponent<ErrorMessage>();
        errorPrefab.errorMessageText = Label("Message", errorObject.transform);
        GameObject loadingObject = Host.Prefab("Loading");
        var loadingPrefab = loadingObject.AddComponent<Loading>();
        loadingPrefab.lodingItem = Picture("Spinner", loadingObject.transform);
        GameObject dialogObject = Host.Prefab("ObtainItemDialog");
        var dialogPrefab = dialogObject.AddComponent<ObtainItemDialog>();
        // The dialog's buttons target the prefab's own ObtainItemDialog; SkinShopUI instantiates
        // copies of this prefab.
        AddButton("Close", dialogObject.transform, dialogPrefab, "Close");
        AddButton("ChooseMySkin", dialogObject.transform, dialogPrefab, "ChooseMySkin");
        GameObject itemObject = Host.Prefab("SkinListItem");
        var itemPrefab = itemObject.AddComponent<SkinListItem>();
        itemPrefab.spinBackgroundImg = itemObject.AddComponent<Image>();
        itemPrefab.spinNameText = Label("Name", itemObject.transform);
        itemPrefab.spinLockImg = Picture("Lock", itemObject.transform);
        itemPrefab.spinImg = Picture("Skin", itemObject.transform);
        // With a null target AddButton adds no persistent listener, so this scene gives the Buy
        // button no click action.
        itemPrefab.spinBuyButton = AddButton("Buy", itemObject.transform, null, null);
        itemPrefab.spinBuyButtonCoinText = Label("Cost", itemPrefab.spinBuyButton.transform);
        itemPrefab.errorMessageUIPrefab = errorPrefab;
        itemPrefab.loadingUIPrefab = loadingPrefab;
        GameObject orbObject = Host.Prefab("Orb");
        orbObject.AddComponent<SpriteRenderer>();
        orbObject.AddComponent<SpriteOutline>();
        main.orbPrefab = orbObject.AddComponent<OrbBehaviour>();
        // Every orb made from this prefab starts at a quarter of unit size.
        orbObject.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
        main.orbs = orbs.transform;

        // Menu.
        GameObject menu = main.menuUI = Panel("Menu", canvas, true);
        Picture("Logo", menu.transform).gameObject.AddComponent<ImageShake>();
        GameObject coinObject = Panel("Coin", menu.transform, true);
        var coin = coinObject.AddComponent<Coin>();
        coin.coinView = Panel("CoinView", coinObject.transform, true);
        coin.coinText = Label("CoinText", coin.coinView.transform);
        Image selected = Picture("SelectedSkin", menu.transform);
        selected.gameObject.AddComponent<SelectedSkin>().selectedSkinImg = selected;
        AddButton("Play", menu.transform, main, "EnterGame");
        // Each name goes through GameMainController.Login to LoginAndShareManager.OnLogin, whose
        // switch needs a case for it; the buttons are named LoginGoogle, LoginFacebook and so on.
        foreach (string platform in new[] { "Google", "Facebook", "SinaWeibo", "QQ", "WeChat" })
        {
            AddButton("Login" + platform, menu.transform, main, "Login", platform);
        }
        AddButton("Logout", menu.transform, main, "Logout");
        AddButton("GetSkin", menu.transform, main, "ShowGetSkinPanel");

        // Skin shop.
        GameObject shopObject = Panel("SkinShop", canvas, true);
        var shop = shopObject.AddComponent<SkinShopUI>();
        // The shop panel starts inactive, so its rows and CloseShop can't be found until
        // ShowSkinShop runs.
        shop.shopPanel = Panel("ShopPanel", shopObject.transform, false);
        shop.skinList = Panel("SkinList", shop.shopPanel.transform, true).transform;
        shop.skinListItemPrefab = itemPrefab;
        shop.obtainItemDialogPrefab = dialogPrefab;
        AddButton("CloseShop", shop.shopPanel.transform, shop, "HideSkinShop");
        AddButton("Shop", menu.transform, shop, "ShowSkinShop");

        // In game.
        GameObject inGame = main.inGameUI = Panel("InGame", canvas, false);
        var inGameUI = inGame.AddComponent<InGameUI>();
        AddButton("Quit", inGame.transform, inGameUI, "OnQuit");
        GameObject touchArea = Panel("TouchArea", inGame.transform, true);
        // inGame sits at screen (400, 240), so this puts the touch area at (0, 0); Stick then
        // lands at (150, 150) and PointerStick at 400 + 250 = 650, 240 - 120 = 120.
        Place(touchArea, -400, -240, 800, 480);
        var joystick = touchArea.AddComponent<Joystick>();
        // The casts hold because Panel creates each object with a RectTransform and Place returns
        // that same component.
        joystick.jsContainer = (RectTransform)Place(Panel("Stick", touchArea.transform, true), 150, 150, 200, 200);
        joystick.joystick = (RectTransform)Place(Panel("Knob", joystick.jsContainer, true), 0, 0, 80, 80);
        // A down or up event on Boost reaches this EventTrigger, whose lists call BeginFire and
        // EndFire on the joystick.
        var boost = Picture("Boost", inGame.transform).gameObject.AddComponent<EventTrigger>();
        boost.pointerDown.AddPersistentListener(joystick, "BeginFire");
        boost.pointerUp.AddPersistentListener(joystick, "EndFire");
        GameObject pointerStick = Panel("PointerStick", inGame.transform, true);
        Place(pointerStick, 250, -120, 200, 200);
        Panel("PointerKnob", pointerStick.transform, true);
        pointerStick.AddComponent<JoystickBehaviour>();

        // Death screen and sharing.
        GameObject respawn = Panel("DeathScreen", canvas, false);
        var respawnUI = main.respawnUI = respawn.AddComponent<RespawnAndShareUI>();
        respawnUI.ranking = Label("Ranking", respawn.transform);
        respawnUI.rpm = Label("MaxDots", respawn.transform);
        respawnUI.kill = Label("Kills", respawn.transform);
        respawnUI.timeAlive = Label("TimeAlive", respawn.transform);
        GameObject rewards = respawnUI.RewardsUI = Panel("Rewards", respawn.transform, false);
        respawnUI.infoBackGroundImage = Picture("Info", rewards.transform);
        respawnUI.contentBackground = Panel("ContentBackground", rewards.transform, false);
        respawnUI.levelContent = Panel("LevelUp", rewards.transform, false);
        respawnUI.xp = Panel("Xp", rewards.transform, false);
        respawnUI.xpNumberText = Label("XpNumber", respawnUI.xp.transform);
        respawnUI.coins = Panel("Coins", rewards.transform, false);
        respawnUI.coinsNumberText = Label("CoinsNumber", respawnUI.coins.transform);
        respawnUI.skinOut = Panel("SkinOut", rewards.transform, false);
        respawnUI.skinImage = Picture("SkinImage", respawnUI.skinOut.transform);
        AddButton("Respawn", respawn.transform, respawnUI, "Respawn");
        AddButton("CancelRespawn", respawn.transform, respawnUI, "CancelRespawn");
        // Share opens the channel panel through the controller, while HideShare goes to
        // RespawnAndShareUI.OnShareClick.
        AddButton("Share", respawn.transform, main, "ShowShareChannels");
        AddButton("HideShare", respawn.transform, respawnUI, "OnShareClick");
        GameObject channels = main.shareChannels = Panel("ShareChannels", canvas, false);
        var share = channels.AddComponent<ShareUI>();
        foreach (string platform in new[] { "WeChat", "WeChatMoments", "QQ", "SinaWeibo", "Facebook" })
        {
            // Each channel button passes its platform name as OnShareClick's one argument;
            // CloseShare below passes none.
            AddButton("Share" + platform, channels.transform, share, "OnShareClick", platform);
        }
        AddButton("CloseShare", channels.transform, share, "OnShareClick");

        // Panels.
        GameObject recommend = main.recommendPanel = Panel("Recommend", canvas, false);
        var recommendUI = recommend.AddComponent<RecommendUI>();
        // Listeners find methods by string, so bugItemRecommend and showGetUI must match
        // RecommendUI's method names exactly.
        recommendUI.OKBtn = AddButton("GetRecommended", recommend.transform, recommendUI, "bugItemRecommend").gameObject;
        AddButton("EnterSkinCode", recommend.transform, recommendUI, "showGetUI");
        recommendUI.cancelBtn = AddButton("CloseRecommend", recommend.transform, recommendUI, "HideRecommend").gameObject;
        GameObject getSkin = main.getSkinPanel = Panel("GetSkinPanel", canvas, false);
        var getSkinUI = getSkin.AddComponent<GetWeChatSkinUI>();
        getSkinUI.errorMessageUIPrefab = errorPrefab;
        // A type event fills this field, as in type Code ABC, once the panel is shown.
        getSkinUI.inputText = Panel("Code", getSkin.transform, true).AddComponent<InputField>();
        AddButton("GetSkinByCode", getSkin.transform, getSkinUI, "GetSkinBtn");
        AddButton("CloseGetSkin", getSkin.transform, getSkinUI, "HideUI");
        GameObject redeem = Panel("RedeemPanel", canvas, true);
        var redeemUI = redeem.AddComponent<Redeem>();
        AddButton("CloseRedeem", redeem.transform, redeemUI, "HideRedeem");
        AddButton("Redeem", menu.transform, redeemUI, "ShowRedeem");
        GameObject notice = Panel("Notice", canvas, true);
        var noticeUI = notice.AddComponent<NoticeUI>();
        Panel("WebView", notice.transform, true).AddComponent<WebView>();
        AddButton("CloseNotice", notice.transform, noticeUI, "HideNoticeUI");

        // The scene is loaded: Awake and OnEnable as the engine calls them.
        foreach (GameObject root in new[] { camera, managers, orbs, canvasObject })
        {
            root.SetActive(true);
        }
    }

    static GameObject Root(string name)
    {
        // Created inactive so components added later during Build stay asleep until the final loop
        // in Build.
        var root = new GameObject(name, typeof(RectTransform));
        root.SetActive(false);
        return root;
    }

    static GameObject Panel(string name, Transform parent, bool active)
    {
        var panel = new GameObject(name, typeof(RectTransform));
        // The flag set here is the object's own state; it counts as active in the hierarchy only
        // when every ancestor is active too.
        panel.transform.SetParent(parent);
        panel.SetActive(active);
        return panel;
    }

    static Transform Place(GameObject g, float x, float y, float width, float height)
    {
        var rect = (RectTransform)g.transform;
        rect.localPosition = new Vector3(x, y);
        rect.sizeDelta = new Vector2(width, height);
        return rect;
    }

    static Text Label(string name, Transform parent)
    {
        return Panel(name, parent, true).AddComponent<Text>();
    }

    static Image Picture(string name, Transform parent, string sprite = null)
    {
        var image = Panel(name, parent, true).AddComponent<Image>();
        // With a name, loads TextureAssets/name as a Sprite, and a missing asset or another type
        // gives null through the as cast; Build never passes a name, so Show lists its pictures as
        // <image>.
        image.sprite = sprite == null ? null : Resources.Load("TextureAssets/" + sprite, typeof(Sprite)) as Sprite;
        return image;
    }

    static Button AddButton(string name, Transform parent, UnityEngine.Object target, string method, object argument = null)
    {
        GameObject g = Picture(name, parent).gameObject;
        var button = g.AddComponent<Button>();
        // One persistent listener calls method by name on target, with argument when one is given.
        if (target != null) button.onClick.AddPersistentListener(target, method, argument);
        return button;
    }

    /// <summary>An active object by name, or a path of names below it, such as Item2/Buy.</summary>
    public static GameObject Find(string path)
    {
        // The first name goes to GameObject.Find; each later name is searched depth-first among
        // the active descendants of the previous match, not just its children, so Item2/Buy finds
        // Buy anywhere under Item2.
        string[] names = path.Split('/');
        GameObject found = GameObject.Find(names[0]);
        foreach (string name in names.Skip(1))
        {
            found = found == null ? null : Below(found.transform, name);
        }
        return found;
    }

    /// <summary>
    /// Depth-first in child order, returning the first match; an inactive child is skipped with its
    /// whole subtree, even if it or a descendant has the name.
    /// </summary>
    static GameObject Below(Transform t, string name)
    {
        for (int i = 0; i < t.childCount; i++)
        {
            GameObject child = t.GetChild(i).gameObject;
            GameObject found = !child.activeInHierarchy ? null : child.name == name ? child : Below(child.transform, name);
            if (found != null) return found;
        }
        return null;
    }

    public static void Frame()
    {
        Host.Step(FrameTime);
        // The sleep makes each simulated frame also take about 20 ms of real time.
        Thread.Sleep((int)(FrameTime * 1000));
    }

    /// <summary>
    /// True from a drag event until the next up event; down events leave it as it is.
    /// </summary>
    static bool dragging;

    /// <summary>Applies one host event, then runs a frame.</summary>
    public static void Run(string line)
    {
        // Empty entries are dropped, so repeated spaces are harmless, and a blank line returns
        // without running a frame.
        string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0) return;
        // F parses with the invariant culture, so 1.5 works under any locale, while U uses the
        // current culture; a missing argument throws IndexOutOfRangeException, which Program
        // prints, and the trailing Frame is skipped.
        Func<int, float> F = i => float.Parse(a[i], CultureInfo.InvariantCulture);
        Func<int, uint> U = i => uint.Parse(a[i]);
        // This is null until EnterGame makes a game and again after LeaveGame, so tick, player,
        // death and orb events throw NullReferenceException then.
        var game = Next.Game.Game.currentGame;
        switch (a[0])
        {
            case "click":
                Button button = Find(a[1])?.GetComponent<Button>();
                // Find returns only active objects, so a hidden button gives the same error as a
                // missing one; a disabled Button is refused too.
                if (button == null || !button.enabled) throw new ArgumentException("no button to click: " + a[1]);
                button.onClick.Invoke();
                break;
            case "type":
                // Words after the path are rejoined with single spaces, so type Code ab  cd sets
                // ab cd; a missing object or InputField throws NullReferenceException.
                Find(a[1]).GetComponent<InputField>().text = string.Join(" ", a.Skip(2));
                break;
            case "touch":
                // Replaces the touch list with one touch, and the phase name ignores case: touch 0
                // began 100 50 starts finger 0 at screen (100, 50).
                Input.touches = new[] { new Touch { fingerId = (int)U(1), phase = Enum.Parse<TouchPhase>(a[2], true), position = new Vector2(F(3), F(4)) } };
                break;
            case "down":
            case "drag":
            case "up":
                Pointer(a[0], Find(a[1]), new PointerEventData { position = new Vector2(F(2), F(3)) });
                break;
            case "tick":
                game.ReceiveTick(U(1));
                break;
            case "player":
                // Argument order is uid, rank, maxDots, kills, spawnTick: player 7 3 120 2 40
                // gives uid 7, rank 3, 120 max dots, 2 kills and spawn tick 40.
                game.ReceivePlayer(new Entity { uid = U(1), maxDots = U(3), kills = U(4), spawnTick = U(5) }, U(2));
                break;
            case "death":
                // Words from the fifth on are item ids: death 50 1 30 11 12 reports 50 experience,
                // 1 level, 30 coins and items 11 and 12.
                var items = a.Skip(4).Select(int.Parse).ToList();
                game.ReceiveDeath(new AccountSession { session = new SessionResult { experienceGained = (int)U(1), levelsGained = (int)U(2), coinsGained = (int)U(3), itemsGained = items } });
                break;
            case "orb":
                // Orb id first, then its type as a byte (0 to 255), then x and y.
                game.ReceiveOrb(U(1), new Entity { type = byte.Parse(a[2]), x = F(3), y = F(4) });
                break;
            case "frames":
                // Runs n - 1 frames and the trailing Frame adds the last, so frames 5 gives five
                // in all; frames 0 and frames 1 both give one.
                for (int i = 1; i < U(1); i++) Frame();
                break;
            case "show":
                Show();
                break;
            default:
                throw new ArgumentException("unknown event: " + line);
        }
        Frame();
    }

    /// <summary>
    /// Handlers on the target object itself are called, none on its parents; down, drag, drag, up
    /// gives OnPointerDown, OnBeginDrag once, OnDrag twice, then OnEndDrag and OnPointerUp.
    /// </summary>
    static void Pointer(string kind, GameObject target, PointerEventData data)
    {
        if (kind == "down") foreach (var h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
        if (kind == "drag" && !dragging) foreach (var h in target.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
        if (kind == "drag") foreach (var h in target.GetComponents<IDragHandler>()) h.OnDrag(data);
        if (kind == "up" && dragging) foreach (var h in target.GetComponents<IEndDragHandler>()) h.OnEndDrag(data);
        if (kind == "up") foreach (var h in target.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
        // A drag sets the flag, a down keeps it and an up clears it, so the next drag after an up
        // begins a new drag.
        dragging = kind == "drag" || dragging && kind == "down";
    }

    /// <summary>Prints the active objects with their texts and pictures.</summary>
    public static void Show()
    {
        foreach (GameObject g in Host.Scene())
        {
            int depth = 0;
            // Two spaces per ancestor: CoinText, under Canvas/Menu/Coin/CoinView, is indented 8
            // spaces.
            for (Transform t = g.transform.parent; t != null; t = t.parent) depth++;
            string line = new string(' ', depth * 2) + g.name;
            Text text = g.GetComponent<Text>();
            InputField field = g.GetComponent<InputField>();
            Image image = g.GetComponent<Image>();
            if (text != null) line += " \"" + text.text + "\"";
            if (field != null) line += " [" + field.text + "]";
            // Texts print in quotes and input fields in brackets; enabled images print as <sprite
            // name>, or <image> when no sprite is set.
            if (image != null && image.enabled) line += " <" + (image.sprite == null ? "image" : image.sprite.name) + ">";
            Console.WriteLine(line);
        }
    }
}
