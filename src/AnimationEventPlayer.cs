/*
 * Forwards footstep animation events, with their intensity, to the shared Footstep player.
 */
using UnityEngine;

public class AnimationEventPlayer : MonoBehaviour
{
    private Footstep _footstep;

    void Start()
    {
        _footstep = Singleton<Footstep>.Instance;
    }

    public void PlayFootstepEvent(float intensity = 1)
    {
        _footstep.PlayFootstep(intensity);
    }
}
