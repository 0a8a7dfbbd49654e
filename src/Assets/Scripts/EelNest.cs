/*
 * Breeds an eel on the nest's own tile every period turns. InitNest sets the period to at least 1
 * and starts the countdown. NestStep counts one turn per call, except that a call after
 * SkipNextTurn only clears the skip. At zero the countdown resets and the field controller is
 * asked to add an eel; the breed animation plays only if one was added.
 */
using System.Collections;
using UnityEngine;

public class EelNest : BaseItem
{
    private const float BREED_TIME = 0.5f;

    public tk2dSpriteAnimator MainAnimator;

    int _period;
    int _stepsLeft;
    bool _isSkipNextTurn;

    public void InitNest(int period)
    {
        _period = Mathf.Max(period, 1);
        _stepsLeft = _period;
    }

    public void SkipNextTurn()
    {
        _isSkipNextTurn = true;
    }

    // Counts one turn down; returns true when an eel was bred.
    public bool NestStep()
    {
        if (_isSkipNextTurn)
        {
            _isSkipNextTurn = false;
            return false;
        }

        _stepsLeft--;
        if (_stepsLeft > 0)
        {
            return false;
        }
        // The countdown resets before the add is tried, so a failed add still waits a full period.
        _stepsLeft = _period;

        if (MyFieldController.AddEel(Coords) == null)
        {
            return false;
        }
        MainAnimator.Play("NestBreed");
        MyFieldController.ParticlesController.EmitBubbles(Coords);
        return true;
    }

    public IEnumerator WaitAnimation()
    {
        yield return new WaitForSeconds(BREED_TIME);
    }
}
