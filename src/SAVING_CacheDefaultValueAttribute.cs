using System;

/// <summary>
/// Marks a field whose prefab value ComponentCache keeps as the default to reset to.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class SAVING_CacheDefaultValueAttribute : Attribute
{
}
