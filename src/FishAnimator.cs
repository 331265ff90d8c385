/*
 * Animates a fish. Start turns off root motion and finds components on the parent, then every
 * frame sets the Animator's Speed to 1.
 */
using UnityEngine;

public class FishAnimator : MonoBehaviour
{
    private Animator anim;
    private Prinelix.AI.Fish _seaCreature;
    private InteractiveObject_FISH _fishObject;
    public float animSpeed = 1f;
    void Start()
    {

        anim = GetComponent<Animator>();
        anim.applyRootMotion = false;
        _seaCreature = transform.parent.GetComponent<Prinelix.AI.Fish>();
        _fishObject = transform.parent.GetComponent<InteractiveObject_FISH>();
    }

    void Update()
    {
        anim.SetFloat("Speed", 1);
    }

}
