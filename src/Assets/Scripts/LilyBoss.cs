/*
 * Models a boss whose lily transform scales along a curve when hit and whose mesh switches among
 * three states as its remaining lives fall. DamageBoss runs the BaseBoss logic and then recomputes
 * the health ratio. The drop animation ends at once, and in the editor Space deals damage.
 */
using UnityEngine;

public class LilyBoss : BaseBoss 
{
    [SerializeField]
    protected Transform _lilyTransfrom;
    [SerializeField]
    AnimationCurve _scaleCurve;
    [SerializeField]
    Mesh[] _stateMeshes;
    [SerializeField]
    MeshFilter _meshFilter;
    [SerializeField]
    GameObject _emmiter;
    [SerializeField]
    ParticleSystem _explode;
    int _prevState = 0;
     
    public LilyBoss(int maxLives) : base(maxLives)
    {

    }

    protected override void DamagedAnimationUpdate()
    {

        // The timer rises by _damageSpeed per second and sets the scale from _scaleCurve. Once it
        // passes 1, the scale, mode and timer are reset.
        if (_damagedTimer < 1.0f)
        {
            _damagedTimer += _damageSpeed * Time.deltaTime;
            _lilyTransfrom.localScale = Vector3.one * _scaleCurve.Evaluate(_damagedTimer);
        }
        else
        {
            _lilyTransfrom.localScale = Vector3.one;
            _mode = AnimationMode.Idle;
            _damagedTimer = 0.0f;
        }
    }

    protected override void DropAnimationUpdate()
    {  
        _mode = AnimationMode.Idle;
    }

     
    public override void DamageBoss()
    {
        base.DamageBoss();
        RefreshMeshWithHP();
    }

    protected override void Update()
    {
        base.Update();

        if (Application.isEditor && Input.GetKeyDown(KeyCode.Space))
        {
            DamageBoss();
        }
        if (Input.GetKeyDown(KeyCode.Return))
        {
            
        }
    }

    void RefreshMeshWithHP()
    {

        // Health ratio to mesh state: 8/10 = 0.8 gives 0, 5/10 gives 1, and 3/10 = 0.3 gives 2
        // because the test is strict. _stateMeshes needs three entries.
        float hp = (float)CurLives / MaxLives;
        int state = 0;
        if (hp > 0.7f)
        {
            state = 0;
        }
        else if (hp > 0.3f)
        {
            state = 1;
        }
        else
        {
            state = 2;
        }

        // The mesh swap and explosion only happen when the state changes. The emitter is turned on
        // for states 1 and 2 and is not turned off here.
        if (_prevState != state)
        {
            _prevState = state;
            _meshFilter.sharedMesh = _stateMeshes[state];
            if (state > 0)
            {
                _emmiter.SetActive(true);
            }
            _explode.Play();

        }
    }

     
}
