/*
 * Inherits JointSerializer unchanged, so a FixedJoint saves only the common Joint fields.
 */
using Prinelix.Serialization.Json;

using UnityEngine;

[ComponentSerializerFor(typeof(FixedJoint))]
public class FixedJointSerializer : JointSerializer
{
}
