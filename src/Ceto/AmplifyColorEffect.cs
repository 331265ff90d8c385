using UnityEngine;

namespace Ceto {
	
/// <summary>
/// The main Amplify Color image effect. Instantiate one of these in the scene, it will apply color grading to the camera.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu ("Image Effects/Amplify Color")]
[ImageEffectTransformsToLDR]
public sealed class AmplifyColorEffect : AmplifyColorBase
{
}

}
