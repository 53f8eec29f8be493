/*
 * Marks its GameObject in Awake so it survives scene loads.
 */
using UnityEngine;

public class AdvRootBehaviour : MonoBehaviour {

    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }
}
