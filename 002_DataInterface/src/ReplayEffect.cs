/*
 * Replays an effect from the Inspector menu. Every child particle system and Animation, inactive
 * ones included, is set to play once and restarted, and then Start is sent again to this object's
 * scripts.
 */
using UnityEngine;

public class ReplayEffect : MonoBehaviour {

    [ContextMenu("Replay Effect")]
    public void Replay() {
        ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>(true);
        foreach(ParticleSystem particle in particles) {
            particle.loop = false;
            particle.Play();
        }
        Animation[] anime = GetComponentsInChildren<Animation>(true);
        foreach(Animation ani in anime) {
            ani.wrapMode = WrapMode.Once;
            ani.Play();
        }
        this.SendMessage("Start", SendMessageOptions.DontRequireReceiver);
    }

}
