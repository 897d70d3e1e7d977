/*
 * Switches the screen between the menu, a running game and the death screen by toggling the panels
 * Scene wires into its fields. EnterGame makes a new Next.Game.Game the current game and hooks its
 * three callbacks, which feed GameModule, show the death screen and spawn orbs. LeaveGame destroys
 * the orbs and clears the current game. Start readies the user module and requests the shop
 * catalogue.
 */
using AssemblyCSharp;
using Next.EntityPkg;
using Next.Packets;
using UnityEngine;

/// <summary>
/// On the main camera: starts the account and shop modules, moves between the menu and a game,
/// and shows and hides the panels that the UI scripts ask for.
/// </summary>
public class GameMainController : MonoBehaviour
{
    public GameObject menuUI;
    public GameObject inGameUI;
    public RespawnAndShareUI respawnUI;
    public GameObject shareChannels;
    public GameObject getSkinPanel;
    public GameObject recommendPanel;
    public OrbBehaviour orbPrefab;
    public Transform orbs;

    private void Start()
    {
        UserModule.Instance.Init();
        ShopModule.Instance.GetShopItems();
    }

    public void Login(string platformType)
    {
        Services.LoginAndShareManager.Instance().OnLogin(platformType);
    }

    public void Logout()
    {
        UserModule.Instance.Logout();
    }

    public void EnterGame()
    {
        // The callbacks are set before any packet can reach the game, since packet events read
        // currentGame; a previous game is replaced.
        var game = Next.Game.Game.currentGame = new Next.Game.Game();
        game.PlayerUpdated = OnPlayerUpdated;
        game.PlayerDied = OnPlayerDied;
        game.OrbAdded = OnOrbAdded;
        GameModule.Instance.ClearRank();
        menuUI.SetActive(false);
        inGameUI.SetActive(true);
    }

    public void LeaveGame()
    {
        for (int i = 0; i < orbs.childCount; i++)
        {
            // Destroy is deferred to the frame's end, so indexing over the unchanged child list
            // reaches every orb.
            Object.Destroy(orbs.GetChild(i).gameObject);
        }
        inGameUI.SetActive(false);
        respawnUI.gameObject.SetActive(false);
        // From here on, events that need a game throw until EnterGame runs again.
        Next.Game.Game.currentGame = null;
        menuUI.SetActive(true);
    }

    public void Respawn()
    {
        // The same game and its orbs carry on; only the panels switch.
        respawnUI.gameObject.SetActive(false);
        inGameUI.SetActive(true);
    }

    public void CancelRespawn()
    {
        LeaveGame();
    }

    public void ShowShareChannels()
    {
        shareChannels.SetActive(true);
    }

    public void HideShareChannels()
    {
        shareChannels.SetActive(false);
    }

    public void ShowGetSkinPanel()
    {
        getSkinPanel.SetActive(true);
    }

    public void HideGetSkinPanel()
    {
        getSkinPanel.SetActive(false);
    }

    public void ShowRecommendPanel()
    {
        recommendPanel.SetActive(true);
    }

    public void HideRecommendPanel()
    {
        recommendPanel.SetActive(false);
    }

    private void OnPlayerUpdated(Entity tick, uint rank)
    {
        GameModule.Instance.SetPlayerTick(tick);
        GameModule.Instance.UpdateBestRank(rank);
    }

    private void OnPlayerDied(AccountSession session)
    {
        GameModule.Instance.AccountSession = session;
        inGameUI.SetActive(false);
        respawnUI.gameObject.SetActive(true);
        respawnUI.ShowRewardsData();
    }

    private void OnOrbAdded(NetEntity entity)
    {
        OrbBehaviour orb = Object.Instantiate<OrbBehaviour>(orbPrefab, orbs);
        orb.entity = entity;
        // Links both ways, so the orb knows its entity and the entity its model.
        entity.model = orb;
    }
}
