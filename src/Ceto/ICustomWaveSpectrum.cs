using UnityEngine;

namespace Ceto
{
	/// <summary>
	/// Each Get method returns a Vector4, one component per grid, so at most four grids get
	/// distinct values.
	/// </summary>
	public interface ICustomWaveSpectrum
	{
		
		/// <summary>
		/// Returns true if CreateSpectrum can be called on a thread.
		/// </summary>
		bool MultiThreadTask
		{
			// When true, CreateSpectrum may run off the main thread, where most Unity API calls
			// are not allowed.
			get;
		}

		/// <summary>
		/// CreateSpectrum only receives this key, so it must hold every input the spectrum depends
		/// on.
		/// </summary>
		WaveSpectrumConditionKey CreateKey(int size, float windDir, SPECTRUM_TYPE spectrumType, int numGrids);

		/// <summary>
		/// Returns an ISpectrum interface that can be used to calculate the energy
		/// for a frequency at a wavevector.  This method may be called on a thread if
		/// the custom wave spectrum can run as its own thread job.
		/// </summary>
		ISpectrum CreateSpectrum(WaveSpectrumConditionKey key);


		/// <summary>
		/// Returns the amount of scaling to apply to the grid sizes based on the number of grids being used.
		/// </summary>
		Vector4 GetGridSizes(int numGrids);


		/// <summary>
		/// Returns the amount of choppyness for each grid based on the number of grids being used.
		/// </summary>
		Vector4 GetChoppyness(int numGrids);

		/// <summary>
		/// Returns the amount of wave amplitude scaling for each grid based on the number of grids being used.
		/// </summary>
		Vector4 GetWaveAmps(int numGrids);
	}
}
