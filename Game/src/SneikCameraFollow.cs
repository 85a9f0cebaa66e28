/*
 * Sets this camera's height to the follow target's height plus offsetY and leaves x and z
 * unchanged. It does this in whichever of Update, FixedUpdate or LateUpdate updateMode picks, and
 * nothing moves while followTarget is unset.
 */
using UnityEngine;

public class SneikCameraFollow : MonoBehaviour {
    public enum UpdateMode {
        Update,
        FixedUpdate,
        LateUpdate
    };
    public Transform followTarget;
    public float offsetY;
    public UpdateMode updateMode = UpdateMode.FixedUpdate;
    public Vector3 followDimensions = Vector3.up;

    public bool isSquare {
        // True only for an aspect of exactly 1, with no tolerance.
        get { return GetComponent<Camera>().aspect == 1f; }
    }

    void Update() {
        if (updateMode == UpdateMode.Update) {
            SyncFollowTarget();
        }
    }

    void FixedUpdate() {
        if (updateMode == UpdateMode.FixedUpdate) {
            SyncFollowTarget();
        }
    }

    void LateUpdate () {
        if (updateMode == UpdateMode.LateUpdate) {
            SyncFollowTarget();
        }
    }

    private void SyncFollowTarget() {
        if (followTarget) {
            // only follow y
            Vector3 newPos = transform.position;
            newPos.y = followTarget.position.y + offsetY;
            transform.position = newPos;
        }
    }
}
