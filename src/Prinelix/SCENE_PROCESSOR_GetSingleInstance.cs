/*
 * Declares a memberless marker attribute for fields only.
 */
namespace Prinelix
{

	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class SCENE_PROCESSOR_GetSingleInstance : System.Attribute
	{

	}

}
