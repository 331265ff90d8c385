/*
 * Empty component whose presence TestActionerSubscriber checks to offer its action.
 */
using UnityEngine;

namespace Prinelix
{
    public class Skinning : MonoBehaviour
    {

    }
}
