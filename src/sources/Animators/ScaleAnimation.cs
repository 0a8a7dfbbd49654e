/*
 * Pulses a transform's x and y scale between 1 and maxScale at a linear rate while running, and
 * restores scale 1 when stopped. Update does the stepping each frame once StartAnimatinon has set
 * the flag.
 */
using UnityEngine;

public class ScaleAnimation : MonoBehaviour
{
    private Transform thisTransform;
    public float speed = 0.1f;
    public float maxScale = 1.1f;
    private float defaultScale = 1;
    private bool isAnimate;
    private bool makeLarge = true;
    private Vector3 currentScale;

    void Awake()
    {
        thisTransform = transform;
        currentScale = transform.localScale;
    }

    public void StartAnimatinon()
    {
        if (isAnimate)
        {
            // Repeated starts are ignored, so a running pulse is not reset mid-cycle.
            return;
        }

        isAnimate = true;
        makeLarge = true;
        currentScale = new Vector3(defaultScale, defaultScale, 1f);
        thisTransform.localScale = currentScale;
    }

    public void StopAnimation()
    {
        this.isAnimate = false;
        currentScale = new Vector3(defaultScale, defaultScale, 1f);
        thisTransform.localScale = currentScale;
    }

    void Update()
    {
        if (isAnimate)
        {
            // Each step is speed × frame time on x and y only. With the defaults 0.1 and 1.1, each
            // half of the cycle lasts about one second.
            Vector3 currentStep = new Vector3(speed * Time.deltaTime, speed * Time.deltaTime);
            if (makeLarge)
            {
                if (currentScale.x + currentStep.x >= maxScale)
                {
                    // The scale is clamped exactly to maxScale before turning, so any overshoot is
                    // never applied.
                    currentScale = new Vector3(maxScale, maxScale, 1f);
                    makeLarge = false;
                }
                else
                {
                    currentScale += currentStep;
                }
            }
            else
            {
                if (currentScale.x - currentStep.x <= defaultScale)
                {
                    currentScale = new Vector3(defaultScale, defaultScale, 1f);
                    makeLarge = true;
                }
                else
                {
                    currentScale -= currentStep;
                }
            }

            thisTransform.localScale = currentScale;
        }
    }
}
