/*
 * Memberless marker attributes: six may be placed on fields and one on methods. They carry no data
 * and have effect only where code looks for them by reflection.
 */
namespace Prinelix
{

	/// <summary>
	/// Used on fields such as InteractiveObject_CRAB._crab and Smoking._food.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class PREFAB_PROCESSOR_GetComponentAttribute : System.Attribute
	{

	}

	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class PREFAB_PROCESSOR_GetComponentsAttribute : System.Attribute
	{

	}

	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class PREFAB_PROCESSOR_GetComponentInChildrenAttribute : System.Attribute
	{
	}

	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class PREFAB_PROCESSOR_GetComponentsInChildrenAttribute : System.Attribute
	{
	}

	/// <summary>
	/// This class and the next lack the Attribute suffix, so they are applied by their full names.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class PREFAB_PROCESSOR_GetComponentInParent : System.Attribute
	{
	}

	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class PREFAB_PROCESSOR_GetComponentsInParent : System.Attribute
	{
	}

	/// <summary>
	/// The only one of these that targets methods.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Method)]
	public class PREFAB_PROCESSOR_ExecuteOnProcessed : System.Attribute
	{
	}

}
