/*
 * Attaches an empty component that does nothing on Awake.
 */
using UnityEngine;

public class CloudSyncCallerDemo : MonoBehaviour {

    void Awake() {
    }
}
