/*
 * Visual for a networked orb. Each frame reads the entity's current tick and sets position, alpha,
 * scale and outline from tick.type. Type 1 pulses its alpha between 0.4 and 0.8, shows at 1.5×
 * scale and gets an outline of 6. Type 2 fades to nothing over two seconds at half scale. Any
 * other type keeps its alpha and base scale.
 */
using Next.EntityPkg;
using UnityEngine;
using Next.Packets;
using Next.Util;

public class OrbBehaviour : NetworkModel {
    private float currentScale = 1f / 4f;
    private float currentPulse;
    private float baseAlpha;
    private long createTime;
    private SpriteRenderer spriteRenderer;
    private SpriteOutline spriteOutline;
    
    private Color color;

    void Awake()
    {
        // The prefab's scale replaces the initializer value, and every scale below is a multiple
        // of it.
        currentScale = transform.localScale.x;
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteOutline = GetComponent<SpriteOutline>();
    }

    void OnEnable()
    {
        // Gives each orb a random phase in [0, 0.999], so orbs neither pulse nor fade in step.
        baseAlpha = Random.Range(0, 1000) / 1000f;
        createTime = Util.GetNowInMillsecond();
        // Random hue, full saturation and brightness between 0.5 and 1 give a vivid color each
        // time the orb is enabled.
        color = Random.ColorHSV(0f, 1f, 1f, 1f, 0.5f, 1f);
        spriteRenderer.color = color;
    }

    void Update()
    {
        if(entity == null || entity.GetFromTick() == null)

        {
            return;
        }

        Entity tick = entity.GetFromTick();
        UpdatePostion();
        UpdateAlpha(tick);
        UpdateScale(tick);
        UpdateOutline(tick);
    }

    private void UpdateAlpha(Entity tick)
    {
        byte status = tick.type ?? 0;

        // Advances once per frame, so the pulse speed follows the frame rate.
        currentPulse += 0.01f;

        if (status == 1)
        {
            color.a = 0.6f + 0.2f * Mathf.Sin((baseAlpha + currentPulse * 2) * Mathf.PI);
        }
        else if (status == 2)
        {
            // Ramps from 0 to 1 over the 2000 ms after OnEnable. With baseAlpha 0.5 the starting
            // alpha is 0.65, so at 1000 ms it is 0.325.
            float now = Mathf.Min(1f, (Util.GetNowInMillsecond() - createTime) / 2000f);
            float baseValue = 0.3f + baseAlpha * 0.7f;
            color.a = baseValue * (1f - now);
        }
        
        spriteRenderer.color = color;
    }

    private void UpdateScale(Entity tick)
    {
        byte status = tick.type ?? 0;
        float s = 1f * currentScale;

        if (status == 2)
        {
            s = 0.5f * currentScale;
        }
        else if (status == 1)
        {
            s = 1.5f * currentScale;
        }

        transform.localScale = new Vector3(s, s, 1f);
    }

    private void UpdateOutline(Entity tick)
    {
        byte status = tick.type ?? 0;
        spriteOutline.SetOutline(status == 1 ? 6 : 0);
    }

    void OnDestroy()
    {
        // Unlinks this model from its entity when the object is destroyed.
        ClearFromEntity();
    }
}
