/*
 * Declares spectrum and distribution choices, and an interface giving a float for wavevector kx,
 * ky.
 */
namespace Ceto
{
	public enum SPECTRUM_TYPE
	{
		UNIFIED,
		PHILLIPS,
		UNIFIED_PHILLIPS,
		CUSTOM
	}

	public enum SPECTRUM_DISTRIBUTION
	{
		LINEAR,
		GAUSSIAN
	}

	public interface ISpectrum
	{

		float Spectrum(float kx, float ky);

	}
}
