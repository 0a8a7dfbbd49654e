/*
 * One scratchable tile. It starts covered by sand; a tap reports its hidden type, plays the
 * scratch animation and shows the picture underneath. ResetTile assigns the hidden type and
 * unlocks the tile for a new round, and SwitchCollider locks or unlocks tapping. The animator's
 * completion event is passed on with the tile itself so the owner can count finished animations.
 */
using UnityEngine;
using System;

public class ScratchTile : MonoBehaviour {
    
    private const string SHIP_TILE_KEY = "ship_lot";
    private const string LIGHTHOUSE_TILE_KEY = "lighthouse_lot";
    private const string PALM_TILE_KEY = "palm_lot";
    private const string SAND_TILE_KEY = "sand";
    private const string SAND_ANIMATION_KEY = "sand";

    public tk2dSprite tileSprite;
    public tk2dSpriteAnimator animator;
    private MeshRenderer animationRenderer;
    private Collider tileCollider;
    private tk2dUIItem uiItem;

    public Action<ScratchTileType> OnTileScratched;
    public Action<ScratchTile> OnAnimationCompleted;

    /// <summary>
    /// Hidden picture of this tile; only ResetTile changes it.
    /// </summary>
    public ScratchTileType type {get; private set;}

    /// <summary>
    /// Handlers run in subscription order, so listeners learn the type before the tile reveals
    /// itself.
    /// </summary>
    private void Awake() {
        this.uiItem = GetComponent<tk2dUIItem>();
        this.uiItem.OnClick += FireOnTileScratched;
        this.uiItem.OnClick += Scratch;

        this.animationRenderer = animator.GetComponent<MeshRenderer>();
        this.animator.AnimationCompleted += FireOnAnimationCompleted;

        this.tileCollider = GetComponent<BoxCollider>();
    }

    public void SwitchCollider(bool isOn) {
        this.tileCollider.enabled = isOn;
    }

    public void ResetTile(ScratchTileType newType) {
        this.type = newType;

        this.animator.Stop();
        this.animationRenderer.enabled = false;
        tileSprite.SetSprite(SAND_TILE_KEY);

        this.tileCollider.enabled = true;
    }

    /// <summary>
    /// Covers the tile again like ResetTile, but keeps its type and leaves the collider as it is.
    /// </summary>
    public void HideTile() {
        animator.Stop();
        animationRenderer.enabled = false;
        tileSprite.SetSprite(SAND_TILE_KEY);
    }

    /// <summary>
    /// The collider goes off first so the same tile cannot be tapped and counted twice.
    /// </summary>
    public void Scratch() {
        tileCollider.enabled = false;

        animationRenderer.enabled = true;
        animator.Play();
        this.OpenTile();
    }

    /// <summary>
    /// Only Lighthouse, Palm and Ship have pictures; any other type logs an error.
    /// </summary>
    public void OpenTile() {
        string newSprite = string.Empty;
        switch (type) {
            case ScratchTileType.Lighthouse:
                newSprite = LIGHTHOUSE_TILE_KEY;
                break;
            case ScratchTileType.Palm:
                newSprite = PALM_TILE_KEY;
                break;
            case ScratchTileType.Ship:
                newSprite = SHIP_TILE_KEY;
                break;
            default:
                Debug.LogError("Unexpected Scratch Tile Type");
                break;
        }

        tileSprite.SetSprite(newSprite);
    }

    public void FireOnAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
        if (OnAnimationCompleted != null) {
            OnAnimationCompleted(this);
        }
    }

    public void FireOnTileScratched() {
        if (OnTileScratched != null) {
            OnTileScratched(type);
        }
    }
}
