/*
 * Base for bosses: it tracks lives, draws the health bar, and switches an animation mode that
 * Update dispatches to per-mode hooks for subclasses to fill in.
 */
using UnityEngine;

#pragma warning disable

public class BaseBoss : BaseItem
{
    public enum AnimationMode
    {
        Idle,
        Damaged,
        Drop
    }

    public int MaxLives;
    public int CurLives;
    public Color[] BarColors;

    protected AnimationMode _mode;
    protected float _damagedTimer;
    protected float _dropTimer;

    public tk2dClippedSprite HPBar;
    
    [SerializeField]
    protected float _damageSpeed = 1f;

    public BaseBoss(int maxLives)
    {
    }

    public virtual void DamageBoss()
    {
        CurLives--;

        RefreshHPBar();

        PlayDamageAnimation();
    }

    private void RefreshHPBar()
    {
        // Example: 7 of 10 lives gives 0.7, which clips the bar to 70% width and colours it 70% of
        // the way from BarColors[0] to BarColors[1]. BarColors needs two entries, and MaxLives
        // must be above zero.
        var lifesPercent = CurLives / (float)MaxLives;

        HPBar.ClipRect = new Rect(0f, 0f, lifesPercent, 1f);

        HPBar.color = Color.Lerp(BarColors[0], BarColors[1], lifesPercent);
    }

    public virtual void PlayDamageAnimation()
    {
        _mode = AnimationMode.Damaged;
    }

    public virtual void PlayTossAnimation()
    {
        _mode = AnimationMode.Drop; 
    }

    /// <summary>
    /// Sets both counts, so the bar starts full.
    /// </summary>
    public void SetMaxHP(int maxHP)
    {
        MaxLives = maxHP;
        CurLives = maxHP;
    }

    protected virtual void Update()
    {
        if (_mode == AnimationMode.Damaged)
        {
            DamagedAnimationUpdate();

        }
        else if (_mode == AnimationMode.Drop)
        {
            DropAnimationUpdate();
        }
    }

    protected virtual void DamagedAnimationUpdate()
    {
    }

    protected virtual void DropAnimationUpdate()
    {
    }
}
