using System.Collections.Generic;
using UnityEngine;
using Prinelix;

/// <summary>
/// Material manager.
/// </summary>
public class MaterialManager : Singleton<MaterialManager>
{
	#region Private Fields
	/// <summary>
	/// Keyed by material name, so distinct materials that share a name collapse into the first one
	/// pooled.
	/// </summary>
	private Dictionary<string, Material> _materials	= new Dictionary<string, Material>();
	#endregion
	
	#region Public Members
	
	#region Properties
	
	/// <summary>
	/// Gets the materials.
	/// </summary>
	/// <value>
	/// The materials.
	/// </value>
	public IDictionary<string, Material> Materials
	{
		get { return _materials; }
	}
	#endregion
	
	#region Methods
	
	/// <summary>
	/// Pool this material.
	/// </summary>
	/// <returns>
	/// The if was pooled.
	/// </returns>
	/// <param name='material'>
	/// Material.
	/// </param>
	public bool PoolMaterial(ref Material material)
	{
		// Get Name
		string materialName	= material.name;
				
		// if material is already pooled
		if(_materials.ContainsKey(materialName))
		{
			// Re-Apply the material
			material =  _materials[materialName];
			
			// if success
			return false;
		}
		else
		{
			// Add this material
			_materials.Add(materialName, material);
		}
		
		// if no changes were made
		return true;
	}
	#endregion
	#endregion
}
