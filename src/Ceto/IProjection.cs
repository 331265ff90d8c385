/*
 * Contract for updating a camera's projection data, optionally for the scene view, plus an
 * IsDouble flag.
 */
using UnityEngine;

namespace Ceto
{
	public interface IProjection
	{

		void UpdateProjection(Camera cam, CameraData data, bool projectSceneView);

		bool IsDouble{ get; }

	}
}
