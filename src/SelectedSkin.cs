/*
 * Shows the currently selected skin by polling UserModule.CurrentItemId every frame and reloading
 * the sprite only when the id changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectedSkin : MonoBehaviour {
    public Image selectedSkinImg;
    private int selectedSkinItemId;

    // Use this for initialization
    void Start () {
        this.selectedSkinItemId = AssemblyCSharp.UserModule.Instance.CurrentItemId;
        SetSelectedSkinImg();
    }
	
	// Update is called once per frame
	void Update () {
        // 监听选中的item的更新
        if (this.selectedSkinItemId != AssemblyCSharp.UserModule.Instance.CurrentItemId) {
            this.selectedSkinItemId = AssemblyCSharp.UserModule.Instance.CurrentItemId;
            SetSelectedSkinImg();
        }
    }

    /// <summary>
    /// Loads items-t&lt;id&gt; and falls back to items-t1 when that asset is missing. The image is
    /// then forced to 40x44 whatever the sprite's own size.
    /// </summary>
    private void SetSelectedSkinImg() {
        Sprite spriteItem = Resources.Load("TextureAssets/spin/items-t" + this.selectedSkinItemId, typeof(Sprite)) as Sprite;
        if(spriteItem == null)
        {
            spriteItem = Resources.Load("TextureAssets/spin/items-t1" , typeof(Sprite)) as Sprite;
        }
        selectedSkinImg.sprite = spriteItem;
        selectedSkinImg.GetComponent<RectTransform>().sizeDelta = new Vector2(40, 44);
    }
}
