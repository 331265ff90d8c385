// Stand-in for Fog Volume 3's FogVolume component (absent): the game only declares a field of it.
using UnityEngine;

public class FogVolume : MonoBehaviour
{
}
