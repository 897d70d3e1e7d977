/*
 * Coin counter that shows its view only while UserModule reports a login, and re-checks on each
 * LoginStatusChanged signal. While logged in, it copies the balance into the label every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class Coin : MonoBehaviour
{
	public GameObject coinView;
	public int coin;
	public Text coinText;
	public bool isLogin;

	private void Start()
	{
		// 监听登录状态
		UpdateIsLogin();
		AssemblyCSharp.ModuleSignal.LoginStatusChanged.AddListener(UpdateLoginStatus);
	}

	/// <summary>
	/// Removes the listener added in Start so the signal no longer calls into a destroyed
	/// component.
	/// </summary>
	private void OnDestroy()
	{
		AssemblyCSharp.ModuleSignal.LoginStatusChanged.RemoveListener(UpdateLoginStatus);
	}

	private void Update()
	{
		if (isLogin)
		{
			SetCoin();
			SetCoinText();
		}
	}

	public void SetCoinText()
	{
		coinText.text = coin.ToString();
	}

	public void SetCoin()
	{
		coin = AssemblyCSharp.UserModule.Instance.GetCoins();
	}

	/// <summary>
	/// The signal's bool argument is not used; login state is re-read from UserModule instead.
	/// </summary>
	public void UpdateLoginStatus(bool isLogin)
	{
		UpdateIsLogin();
	}


	public void SetIsLogin()
	{
		isLogin = AssemblyCSharp.UserModule.Instance.IsLogin;
	}


	public void UpdateIsLogin()
	{
		SetIsLogin();
		if (isLogin)
		{
			ShowCoinUI();
		}
		else
		{
			HideCoinUI();
		}
	}

	public void ShowCoinUI()
	{
		coinView.SetActive(true);
	}

	public void HideCoinUI()
	{
		coinView.SetActive(false);
	}
}
