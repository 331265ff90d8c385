/*
 * Declares six option enums whose members use default numbering from zero, so declaration order
 * fixes each number. In FOURIER_SIZE, CPU and GPU entries alternate up to 128, and the 256 and 512
 * sizes exist only as GPU entries.
 */
namespace Ceto
{
	public enum DEPTH_MODE
	{
		USE_OCEAN_DEPTH_PASS,
		USE_DEPTH_BUFFER
	}

	public enum FOURIER_SIZE
	{
		LOW_32_CPU,
		LOW_32_GPU,
		MEDIUM_64_CPU,
		MEDIUM_64_GPU,
		HIGH_128_CPU,
		HIGH_128_GPU,
		ULTRA_256_GPU,
		EXTREME_512_GPU
	}

	public enum GRID_GROUPS
	{
		SINGLE,
		LOW,
		MEDIUM,
		HIGH,
		EXTREME
	}

	public enum MESH_RESOLUTION
	{
		LOW,
		MEDIUM,
		HIGH,
		ULTRA,
		EXTREME
	}

	public enum QUERY_MODE
	{
		POSITION,
		DISPLACEMENT,
		CLIP_TEST
	}

	public enum UNDERWATER_MODE
	{
		ABOVE_ONLY,
		ABOVE_AND_BELOW
	}
}
