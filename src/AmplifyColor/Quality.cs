/*
 * Declares two quality levels, Mobile and Standard, numbered 0 and 1.
 */
namespace AmplifyColor
{
	public enum Quality
	{
		Mobile,
		Standard
	}
}
