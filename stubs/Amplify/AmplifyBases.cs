// Stand-in for the Amplify Color and Amplify Motion bases (absent): image effects, so nothing is rendered.
using UnityEngine;

public class AmplifyColorBase : MonoBehaviour
{
}

public class AmplifyColorVolumeBase : MonoBehaviour
{
}

public class AmplifyMotionEffect : MonoBehaviour
{
    // Null while no enabled effect exists.
    public static AmplifyMotionEffect Instance { get; private set; }

    private void OnEnable()
    {
        Instance = this;
    }

    private void OnDisable()
    {
        if (Instance == this) Instance = null;
    }

    // Would add motion-vector objects to the renderers below the object; nothing is rendered here.
    public void RegisterRecursively(GameObject gameObject)
    {
    }
}
