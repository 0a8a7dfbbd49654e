/*
 * Switches a UI element between Inactive and Active by toggling its click handler and rewriting
 * the alpha of its listed sprites, sliced sprites and text. Only alpha changes and RGB is kept.
 * The public static helpers return a colour with a new alpha, and the setter uses them.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIStateController : MonoBehaviour
{
    [SerializeField]
    protected tk2dUIItem ClickHandler;

    [SerializeField]
    protected List<tk2dSprite> Sprites;

    [SerializeField]
    protected List<tk2dSlicedSprite> SlicedSprites;

    [SerializeField]
    protected TextMeshController TextController;

    /// <summary>
    /// Alpha given to the text in the Inactive state (0.5 by default), while sprites go to a fixed
    /// 0.3.
    /// </summary>
    [SerializeField]
    protected float _activeTextAlphaColor = 0.5f;

    protected UIElementState _state;

    public UIElementState State
    {
        get
        {
            return this._state;
        }
        set
        {
            // Values other than Inactive and Active are stored but change nothing visible.
            this._state = value;
            switch (this._state)
            {
                case UIElementState.Inactive:
                    if (this.ClickHandler != null)
                    {
                        this.ClickHandler.enabled = false;
                    }
                    // Null entries are skipped, but the lists themselves must be assigned.
                    foreach (tk2dSprite sprite in this.Sprites)
                    {
                        if (sprite != null)
                        {
                            sprite.color = UIStateController.SetInactive(sprite.color);
                        }
                    }
                    foreach (tk2dSlicedSprite slicedSprite in this.SlicedSprites)
                    {
                        if (slicedSprite != null)
                        {
                            slicedSprite.color = UIStateController.SetInactive(slicedSprite.color);
                        }
                    }
                    if (this.TextController != null)
                    {
                        this.TextController.TextMesh.color = UIStateController.SetAlfa(this.TextController.TextMesh.color, this._activeTextAlphaColor);
                        // The text effect becomes fully transparent while the text keeps
                        // _activeTextAlphaColor, and RefreshEffectColor then applies the new
                        // effect colour.
                        this.TextController.EffectColor = UIStateController.SetAlfa(this.TextController.EffectColor, 0f);
                        this.TextController.RefreshEffectColor();
                    }
                    break;

                case UIElementState.Active:
                    if (this.ClickHandler != null)
                    {
                        this.ClickHandler.enabled = true;
                    }
                    foreach (tk2dSprite sprite in this.Sprites)
                    {
                        if (sprite != null)
                        {
                            sprite.color = UIStateController.SetActive(sprite.color);
                        }
                    }
                    foreach (tk2dSlicedSprite slicedSprite in this.SlicedSprites)
                    {
                        if (slicedSprite != null)
                        {
                            slicedSprite.color = UIStateController.SetActive(slicedSprite.color);
                        }
                    }
                    if (this.TextController != null)
                    {
                        // Active sets alpha 1 on the text and the effect alike, so a custom effect
                        // alpha does not survive a round trip.
                        this.TextController.TextMesh.color = UIStateController.SetActive(this.TextController.TextMesh.color);
                        this.TextController.EffectColor = UIStateController.SetActive(this.TextController.EffectColor);
                        this.TextController.RefreshEffectColor();
                    }
                    break;
            }
        }
    }

    public static Color SetInactive(Color clr)
    {
        return UIStateController.SetAlfa(clr, 0.3f);
    }

    public static Color SetActive(Color clr)
    {
        return UIStateController.SetAlfa(clr, 1f);
    }

    /// <summary>
    /// Color is a struct, so clr is a copy and the caller's value changes only when it assigns the
    /// result. For example, (1, 0.5, 0, 0.8) with a = 0.3 returns (1, 0.5, 0, 0.3).
    /// </summary>
    public static Color SetAlfa(Color clr, float a)
    {
        clr.a = a;
        return clr;
    }
}
