/*
 * Holds a wheel's transform and a skidmark index that starts at -1.
 */
using UnityEngine;

public class WheelData {
    public Transform position;
    public int lastSkidmark = -1;
}
