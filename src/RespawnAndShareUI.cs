/*
 * Death screen built on ShareUI. Each time it is enabled it fills rank, max dots, kills and
 * survival time from GameModule's player tick, and ShowRewardsData fills the XP, level, coin and
 * item rewards from the account session. Disabling hides the reward widgets so the next showing
 * starts empty. Its buttons forward respawn or cancel to GameMainController, and the first cancel,
 * tracked by a stored flag, also opens the recommendation panel.
 */
using System;
using AssemblyCSharp;
using UnityEngine;
using UnityEngine.UI;

public class RespawnAndShareUI : ShareUI
{
	private GameMainController gameBehavior;
	public Text ranking;
	public Text rpm;
	public Text kill;
	public Text timeAlive;

	public GameObject RewardsUI;
	public GameObject levelContent;
	public GameObject xp;
	public GameObject coins;
	public GameObject skinOut;
    public GameObject contentBackground;
    public Text xpNumberText;
	public Text coinsNumberText;
	public Image skinImage;
	public Image infoBackGroundImage;

	/// <summary>
	/// base.Awake must run here; otherwise ShareUI's private controller field stays null and
	/// HideShareChannels cannot reach the controller.
	/// </summary>
	void Awake()
	{
		base.Awake();
		gameBehavior = Camera.main.GetComponent<GameMainController>();
	}
		void OnEnable()
	{
		UpdateValue();
	}

		/// <summary>
		/// Requests an interstitial ad once, when the screen first starts.
		/// </summary>
		void Start()
		{
            GoogleMobileAdsManager.Instance.RequestInterstitial();
		}

		void Update()
		{
           
		}

	/// <summary>
	/// Returns early, leaving the previous texts in place, when there is no player tick.
	/// </summary>
	public void UpdateValue()
	{
		var tick = GameModule.Instance.GetPlayerTick();
		if (tick == null)
		{
			return;
		}
		ranking.text = GameModule.Instance.GetBestRank().ToString();
		rpm.text = tick.maxDots.Value.ToString();
		kill.text = tick.kills.Value.ToString();

			// Survival time is the replicator's milliseconds since the spawn tick. Under an hour
			// it shows minutes:seconds, otherwise hours:minutes; for example, 125,000 ms shows
			// 02:05, and 3,725,000 ms (1h 2m 5s) shows 01:02.
			long timeAliveMilliseconds = Next.Game.Game.currentGame.world.GetReplicator().GetMsSinceTick(tick.spawnTick.Value, true);
			TimeSpan ts = TimeSpan.FromMilliseconds(timeAliveMilliseconds);

			if (ts.Hours == 0)
			{
			timeAlive.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
		}
		else {
			timeAlive.text = string.Format("{0:D2}:{1:D2}", ts.Hours, ts.Minutes);
		}

	}

    /// <summary>
    /// Does nothing without an account session. Each reward widget appears only for a positive
    /// gain, and xp is only ever switched on here, so it relies on OnDisable to reset it. The
    /// background switches between bg_update and bg_wawo depending on whether levels were gained,
    /// and RewardsUI is shown last.
    /// </summary>
    public void ShowRewardsData()
    {
        if (GameModule.Instance.AccountSession == null){
			return;

		}
		var session = GameModule.Instance.AccountSession.session;
		if (session != null)
		{
			if (session.experienceGained > 0)
			{
				xpNumberText.text = "+" + session.experienceGained.ToString();
				xp.SetActive(true);
			}
			if (session.levelsGained > 0)
			{
				levelContent.SetActive(true);
				infoBackGroundImage.sprite = Resources.Load("TextureAssets/bg_update", typeof(Sprite)) as Sprite;
				contentBackground.SetActive(true);
			}
			else {
				levelContent.SetActive(false);
				infoBackGroundImage.sprite = Resources.Load("TextureAssets/bg_wawo", typeof(Sprite)) as Sprite;
				contentBackground.SetActive(true);
			}
			if (session.coinsGained > 0)
			{
				coinsNumberText.text = "+" + session.coinsGained.ToString();
				coins.SetActive(true);
			}
			else
			{
				coins.SetActive(false);
			}

			if (session.itemsGained != null && session.itemsGained.Count > 0)
			{
				// Only the first gained item is displayed, using the same id-based sprite path and
				// items-t1 fallback as the shop rows.
				var itemId = session.itemsGained[0];
				Sprite sprite = Resources.Load("TextureAssets/spin/items-t" + itemId, typeof(Sprite)) as Sprite;
				if(sprite  == null)
				{
					sprite = Resources.Load("TextureAssets/spin/items-t1" , typeof(Sprite)) as Sprite;
				}
				skinImage.sprite = sprite;
				skinOut.SetActive(true);
			}
			else
			{
				skinOut.SetActive(false);
			}

			RewardsUI.SetActive(true);
		}
		
	}

	/// <summary>
	/// Resets the reward widgets so a later enable shows none until ShowRewardsData runs again.
	/// </summary>
	void OnDisable()
	{
		xp.SetActive(false);
		coins.SetActive(false);
		levelContent.SetActive(false);
		skinOut.SetActive(false);
		RewardsUI.SetActive(false);
	}

    /// <summary>
    /// Cancels the respawn first, then checks the first-visit flag.
    /// </summary>
    public void CancelRespawn()
    {

        gameBehavior.CancelRespawn();

		// first time
		firstTimeInShop();
    }

    public void Respawn()
    {
        gameBehavior.Respawn();
    }
	// 获取第一次进入商店的状态，没有值为第一次进入
	private void firstTimeInShop() {
        // A stored 0 opens the recommendation panel and saves 1, so later cancels skip it.
        int isFirstTime = GameModule.Instance.GetFirstTimeInShop();

		if (isFirstTime == 0) {
            gameBehavior.ShowRecommendPanel();
            // 存储第一次进入商店
            GameModule.Instance.RestoreFirstTimeInShop(1);
		}

	}

}
