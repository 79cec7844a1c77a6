/*
 * Each frame, this eases the object's z rotation a tenth of the way toward the planet's z rotation
 * plus a steadily falling offset, so it trails the planet while drifting at CloudSpeed degrees per
 * second.
 */
using UnityEngine;

public class CloudRotation : MonoBehaviour {
    public GameObject Planet;
    public float CloudSpeed;
    float angle;
    float angleOffset;

    // Use this for initialization
    void Awake () {
        angleOffset = 0;
        angle = this.transform.rotation.eulerAngles.z;
    }
    void Start () {
    }
	
	// Update is called once per frame
	void Update ()
    {
        angleOffset -= Time.deltaTime * CloudSpeed;

        // Wrapping keeps the offset within one turn.
        if (angleOffset < -360f)
        {
            angleOffset += 360f;
        }
        angle = this.transform.rotation.eulerAngles.z;
        float currentAngle = Planet.transform.rotation.eulerAngles.z - angle + angleOffset;

        // Trying -360 and +360 picks the shorter signed turn. For example, planet 30, self 350 and
        // offset 0 give -320, which becomes 40, so the step is 4.
        float otherAngle = currentAngle - 360f;
        if(Mathf.Abs(otherAngle) < Mathf.Abs(currentAngle))
        {
            currentAngle = otherAngle;
        }
        otherAngle = currentAngle + 360f;
        if (Mathf.Abs(otherAngle) < Mathf.Abs(currentAngle))
        {
            currentAngle = otherAngle;
        }
        currentAngle = currentAngle / 10f;
        angle += currentAngle;
        this.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);

    }
}
