/*
 * Holds the scratch game's three sound clips and plays each one through the tk2d UI audio manager
 * instance: ticket bought, tile opened and reward shown.
 */
using UnityEngine;

public class ScratchSoundManager : MonoBehaviour {

    public AudioClip buyTicketClip;
    public AudioClip openTileClip;
    public AudioClip rewardClip;

    public void PlayOpenTileSound() {
        tk2dUIAudioManager.Instance.Play(openTileClip);
    }

    public void PlayBuyTicketSound() {
        tk2dUIAudioManager.Instance.Play(buyTicketClip);
    }

    public void PlayRewardSound() {
        tk2dUIAudioManager.Instance.Play(rewardClip);
    }
}
