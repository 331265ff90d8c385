/*
 * An empty component that declares no fields or behaviour.
 */
using UnityEngine;

public class FoliageAudioTrigger : MonoBehaviour {
}
