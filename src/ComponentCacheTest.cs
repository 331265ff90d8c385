/*
 * Calls ComponentCache.TestMethod every time this component is enabled.
 */
using UnityEngine;
using Prinelix;

public class ComponentCacheTest : MonoBehaviour {
	
	private void OnEnable()
	{
		ComponentCache.TestMethod();
	}
}
