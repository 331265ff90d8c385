using UnityEngine;

namespace Ceto {

/// <summary>
/// Defines a color grading volume bounded by a BoxCollider.
/// </summary>
[AddComponentMenu ("Image Effects/Amplify Color Volume")]
[RequireComponent(typeof(BoxCollider))]
public class AmplifyColorVolume : AmplifyColorVolumeBase
{    
}

}
