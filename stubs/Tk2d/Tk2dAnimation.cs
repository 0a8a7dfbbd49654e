// Stand-in for 2D Toolkit's sprite animator and clips: keeps what is played; a clip ends after its length in stand-in time and then calls AnimationCompleted.
using System;
using UnityEngine;

public class tk2dSpriteAnimationClip
{
    /// <summary>A clip has no frames here: each lasts one second of stand-in time.</summary>
    internal const float Length = 1f;

    public string name = "";
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    // Runtime state, not serialized in tk2d: readonly, so a clone (Instantiate) starts stopped and with no listener, as in Unity.
    private readonly Run _run = new Run();

    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted
    {
        get { return _run.Completed; }
        set { _run.Completed = value; }
    }

    /// <summary>True from Play until the clip ends or Stop, paused or not, as in tk2d.</summary>
    public bool Playing
    {
        get { return _run.Playing; }
    }

    /// <summary>Plays the current clip, or a clip with no name when none was played.</summary>
    public void Play()
    {
        Play(_run.Clip ?? new tk2dSpriteAnimationClip());
    }

    /// <summary>Plays the clip of that name: a one-second clip (the current one when it has that name).</summary>
    public void Play(string name)
    {
        Play(_run.Clip != null && _run.Clip.name == name ? _run.Clip : new tk2dSpriteAnimationClip { name = name });
    }

    /// <summary>Starts the clip from its start, unless it is playing already (it then plays on, as in tk2d). A pause stays until Resume.</summary>
    private void Play(tk2dSpriteAnimationClip clip)
    {
        if (clip == _run.Clip && _run.Playing)
        {
            return;
        }
        _run.Clip = clip;
        _run.Time = 0f;
        _run.Playing = true;
    }

    public void Stop()
    {
        _run.Playing = false;
    }

    public void Pause()
    {
        _run.Paused = true;
    }

    public void Resume()
    {
        _run.Paused = false;
    }

    private void LateUpdate()
    {
        if (!_run.Playing || _run.Paused)
        {
            return;
        }
        _run.Time += Time.deltaTime;
        // Looping clips end and call AnimationCompleted here too, unlike tk2d, where a clip with a
        // Loop wrap mode plays on and never completes.
        if (_run.Time >= tk2dSpriteAnimationClip.Length - 1e-4f)
        {
            _run.Playing = false;
            _run.Completed?.Invoke(this, _run.Clip);
        }
    }

    private sealed class Run
    {
        public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> Completed;
        public tk2dSpriteAnimationClip Clip;
        public float Time;
        public bool Playing;
        public bool Paused;
    }
}
