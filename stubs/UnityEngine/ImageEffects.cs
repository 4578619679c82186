// Stand-in of the Unity engine's standard image effects: the renderer is not rebuilt, so they only keep
// their state (enabled, angle).
namespace UnityStandardAssets.ImageEffects
{
    public class Grayscale : UnityEngine.MonoBehaviour { }

    public class Vortex : UnityEngine.MonoBehaviour
    {
        public float angle = 50f;
    }
}
