using UnityEngine;

/// <summary>
/// Hands the outline width to the sprite renderer's material.
/// </summary>
public class SpriteOutline : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void SetOutline(float width)
    {
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        spriteRenderer.GetPropertyBlock(block);
        block.SetFloat("_OutlineSize", width);
        spriteRenderer.SetPropertyBlock(block);
    }
}
