/*
 * Spawns short-lived visual effects at field tiles, as children of this object. Every effect goes
 * through Spawn, which instantiates a prefab and places it at the tile at a fixed front depth.
 * Spawn also plays the prefab's first particle system and schedules its destruction after a life
 * time. Lightning maps a light type to a set of direction indices and stretches one beam per
 * direction. The echinus effect also waits its life time in a coroutine and then calls a callback.
 */
using System;
using System.Collections;
using UnityEngine;

public class FieldParticlesController : MonoBehaviour
{
    private const float EFFECT_TIME = 1f;
    private const float ECHINUS_EFFECT_TIME = 1.5f;
    private const float EFFECT_DEPTH = -5f;

    // Lightning directions, as FieldController.GetTilesToSidesWithCoral numbers them: U, R, D, L, RU, RD, LD, LU.
    private static readonly float[] DIRECTION_ANGLES = { 90f, 0f, 270f, 180f, 45f, 315f, 225f, 135f };
    /// <summary>
    /// Index sets into DIRECTION_ANGLES. Horizontal uses right and left and vertical uses up and
    /// down; the six-beam sets add the four diagonals to one axis.
    /// </summary>
    private static readonly int[] LINE_HORIZONTAL = { 1, 3 };
    private static readonly int[] LINE_VERTICAL = { 0, 2 };
    private static readonly int[] LINE_CROSS = { 0, 1, 2, 3 };
    private static readonly int[] LINE_SIX_HORIZONTAL = { 1, 3, 4, 5, 6, 7 };
    private static readonly int[] LINE_SIX_VERTICAL = { 0, 2, 4, 5, 6, 7 };
    private static readonly int[] LINE_EIGHT = { 0, 1, 2, 3, 4, 5, 6, 7 };

    public GameObject BubblesPrefab;
    public GameObject JarBreakPrefab;
    public GameObject JarCrackPrefab;
    public GameObject ConchPrefab;
    public GameObject LightningPrefab;
    public GameObject EchinusExplosionPrefab;

    public void EmitBubbles(ItemCoords c)
    {
        Spawn(BubblesPrefab, c, EFFECT_TIME);
    }

    public void EmmitJarBreak(ItemCoords c)
    {
        Spawn(JarBreakPrefab, c, EFFECT_TIME);
    }

    public void EmmitJarCrack(ItemCoords c)
    {
        Spawn(JarCrackPrefab, c, EFFECT_TIME);
    }

    // Shards of a conch (or sand) of the given level.
    public void EmmitConch(ItemCoords c, int level)
    {
        GameObject effect = Spawn(ConchPrefab, c, EFFECT_TIME);
        tk2dSprite shard = effect.GetComponentInChildren<tk2dSprite>();
        if (shard != null)
        {
            // Levels of 1 and below use the plain sprite name; higher levels add the number, e.g.
            // level 3 gives conch_3.
            shard.SetSprite(level > 1 ? "conch_" + level : "conch");
        }
    }

    // A beam for each direction of the light type, as long as the free tiles on that side.
    public void EmmitLigtning(ItemCoords c, LightType type, int[] clamp, int[] maxSize)
    {
        foreach (int direction in GetDirections(type))
        {
            // The beam takes the smaller of the two per-direction limits; a zero or negative
            // length spawns no beam for that side. Both arrays are indexed by direction, so
            // diagonal types read up to index 7.
            int length = Mathf.Min(maxSize[direction], clamp[direction]);
            if (length <= 0)
            {
                continue;
            }
            // Diagonal directions (indices 4 to 7) span √2 per tile, so a 3-tile diagonal beam
            // gets an x scale of about 4.24.
            float step = direction < 4 ? 1f : Mathf.Sqrt(2f);
            GameObject beam = Spawn(LightningPrefab, c, EFFECT_TIME);
            beam.transform.localRotation = Quaternion.Euler(0f, 0f, DIRECTION_ANGLES[direction]);
            beam.transform.localScale = new Vector3(length * step, 1f, 1f);
        }
    }

    public void ShowEchinusEffect(ItemCoords c, Action onEffectFinished)
    {
        StartCoroutine(PlayEchinusEffect(c, onEffectFinished));
    }

    private IEnumerator PlayEchinusEffect(ItemCoords c, Action onEffectFinished)
    {
        Spawn(EchinusExplosionPrefab, c, ECHINUS_EFFECT_TIME);
        // The callback runs after the same 1.5 s for which the explosion object lives.
        yield return new WaitForSeconds(ECHINUS_EFFECT_TIME);
        if (onEffectFinished != null)
        {
            onEffectFinished();
        }
    }

    private static int[] GetDirections(LightType type)
    {
        switch (type)
        {
            case LightType.Horizontal:
                return LINE_HORIZONTAL;
            case LightType.Vertical:
                return LINE_VERTICAL;
            case LightType.Cross:
                return LINE_CROSS;
            case LightType.SixHorizontal:
                return LINE_SIX_HORIZONTAL;
            case LightType.SixVertical:
                return LINE_SIX_VERTICAL;
            // Any other light type gets all eight directions.
            default:
                return LINE_EIGHT;
        }
    }

    private GameObject Spawn(GameObject prefab, ItemCoords c, float lifeTime)
    {
        GameObject effect = Instantiate(prefab);
        effect.transform.SetParent(transform, false);
        // Uses the same grid mapping as BaseItem.GetLocalPosition, but at a fixed depth; e.g. tile
        // (2, 3) lands at (160, -240, -5).
        effect.transform.localPosition = new Vector3(c.I * BaseItem.ITEM_STEP, -c.J * BaseItem.ITEM_STEP, EFFECT_DEPTH);
        // Only the first particle system found in the hierarchy is started. A prefab without one
        // is still placed and destroyed.
        ParticleSystem particles = effect.GetComponentInChildren<ParticleSystem>();
        if (particles != null)
        {
            particles.Play();
        }
        Destroy(effect, lifeTime);
        return effect;
    }
}
