/*
 * Models a fish tile that can be covered by layers (package, star, aquarium, conch or sand, crab,
 * oil, seaweed, eel) and can carry a super type and an echinus countdown. Damage calls either pass
 * the hit to an eel or start a coroutine. Each hit in that coroutine removes only the outermost
 * layer, checked in the order crab, sand, oil, conch, aquarium, seaweed. Only a bare fish is
 * reported and destroyed, and the TilesDestroyer is then called back. Each Set*State method stores
 * a flag and refreshes its graphics; RefreshGraphics rebuilds the sprite, echinus number and super
 * indicator from Type, _superType and _echinusSteps.
 */
using UnityEngine;
using System.Collections;

public class Fish : SelectableItem
{
    [SerializeField]
    GameObject starIndication;

    [SerializeField]
    Vector3[] starIndictaionPositions;

    /// <summary>
    /// Reset to Simple in ClearType; RefreshGraphics reads it to pick the indicator clip, and
    /// PerformDamage reads it to pick the lightning.
    /// </summary>
    public FigureType _superType;
    public tk2dSpriteAnimator SpriteSuperIndicatior;

    public GameObject Package;
    bool _isInPackage;

    public tk2dSpriteAnimator AquariumAnimator;
    /// <summary>
    /// Number of hits the aquarium still absorbs; any value above 0 counts as being in an aquarium.
    /// </summary>
    int _aquariumLevel;

    /// <summary>
    /// 0 means no cover, 1 is a conch or sand (SetSandState uses level 1), and 2 or 3 select
    /// thicker conch sprites.
    /// </summary>
    int _conchLevel;
    public tk2dSprite ConchGraphics;
    public Animator ConchAnimator;

    public GameObject OilGraphics;
    bool _isInOil;
     
    bool _isOnStar;
     
    bool _isOnSand;
     
    bool _isOnCrab;

    public GameObject SeaweedGraphics;
    bool _isOnSeaweed;

    /// <summary>
    /// -1 after ClearEchinus; IsEchinus only holds above 0, so 0 also means not an echinus.
    /// </summary>
    int _echinusSteps = -1;
    public MeshNumbersController EchinusText;
    bool _isEchinusAnimated = false;
    float _echinusTimer;
    float _echinusTimerMax;
    float _echinusAnimationScale;

    bool _isOnEel = false;

    /// <summary>
    /// While on an eel that this fish does not block, the eel at Coords takes the hit and the fish
    /// is untouched. If no eel is found there, the fish takes the damage itself. The destroyer is
    /// stored first because PerformDamage calls it back.
    /// </summary>
    public override void Damage(TilesDestroyer destroyer)
    {
        _currentDestroyer = destroyer;
        if (IsOnEel() && !Eel.IsBlockedBy(this))
        {
            Eel eel = MyFieldController.GetEel(Coords);
            if (eel != null)
            {
                eel.Damage(_currentDestroyer);
                return;
            }
        }
        StartCoroutine(PerformDamage(false));
    }

    /// <summary>
    /// Near damage only removes crab, sand, oil or conch cover. It never reports or destroys the
    /// fish and never passes the hit to an eel.
    /// </summary>
    public override void DamageAsNearItem(TilesDestroyer destroyer)
    {
        _currentDestroyer = destroyer;
        StartCoroutine(PerformNearDamage());
    }

    /// <summary>
    /// Same eel routing as Damage, but PerformDamage(true) keeps the bare fish and only strips its
    /// echinus, package and star and commits SuperLong.
    /// </summary>
    public override void DamageAsCenter(TilesDestroyer destroyer)
    {
        _currentDestroyer = destroyer;
        if (IsOnEel() && !Eel.IsBlockedBy(this))
        {
            Eel eel = MyFieldController.GetEel(Coords);
            if (eel != null)
            {
                eel.Damage(_currentDestroyer);
                return;
            }
        }
        StartCoroutine(PerformDamage(true));
    }

    public void ChangeSuperType(FigureType type, bool playSound = true)
    {
        _superType = type;
        if (playSound)
        {
            // SuperLong plays the LightningScientist sound; every other type plays Slot.
            var sound = type == FigureType.SuperLong ? SoundType.LightningScientist : SoundType.Slot;
            SoundManager.PlaySound(sound);
        }
        RefreshGraphics();
    }

    /// <summary>
    /// Turns a SuperLong fish into ItemType.RunFish; other super types leave Type alone.
    /// </summary>
    public void CommitSuperLong()
    {
        if (_superType == FigureType.SuperLong)
        {
            Type = ItemType.RunFish;
        }
    }

    void OnMouseUp()
    {
    }

    public FigureType GetSuperType()
    {
        return _superType;
    }

    protected override void Update()
    {
        base.Update();

        if (_isEchinusAnimated)
        {
            // The timer runs at twice real time, and the scale is 1 + scale*|sin(2πt)|. With
            // DecreaseEchinus's values (max 0.3, scale 0.2), the pulse peaks at 1.2 when t = 0.25
            // and ends after 0.15 s.
            if (_echinusTimer < _echinusTimerMax)
            {
                _echinusTimer += Time.deltaTime * 2.0f;
                MainSprite.scale = Vector3.one + Vector3.one * _echinusAnimationScale * Mathf.Abs(Mathf.Sin(_echinusTimer * Mathf.PI * 2));
            }
            else
            {
                // When the pulse ends, the scale is restored and the graphics are refreshed, which
                // also updates the echinus number.
                _echinusTimer = 0.0f;
                _isEchinusAnimated = false;
                MainSprite.scale = Vector3.one;
                RefreshGraphics();
            }
        }
    }

    public override void Move(ItemCoords target, ItemsMoveController currentController)
    {
        base.Move(target, currentController);
    }

    protected override void RefreshGraphics()
    {

        string prefix = string.Empty;
       // An echinus uses the "echinus_" sprite prefix, or "bomb_" in the March2016 season mode, so
       // a red echinus shows "echinus_red". Types outside the switch, such as RunFish, keep their
       // current sprite.
       if (IsEchinus())
        {
            prefix = "echinus_";
            if (AppController.GetInstance().SpecialMode == SpecialSeasonMode.March2016)
            {
                prefix = "bomb_";
            }
        }

        switch (Type)
        {
            case ItemType.FishRed: MainSprite.SetSprite(prefix + "red"); break;
            case ItemType.FishGreen: MainSprite.SetSprite(prefix + "green"); break;
            case ItemType.FishBlue: MainSprite.SetSprite(prefix + "blue"); break;
            case ItemType.FishYellow: MainSprite.SetSprite(prefix + "yellow"); break;
            case ItemType.FishPurple: MainSprite.SetSprite(prefix + "purple"); break;
            case ItemType.FishOrange: MainSprite.SetSprite(prefix + "orange"); break;
            case ItemType.FishWhite: MainSprite.SetSprite(prefix + "white"); break;
        }

        RefreshEchinusText();

        // The renderer is enabled again on every refresh, then hidden below for a conch cover or
        // SuperLong.
        MainSprite.GetComponent<Renderer>().enabled = true;

        if (IsInConch())
        {
            MainSprite.GetComponent<Renderer>().enabled = false;
        }

        // The rotation is reset first so that LongVertical's 90° turn does not carry over to a
        // later type.
        SpriteSuperIndicatior.transform.rotation = Quaternion.identity;
        switch (_superType)
        {
            case FigureType.Cross:
                SpriteSuperIndicatior.gameObject.SetActive(true);
                SpriteSuperIndicatior.Play("LightBoth");
                break;

            case FigureType.LongHorizontal:
                SpriteSuperIndicatior.gameObject.SetActive(true);
                SpriteSuperIndicatior.Play("LightHorizontal");
                break;

            case FigureType.LongVertical:
                SpriteSuperIndicatior.gameObject.SetActive(true);
                SpriteSuperIndicatior.Play("LightHorizontal");
                // The vertical indicator reuses the horizontal clip, turned 90 degrees.
                SpriteSuperIndicatior.transform.rotation = Quaternion.Euler(0, 0, 90);
                break;

            case FigureType.SuperLong:
                // SuperLong hides the fish sprite and shows only the SuperLong animation.
                MainSprite.GetComponent<Renderer>().enabled = false;
                SpriteSuperIndicatior.Play("SuperLong");
                SpriteSuperIndicatior.gameObject.SetActive(true);
                break;

            // Super types not listed here, such as EigthStar, leave the indicator's clip and
            // active state as they were.
            case FigureType.Simple:
                SpriteSuperIndicatior.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Called by MovingItem.Activate, so a reused fish starts Simple and unscaled.
    /// </summary>
    protected override void ClearType()
    {
        base.ClearType();
       _superType = FigureType.Simple;

        MainSprite.scale = Vector3.one;
        _isEchinusAnimated = false;
    }

    /// <summary>
    /// PerformDamage sets destroy only when asCenter is false and no cover is left; every covered
    /// case just peels one layer.
    /// </summary>
    IEnumerator PerformDamage(bool asCenter)
    {
        bool destroy = false;

        if (_isOnCrab)
        {
            // If the crab at Coords exists, it takes the hit; if not, the crab flag and sand are
            // cleared instead.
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
        else if (IsInOil())
        {
            SoundManager.PlaySound(SoundType.Sand);
            SetOilState(false);
            MyFieldController.OnOilDamaged();
        }
        else if (IsInConch())
        {
            // Under an octopus, the octopus takes the hit and the conch level is left alone.
            if (IsUnderOctopus)
            {
                MyFieldController.DamageOctopus(Coords);
            }
            else
            {
                MyFieldController.ParticlesController.EmmitConch(Coords, _conchLevel);
                DecreaseConchLevel();
                SoundManager.PlaySound(SoundType.Crate);
            }
        }
        else if (IsInAquarium())
        {
            SoundManager.PlaySound(SoundType.Metal);
            DamageAquarium();
        }
        else if (IsOnSeaweed())
        {
            SoundManager.PlaySound(SoundType.Sand);
            SetSeaweedState(false);
            MyFieldController.TaskController.ReportSeaweedDestroyed(this);
            MyFieldController.OnSeaweedDamaged();
        }
        else
        {
            if (IsEchinus())
            {
                SoundManager.PlaySound(SoundType.Bug);
            }
          
            if (asCenter)
            {
                // The center fish is reported but _destroyReported stays false, because the fish
                // remains on the field.
                if (!_destroyReported)
                {
                    MyFieldController.TaskController.ReportFishDestroyed(this);
                }

                if(_superType == FigureType.SuperLong && Type != ItemType.RunFish)
                {
                    CommitSuperLong();
                }

                ClearEchinus();
                SetPackageState(false);
                SetStarState(false);
            }
            else
            {
                // _destroyReported stops a second report for the same fish; Deactivate resets it
                // for pooled reuse.
                if (!_destroyReported)
                {
                    MyFieldController.TaskController.ReportFishDestroyed(this);
                    _destroyReported = true;
                }
                ClearEchinus();
                MainSprite.GetComponent<Renderer>().enabled = false;
                destroy = true;
                SetPackageState(false);
                SetStarState(false);
            }
        }
        // Bubbles are emitted on every hit, whichever branch ran.
        MyFieldController.ParticlesController.EmitBubbles(Coords);

        if (!asCenter && destroy)
        {
            int[] clamp, maxSize;
            bool superEffect = false;
            SpriteSuperIndicatior.gameObject.SetActive(false);

            // The clamp and maxSize arrays from the field controller are passed straight to the
            // lightning emitter.
            MyFieldController.GetTilesToSidesWithCoral(Coords, out clamp, out maxSize);

            switch (_superType)
            {
                case FigureType.Cross:
                    MyFieldController.ParticlesController.EmmitLigtning(Coords, LightType.Cross, clamp, maxSize);
                    superEffect = true;
                    break;

                case FigureType.LongHorizontal:
                    MyFieldController.ParticlesController.EmmitLigtning(Coords, LightType.Horizontal, clamp, maxSize);
                    superEffect = true;
                    break;

                case FigureType.LongVertical:
                    MyFieldController.ParticlesController.EmmitLigtning(Coords, LightType.Vertical, clamp, maxSize);
                    superEffect = true;
                    break;

                case FigureType.EigthStar:
                    MyFieldController.ParticlesController.EmmitLigtning(Coords, LightType.Eight, clamp, maxSize);
                    superEffect = true;
                    break;

                case FigureType.SixStarHorizontal:
                    MyFieldController.ParticlesController.EmmitLigtning(Coords, LightType.SixHorizontal, clamp, maxSize);
                    superEffect = true;
                    break;

                case FigureType.SixStarVertical:
                    MyFieldController.ParticlesController.EmmitLigtning(Coords, LightType.SixVertical, clamp, maxSize);
                    superEffect = true;
                    break;
            }

            if (superEffect)
            {
                // With a lightning effect, the callback comes after 0.6 s in total instead of 0.1
                // s.
                yield return new WaitForSeconds(0.5f);
            }
        }

        yield return new WaitForSeconds(0.1f);

        // The destroyer learns whether this tile was destroyed; a hit that only stripped a layer
        // reports false.
        _currentDestroyer.OnSingleTileDamaged(this, destroy);
    }

    IEnumerator PerformNearDamage()
    {
        if (_isOnCrab)
        {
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
        else if (IsOnSand())
        {
            SetSandState(false, true);
        }
        else if (IsInOil())
        {
            SetOilState(false);
            MyFieldController.OnOilDamaged();
            SoundManager.PlaySound(SoundType.Sand);
        }
        else if (IsInConch())
        {
            if (IsUnderOctopus)
            {
                MyFieldController.DamageOctopus(Coords);
            }
            else
            {
                MyFieldController.ParticlesController.EmmitConch(Coords, _conchLevel);
                DecreaseConchLevel();
                SoundManager.PlaySound(SoundType.Crate);
            }
        }

        // Near damage always reports false after 0.3 s.
        yield return new WaitForSeconds(0.3f);

        _currentDestroyer.OnSingleTileDamaged(this, false);
    }

    public bool IsInPackage()
    {
        return _isInPackage;
    }

    void RefreshPackageGraphics()
    {
        if (_isInPackage)
        {
            Package.SetActive(true);
        }
        else
        {
            Package.SetActive(false);
        }
    }

    public void SetPackageState(bool isEnabled)
    {
        _isInPackage = isEnabled;
        RefreshPackageGraphics();
    }

    //- Star
     
    public bool IsOnStar()
    {
        return _isOnStar;
    }

    void RefreshStarGraphics()
    {
        if (_isOnStar)
        {
            starIndication.SetActive(true);
        }
        else
        {
            starIndication.SetActive(false);
        }

        // The star is placed by fish color, using the same rule as GetStarLocalPosition.
        Transform starTransform = starIndication.GetComponent<Transform>();
        
 
        if (Type == ItemType.FishRed || Type == ItemType.FishBlue || Type == ItemType.FishOrange || Type == ItemType.FishWhite)
        {
            starTransform.localPosition = starIndictaionPositions[0];
        }
        else
        {
            starTransform.localPosition = starIndictaionPositions[1];
        }
    
    }

    /// <summary>
    /// Returns the star offset by the same color rule as RefreshStarGraphics, without touching the
    /// star object.
    /// </summary>
    public Vector3 GetStarLocalPosition()
    {
             if (Type == ItemType.FishRed || Type == ItemType.FishBlue || Type == ItemType.FishOrange || Type == ItemType.FishWhite)
                {
                    return starIndictaionPositions[0];
                }
            
            return starIndictaionPositions[1];
    }

    public void SetStarState(bool isEnabled)
    {
        _isOnStar = isEnabled;
        RefreshStarGraphics();
    }

    //- Aquarium
     
    public bool IsInAquarium()
    {
        return _aquariumLevel > 0;
    }

    public void DamageAquarium()
    {
        // The clip is chosen before the decrement, so a level-2 aquarium plays the belt break and
        // drops to 1.
        AquariumAnimator.Play(GetAquariumAnimationName());
        AquariumAnimator.Resume();
        _aquariumLevel--;

        // At 0, a one-shot handler hides the aquarium once the break clip finishes.
        if (_aquariumLevel == 0)
        {
            AquariumAnimator.AnimationCompleted += OnAquariumAnimationFinished;
        }
    }

    public void SetAquariumState(int level)
    {
        _aquariumLevel = level;
        if (level == 0)
        {
            AquariumAnimator.gameObject.SetActive(false);
        }
        else
        {
            AquariumAnimator.gameObject.SetActive(true);
            // The clip for this level is started and paused at once, so the aquarium shows as
            // intact until it is damaged.
            AquariumAnimator.Play(GetAquariumAnimationName());
            AquariumAnimator.Pause();
        }
    }

     
    public void SetSandState(bool isActive, bool withAnimation = true)
    {
        // Returns early when nothing changes, so repeated calls neither replay the appear
        // animation nor reset the conch level.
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
            // Clearing sand sets the conch level to 0 even if it was higher, and resets any scale
            // the animator left.
            SetConchLevel(0);
            ConchAnimator.enabled = false;
            ConchGraphics.scale = Vector3.one;
        }
    }

     
    public void SetCrabState(bool state)
    {
        // Only the flag is set; a crab has no graphics here.
        _isOnCrab = state;
    }

     
    public bool IsOnCrab()
    {
        return _isOnCrab;
    }

     
    public bool IsOnSand()
    {
        return _isOnSand;
    }

    string GetAquariumAnimationName()
    {
        switch (_aquariumLevel)
        {
            case 2: return "AquariumBeltBreak";
            case 1: return "AquariumBreak";
            case 0: return "AquariumBreak";
        }
        // Levels other than 2, including values above 2 or below 0, use AquariumBreak.
        return "AquariumBreak";
    }

    void OnAquariumAnimationFinished(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        // The handler unsubscribes itself so that it runs once per aquarium break.
        AquariumAnimator.AnimationCompleted -= OnAquariumAnimationFinished;
        AquariumAnimator.gameObject.SetActive(false);
    }

    void RefreshConchGraphics()
    {
        if (IsInConch())
        {
            // Under an octopus, the conch object is not shown, but the fish sprite is still hidden
            // below.
            if (!IsUnderOctopus)
            {
                ConchGraphics.gameObject.SetActive(true);
            }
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
            // A RunFish keeps its renderer as it is when the cover goes away.
            if (Type != ItemType.RunFish)
            {
                MainSprite.GetComponent<Renderer>().enabled = true;
            }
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
        // The level is clamped, so extra hits cannot push it below 0.
        if (_conchLevel < 0)
        {
            _conchLevel = 0;
        }
        RefreshConchGraphics();
    }

     
    public bool IsInConch()
    {
        // True under an octopus even when _conchLevel is 0.
        return _conchLevel > 0 || IsUnderOctopus;
    }

    public bool IsInOil()
    {
        return _isInOil;
    }

    public void SetOilState(bool enabled)
    {
        _isInOil = enabled;
        RefreshOilGraphics();
    }

    void RefreshOilGraphics()
    {
        if (_isInOil)
        {
            OilGraphics.SetActive(true);
        }
        else
        {
            OilGraphics.SetActive(false);
        }
    }

    public bool IsOnSeaweed()
    {
        return _isOnSeaweed;
    }

    public void SetSeaweedState(bool enabled)
    {
        _isOnSeaweed = enabled;
        RefreshSeaweedGraphics();
    }

    void RefreshSeaweedGraphics()
    {
        if (_isOnSeaweed)
        {
            SeaweedGraphics.SetActive(true);
        }
        else
        {
            SeaweedGraphics.SetActive(false);
        }
    }

    public void SetEchinusState(int echinusSteps)
    {
        _echinusSteps = echinusSteps;
        RefreshGraphics();
    }

    public void AddEchinusSteps(int echinusSteps)
    {
        _echinusSteps += echinusSteps;
        RefreshGraphics();
    }

    void ClearEchinus()
    {
        _echinusSteps = -1;
        RefreshGraphics();
    }

     
    public int GetEchinusSteps()
    {
        return _echinusSteps;
    }

    public bool IsEchinus()
    {
        return _echinusSteps > 0;
    }

    /// <summary>
    /// Returns true once the count reaches 0 or below. Otherwise the fish pulses with 0.3/0.2 and
    /// returns false: 3 becomes 2 and returns false, 1 becomes 0 and returns true. The shown number
    /// only updates when the pulse ends, in Update.
    /// </summary>
    public bool DecreaseEchinus()
    {
        _echinusSteps--;
        if (_echinusSteps > 0)
        {
            AnimateEchinus(0.3f, 0.2f);
            return false;
        }
        else
        {
            return true;
        }
    }

    public void AnimateEchinus(float maxTimer, float scale)
    {
        _isEchinusAnimated = true;
        _echinusTimerMax = maxTimer;
        _echinusAnimationScale = scale;
    }

     
    public bool IsEchinusAnimated()
    {
        return _isEchinusAnimated;
    }

     
    /// <summary>
    /// Hides the fish sprite and its number but leaves the object active.
    /// </summary>
    public void PrepareEchinusExplode()
    {
        MainSprite.gameObject.SetActive(false);
        EchinusText.gameObject.SetActive(false);
    }

    public void RefreshEchinusText()
    {
        if (IsEchinus())
        {
            EchinusText.gameObject.SetActive(true);
            EchinusText.SetNumber(_echinusSteps);
        }
        else
        {
            EchinusText.gameObject.SetActive(false);
        }
    }

    //- OTHER

     
    public bool IsOnEel()
    {
        return _isOnEel;
    }

    public void SetEelState(bool isOnEel)
    {
        _isOnEel = isOnEel;
    }

    protected override bool IsCanSelect()
    {
        // Sand blocks selection through its conch level 1; a package or star does not block it.
        return !(MyFieldController.GetInputLockedState() || 
            IsInAquarium() || IsInConch() || IsInOil() || IsOnEel() || IsOnSeaweed());
    }

    public override bool IsCanDamageBackField()
    {
        return !(IsInOil() || IsInConch() || IsInAquarium() || IsOnEel() || IsOnSeaweed());
    }

     
    public bool IsExplosionType()
    {
        // Simple and SuperLong are the only super types that give false.
        return _superType == FigureType.LongHorizontal || _superType == FigureType.LongVertical || _superType == FigureType.Cross || _superType == FigureType.SixStarHorizontal || _superType == FigureType.SixStarVertical || _superType == FigureType.EigthStar;
    }

    public bool IsCanDamageNear()
    {
        // Only oil or conch cover (including sand and an octopus) blocks near damage; an aquarium,
        // seaweed or eel does not.
        return !(IsInOil() || IsInConch());
    }

     
    public bool IsSimple()
    {
        // Seaweed is not counted here, unlike in IsCanSelect.
        return !(IsInAquarium() || IsInConch() || IsInOil() || IsOnEel());
    }
}
