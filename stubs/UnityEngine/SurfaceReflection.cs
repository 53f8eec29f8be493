// Stand-in for the reflection image effect the scenes use (global namespace): a behaviour that can be enabled or disabled, nothing more.
public class SurfaceReflection : UnityEngine.MonoBehaviour
{
}
