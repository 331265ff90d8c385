/*
 * Declares a coconut object that adds nothing to its InteractiveObject base.
 */
using UnityEngine;
using Prinelix.Crafting;
using Prinelix.Serialization.Json;
using Prinelix;

public class InteractiveObject_COCONUT : InteractiveObject
{
}
