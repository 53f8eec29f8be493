using UnityEngine;

/// <summary>
/// Texture scrolling helper; the game only declares a field of this type.
/// </summary>
public class TexShiftManager : MonoBehaviour
{
}
