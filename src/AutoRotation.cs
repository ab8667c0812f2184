/*
 * Spins its object by rSpeed degrees about one local axis, chosen by type, on every physics step
 * without time scaling.
 */
using UnityEngine;

public class AutoRotation : MonoBehaviour {
    public enum TYPE { X, Y, Z };
    public TYPE type;
    public float rSpeed;

    void FixedUpdate() {
        if(type == TYPE.X) {
            transform.Rotate(rSpeed, 0, 0);
        } else if(type == TYPE.Y) {
            transform.Rotate(0, rSpeed, 0);
        } else if(type == TYPE.Z) {
            transform.Rotate(0, 0, rSpeed);
        }
    }
}
