using System;
using UnityEngine;
using UnityEngine.UI;

public class ObtainItemDialog : MonoBehaviour {

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void Close() {
        UnityEngine.Object.Destroy(gameObject);
    }

    /// <summary>
    /// SendMessageUpwards runs synchronously, so the shop is asked to open before the dialog is
    /// destroyed.
    /// </summary>
    public void ChooseMySkin() {
        SendMessageUpwards("ShowSkinShop");
        UnityEngine.Object.Destroy(gameObject);
    }
}
