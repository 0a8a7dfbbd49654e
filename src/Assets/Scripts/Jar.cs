/*
 * Models a jar with one or two levels. Each Damage call removes a level and starts a coroutine.
 * After 0.1 s, the coroutine plays a crack or break effect and calls back the TilesDestroyer; on a
 * break it also reports the jar once and destroys its GameObject.
 */
using UnityEngine;
using System.Collections;

public class Jar : BaseItem
{
    int _level;

    TilesDestroyer _tilesDestroyer;

    bool _destoyReported;

    protected override void RefreshGraphics()
    {
        // Level 2 shows jar_level_2; level 1 or lower shows jar_level_1.
        if (_level > 1)
        {
            MainSprite.SetSprite("jar_level_2");
        }
        else
        {
            MainSprite.SetSprite("jar_level_1");
        }
    }

    public void SetLevel(bool isDouble)
    {
        if (!isDouble)
        {
            _level = 1;
        }
        else
        {
            _level = 2;
        }
        RefreshGraphics();
    }

    public override void Damage(TilesDestroyer tilesDestroyer)
    {
        // For a double jar, the first hit takes level 2 to 1 and cracks it; the second takes 1 to
        // 0 and breaks it. Any later hit also counts as a break.
        _level--;
        if (_level <= 0)
        {
            StartCoroutine(PlayAnimation(tilesDestroyer, true));
        }
        else
        {
            StartCoroutine(PlayAnimation(tilesDestroyer, false));
        }
    }

    IEnumerator PlayAnimation(TilesDestroyer tilesDestroyer, bool isDestroy)
    {
        yield return new WaitForSeconds(0.1f);
        SoundManager.PlaySound(SoundType.Stone);

        if (isDestroy)
        {
            MyFieldController.ParticlesController.EmmitJarBreak(Coords);
            MainSprite.GetComponent<Renderer>().enabled = false;
        }
        else
        {
            MyFieldController.ParticlesController.EmmitJarCrack(Coords);
            RefreshGraphics();
        }

        // The destroyer is called back before Destroy(gameObject) runs.
        tilesDestroyer.OnSingleTileDamaged(this, isDestroy);
        

        if (isDestroy)
        {
            if (!_destoyReported)
            {
                MyFieldController.TaskController.ReportJarDestroyed(this);
                _destoyReported = true;
            }
            Destroy(gameObject);
        }
    }
}
