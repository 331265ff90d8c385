/*
 * Declares a MonoBehaviour with no members, so attaching it adds no behavior.
 */
using UnityEngine;
using UnityEngine.UI;

using Prinelix.Events;

public class OptionsController : MonoBehaviour
{

}
