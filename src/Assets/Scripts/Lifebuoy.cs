/*
 * Models a selectable red or blue lifebuoy tile that can sit under conch, sand or crab cover.
 * Damage and near damage share PerformDamage, which removes one layer per hit in the order crab,
 * sand, conch. Once the lifebuoy is bare, PerformDamage marks it destroyed and reports it, plays
 * the destroy animation to its end, then calls back the TilesDestroyer and destroys the
 * GameObject. After that, the _destroyed flag turns any further hit into an immediate callback
 * that reports the tile as not destroyed.
 */
using UnityEngine;
using System.Collections;



public class Lifebuoy : SelectableItem
{
    public tk2dSpriteAnimator DestroyAnimation;

    LifebuoyType lifebuoyType;

    //- Conch
    int _conchLevel;
    bool _isOnSand;
    bool _isOnCrab;
    public tk2dSprite ConchGraphics;
    public Animator ConchAnimator;
     

    bool _destroyed;

    public LifebuoyType GetLifebuoyType()
    {
        return lifebuoyType;
    }

    public void SetLifebuoyType(LifebuoyType type)
    {
        // Types other than Red and Blue leave the sprite unchanged but are still stored.
        switch (type)
        {
            case LifebuoyType.Red:
                MainSprite.SetSprite("lifebuoy_red");
                break;
            case LifebuoyType.Blue:
                MainSprite.SetSprite("lifebuoy_blue");
                break;
        }
        lifebuoyType = type;
    }

    public override void Move(ItemCoords target, ItemsMoveController currentController)
    {
        base.Move(target, currentController);
    }

    protected override bool IsCanSelect()
    {
        // Sand blocks selection too, because SetSandState sets conch level 1.
        return !(MyFieldController.GetInputLockedState() || IsInConch());
    }

     
    public bool IsInConch()
    {
        return _conchLevel > 0;
    }

    void RefreshConchGraphics()
    {
        // Unlike Fish, there is no octopus case here, and the sprite renderer is always re-enabled
        // when the cover goes away.
        if (IsInConch())
        {
            ConchGraphics.gameObject.SetActive(true);
            switch (_conchLevel)
            {
                case 1:
                    if (_isOnSand)
                    {
                        ConchGraphics.SetSprite("sand");
                    }
                    else
                    {
                        ConchGraphics.SetSprite("conch");
                    }
                    break;
                case 2: ConchGraphics.SetSprite("conch_2"); break;
                case 3: ConchGraphics.SetSprite("conch_3"); break;
            }
            MainSprite.GetComponent<Renderer>().enabled = false;
        }
        else
        {
            ConchGraphics.gameObject.SetActive(false);
            MainSprite.GetComponent<Renderer>().enabled = true;
        }
    }

     
    public void SetConchLevel(int level)
    {
        _conchLevel = level;
        RefreshConchGraphics();
    }

     
    public void DecreaseConchLevel()
    {
        _conchLevel--;
        // The level is clamped at 0 so extra hits cannot make it negative.
        if (_conchLevel < 0)
        {
            _conchLevel = 0;
        }
        RefreshConchGraphics();
    }

     
     
    public bool IsOnCrab()
    {
        return _isOnCrab;
    }

     
    public void SetCrabState(bool state)
    {
        _isOnCrab = state;
    }

     
    public bool IsOnSand()
    {
        return _isOnSand;
    }

     
    public void SetSandState(bool isActive, bool withAnimation = true)
    {
        // Returns early when nothing changes, so the appear animation is not replayed.
        if (_isOnSand == isActive)
            return;

        _isOnSand = isActive;

        if (isActive)
        {
            if (withAnimation)
            {
                ConchAnimator.enabled = true;
                ConchAnimator.Play("AppearScaling");
            }
            SetConchLevel(1);
        }
        else
        {
            // Removing sand sets the conch level to 0 whatever it was, and resets the animated
            // scale.
            SetConchLevel(0);
            ConchAnimator.enabled = false;
            ConchGraphics.scale = Vector3.one;
        }
    }

    public override void Damage(TilesDestroyer destroyer)
    {
        if (!_destroyed)
        {
            StartCoroutine(PerformDamage(destroyer));
        }
        else
        {
            // After destruction, the callback goes to _currentDestroyer, the destroyer stored by
            // an earlier hit, with false.
            _currentDestroyer.OnSingleTileDamaged(this, false);
        }
    }

    public override void DamageAsNearItem(TilesDestroyer destroyer)
    {
        if (!_destroyed)
        {
            StartCoroutine(PerformDamage(destroyer));
        }
        else
        {
            _currentDestroyer.OnSingleTileDamaged(this, false);
        }
    }

    IEnumerator PerformDamage(TilesDestroyer destroyer)
    {
        bool destroy = false;
        if (_destroyed)
            yield break;

        // The destroyer is stored per hit so the callback at the end reaches the destroyer of this
        // hit.
        _currentDestroyer = destroyer;

        if (_isOnCrab)
        {
            // If the crab at Coords exists, it takes the hit; if not, the crab flag and sand are
            // cleared.
            Crab crab = MyFieldController.GetCrab(Coords);
            if (crab != null)
            {
                crab.Damage(_currentDestroyer);
            }
            else
            {
                SetCrabState(false);
                SetSandState(false, true);
            }
        }
        else if (_isOnSand)
        {
            SetSandState(false, true);
        }
        else if (IsInConch())
        {
            MyFieldController.ParticlesController.EmmitConch(Coords, _conchLevel);
            DecreaseConchLevel();
            SoundManager.PlaySound(SoundType.Crate);
        }
        else
        {
            // _destroyed is set before the animation wait, so hits that arrive during the
            // animation take Damage's immediate-callback path.
            _destroyed = true;
            destroy = true;
            MyFieldController.TaskController.ReportLifebuoyDestroyed(this);

            MainSprite.gameObject.SetActive(false);
            DestroyAnimation.gameObject.SetActive(true);
            DestroyAnimation.Play();

            // Waits one frame at a time until the destroy animation stops, then 0.1 s more before
            // the callback.
            while (DestroyAnimation.Playing)
            {
                yield return null;
            }
        }

        yield return new WaitForSeconds(0.1f);

        _currentDestroyer.OnSingleTileDamaged(this, destroy);

        // The GameObject is destroyed only after the destroyer has been told.
        if (destroy)
        {
            Destroy(gameObject);
        }
    }

    void OnMouseUp()
    {  
    }
}
