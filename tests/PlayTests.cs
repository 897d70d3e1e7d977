/*
 * Checks in-game controls and visuals by replaying touch, pointer, orb and frame events. The touch
 * stick and pointer stick must write the expected direction and boost into the current game's
 * input manager and place their knobs. Orbs must pulse, shrink and fade by status, and the menu
 * logo and the loading picture must animate.
 */
using System.Linq;
using Next.EntityPkg;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
    /// <summary>
    /// Reads the input of the game that clicking Play starts.
    /// </summary>
    static Next.Game.InputManager Input => Next.Game.Game.currentGame.inputManager;
    static RectTransform Rect(string path) => (RectTransform)Find(path).transform;

    [Fact]
    public void TheTouchStickClaimsAFingerInTheLeftQuarterAndSendsAUnitDirection()
    {
        // A 50 px move to the right of where the finger began gives direction (1, 0) and a knob at
        // 33.33, two thirds of the offset.
        Run("click Play", "touch 0 Began 100 100", "touch 0 Moved 150 100");
        Assert.Equal((1f, 0f), (Input.x, Input.y));
        Assert.Equal(100f, Rect("Stick").anchoredPosition.x);
        Assert.Equal(33.33f, Rect("Knob").anchoredPosition.x, 2);
        // The diagonal offset (300, 300) becomes the unit direction (0.7071, 0.7071), and the knob
        // y of 47.14 equals 0.7071 × 66.67, so the knob does not follow the full 424 px drag.
        Run("touch 0 Moved 400 400");
        Assert.Equal(0.7071f, Input.y, 3);
        Assert.Equal(47.14f, Rect("Knob").anchoredPosition.y, 2);
        // A second finger arriving while finger 0 holds the stick does not move it.
        Run("touch 1 Began 50 50");
        Assert.Equal(100f, Rect("Stick").anchoredPosition.x);
        // After finger 0 lifts, the stick base reads x 150 and the knob is back at 0.
        Run("touch 0 Ended 400 400");
        Assert.Equal((150f, 0f), (Rect("Stick").anchoredPosition.x, Rect("Knob").anchoredPosition.x));
        // Finger 2 starting at x 200 is not claimed, so the stick stays put and the last direction
        // sent is kept.
        Run("touch 2 Began 200 100", "touch 2 Moved 250 100");
        Assert.Equal(150f, Rect("Stick").anchoredPosition.x);
        Assert.Equal(0.7071f, Input.y, 3);
        // Boost follows the button's down and up events.
        Run("down Boost 0 0");
        Assert.True(Input.boost);
        Run("up Boost 0 0");
        Assert.False(Input.boost);
    }

    [Fact]
    public void ThePointerStickSendsOnDownAndDragAndRecentresSilentlyOnUp()
    {
        // Going down at (650, 170) already sends a direction, (0, 1); dragging to (450, 120) sends
        // (-1, 0) and puts the knob at -66.67.
        Run("click Play", "down PointerStick 650 170");
        Assert.Equal((0f, 1f), (Input.x, Input.y));
        Run("drag PointerStick 450 120");
        Assert.Equal((-1f, 0f), (Input.x, Input.y));
        Assert.Equal(-66.67f, Rect("PointerKnob").anchoredPosition.x, 2);
        // Releasing recentres the knob without sending anything, so the input keeps x -1.
        Run("up PointerStick 650 120");
        Assert.Equal(0f, Rect("PointerKnob").anchoredPosition.x);
        Assert.Equal(-1f, Input.x);
    }

    [Fact]
    public void AnOrbPulsesWhileStatus1AndFadesAtHalfSizeWhileStatus2()
    {
        // For 20 frames with status 1, alpha stays between 0.4 and 0.8, while scale, x position
        // and outline hold at 0.375, 10 and 6.
        Run("click Play", "orb 1 1 10 20");
        GameObject orb = Find("Orbs/Orb(Clone)");
        var renderer = orb.GetComponent<SpriteRenderer>();
        var outline = new MaterialPropertyBlock();
        for (int i = 0; i < 20; i++)
        {
            Run("frames 1");
            Assert.InRange(renderer.color.a, 0.4f, 0.8f);
        }
        renderer.GetPropertyBlock(outline);
        Assert.Equal((0.375f, 10f, 6f), (orb.transform.localScale.x, orb.transform.localPosition.x, outline.GetFloat("_OutlineSize")));
        // Status 2 cuts the scale to 0.125, a third of 0.375, and drops the outline to 0; within
        // 100 frames alpha reaches 0.
        Run("orb 1 2 10 20");
        renderer.GetPropertyBlock(outline);
        Assert.Equal((0.125f, 0f), (orb.transform.localScale.x, outline.GetFloat("_OutlineSize")));
        Assert.InRange(renderer.color.a, 0.01f, 1f);
        Run("frames 100");
        Assert.Equal(0f, renderer.color.a);
    }

    [Fact]
    public void AnOrbWithoutATickStaysAsItIsAndDestroyingItClearsItsEntity()
    {
        Run("click Play", "orb 1 1 0 0");
        // Clearing the entity's latest state leaves the orb with no tick to follow, so over 5
        // frames its alpha and scale must not change.
        NetEntity entity = Next.Game.Game.currentGame.world.entities[1];
        entity.latest = null;
        GameObject orb = Find("Orbs/Orb(Clone)");
        Color color = orb.GetComponent<SpriteRenderer>().color;
        Run("frames 5");
        Assert.Equal((color.a, 0.375f), (orb.GetComponent<SpriteRenderer>().color.a, orb.transform.localScale.x));
        // Quitting must destroy the orb and clear the entity's model reference.
        Run("click Quit");
        Assert.Null(entity.model);
        Assert.Null(Find("Orbs/Orb(Clone)"));
    }

    [Fact]
    public void TheLogoBobsWhileRotatingAndTheLoadingPictureSpins()
    {
        Transform logo = Find("Logo").transform;
        // Over 30 frames the logo's height spans 11 units, and its z rotation minus its height
        // stays constant, so the two move together.
        var heights = Enumerable.Range(0, 30).Select(i => { Run("frames 1"); return (logo.localPosition.y, logo.localEulerAngles.z); }).ToList();
        Assert.Equal(11f, heights.Max(h => h.y) - heights.Min(h => h.y));
        Assert.Single(heights.Select(h => h.z - h.y).Distinct());
        var prefab = Find("SkinShop").GetComponent<AssemblyCSharp.SkinShopUI>().skinListItemPrefab.loadingUIPrefab;
        // A loading picture placed on the canvas must have turned to 40 degrees after two frames.
        var loading = Object.Instantiate(prefab, Find("Canvas").transform);
        Run("frames 2");
        Assert.Equal(40f, loading.lodingItem.transform.localEulerAngles.z, 2);
    }
}
