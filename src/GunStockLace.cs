/*
 * Swings a hanging lace as a pendulum from this transform. Each physics step adds gravity torque
 * and a push from the transform's own movement, applies damping, and rotates the hanging
 * direction. It then bends that direction off surfaces found by a raycast, caps the swing angle
 * and rotates the object to match, around the rest direction taken at start.
 */
using UnityEngine;

public class GunStockLace : MonoBehaviour
{
    private Vector3 pendulumDirection; 
    private Vector3 angularVelocity; 
    private Quaternion baseRotation; 
    private Vector3 restDirection; 
    private Vector3 previousPosition; 

    public float length = 0.5f; 
    public float gravity = 9.81f; 
    public float damping = 0.05f; 
    public float maxDeviationAngle = 45f; 

    public LayerMask collisionMask; // set to includable colliders.
    public bool showGizmos = false; 

    void Start()
    {
        baseRotation = transform.rotation; 
        restDirection = baseRotation * -Vector3.up; 
        pendulumDirection = restDirection; 
        previousPosition = transform.position; 
    }

    void FixedUpdate()
    {
        Vector3 displacement = (transform.position - previousPosition); 
        previousPosition = transform.position; 

        float deltaTime = Time.fixedDeltaTime; 
        Vector3 torque = Vector3.Cross(pendulumDirection.normalized, Vector3.down) * gravity / length;
        // Movement since the last step, times 10 per second, is added as angular push, so moving
        // the holder swings the lace.
        Vector3 motionTorque = (displacement * 10f) / deltaTime; 

        angularVelocity += (torque + motionTorque) * deltaTime;
        // Damping is per second: 0.05 at 0.02 s steps keeps 99.9% of the spin each step.
        angularVelocity *= Mathf.Clamp01(1f - damping * deltaTime); 
        Quaternion rotationDelta = Quaternion.Euler(angularVelocity * deltaTime * Mathf.Rad2Deg); 
        pendulumDirection = rotationDelta * pendulumDirection; 

        HandleCollisionLimits(); 
        ClampToMaxAngle(); 

        // Maps straight down onto the current direction, applied on top of the starting rotation.
        transform.rotation = Quaternion.FromToRotation(-Vector3.up, pendulumDirection) * baseRotation;
    }

    void HandleCollisionLimits()
    {
        RaycastHit hit;

        // When a masked collider lies within the lace length, the direction is flattened onto its
        // surface and spin into it is removed.
        if (Physics.Raycast(transform.position, pendulumDirection, out hit, length, collisionMask))
        {
            Vector3 collisionNormal = hit.normal;
            Vector3 adjustedDirection = Vector3.ProjectOnPlane(pendulumDirection, collisionNormal).normalized;
            float angleDifference = Vector3.Angle(pendulumDirection, adjustedDirection);

            pendulumDirection = Vector3.RotateTowards(pendulumDirection, adjustedDirection, angleDifference * Mathf.Deg2Rad, 0f);

            angularVelocity = Vector3.ProjectOnPlane(angularVelocity, collisionNormal);
        }
    }

    void ClampToMaxAngle()
    {
        float currentAngle = Vector3.Angle(restDirection, pendulumDirection);

        if (currentAngle > maxDeviationAngle)
        {
            // Beyond the limit, the direction is set to exactly the limit angle on its current
            // side and spin is halved.
            pendulumDirection = Vector3.RotateTowards(restDirection, pendulumDirection, maxDeviationAngle * Mathf.Deg2Rad, 0f);
            angularVelocity *= 0.5f;
        }
    }

    void OnDrawGizmos()
    {
        if (!showGizmos) return; 

        Gizmos.color = Color.yellow; 
        Gizmos.DrawLine(transform.position, transform.position + pendulumDirection * length); 
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position + pendulumDirection * length, 0.02f); 
    }
}
