using UnityEngine;

namespace utils {
    /// <summary>
    /// Moves the Animation beside it to a time of its clip.
    /// </summary>
    [RequireComponent(typeof(Animation))]
    internal class AnimationHelper : MonoBehaviour {
        internal void GoToTime(float time) {
            Animation anim = GetComponent<Animation>();
            anim.Play();
            anim[anim.clip.name].time = time;
            anim.Sample();
        }
    }
}
