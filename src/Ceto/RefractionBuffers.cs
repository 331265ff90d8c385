/*
 * Declares refraction resolutions and a contract that creates, matches and removes per-camera
 * command buffers at a settable camera event.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Ceto
{
	public enum REFRACTION_RESOLUTION
	{
		FULL,
		HALF,
		QUARTER
	}

	public interface IRefractionCommand
	{
		
		REFRACTION_RESOLUTION Resolution{get;set;}

		CameraEvent Event{get;set;}

		CommandBuffer Create (Camera cam);

		void Remove(Camera cam);

		void RemoveAll();

		bool Matches(Camera cam);
	}
	
	
}
