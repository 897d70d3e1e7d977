/*
 * Panel that hides itself in Awake and is toggled with ShowRedeem and HideRedeem.
 */
using UnityEngine;

public class Redeem : MonoBehaviour {

	void Awake () {
        HideRedeem();
    }

    public void ShowRedeem() {
        gameObject.SetActive(true);
    }

    public void HideRedeem() {
        gameObject.SetActive(false);
    }
}
