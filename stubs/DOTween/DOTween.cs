// Stand-in for DOTween (DG.Tweening): Transform.DOMove moves the transform over stand-in time; nothing else.
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear
    }

    public class Tweener
    {
        /// <summary>The only ease the game uses is Linear, which is how the stand-in moves.</summary>
        public Tweener SetEase(Ease ease)
        {
            return this;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>Moves the world position from where it is now to endValue, evenly over duration seconds of stand-in time, one step a frame; stops if the target is destroyed.</summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.position;
            float elapsed = 0f;
            Engine.AddUpdater(() =>
            {
                if (!target)
                {
                    return false;
                }
                elapsed += Time.deltaTime;
                float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
                target.position = Vector3.Lerp(start, endValue, t);
                return t < 1f;
            });
            return new Tweener();
        }
    }
}
