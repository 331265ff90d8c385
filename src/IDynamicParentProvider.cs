using UnityEngine;

/// <summary>
/// Supplies the parent for objects released into the world (null leaves them at the root).
/// </summary>
public interface IDynamicParentProvider
{
    Transform GetParent();
}
