/*
 * Simulates a point mass swinging on a hinge. Each Execute integrates gravity and damping and can
 * pull the point toward its rest direction. It then snaps the point onto a circle of radius
 * distanceLimit around the transform, within the angle limits. Velocity is re-derived from the
 * corrected position, so motion into a limit is removed.
 */
using UnityEngine;
using HarmonyLib;




public class CustomWaggleJoint : MonoBehaviour
{
    public float distanceLimit = 0.25f;
    public float angleLimitLeft = 45;
    public float angleLimitRight = 45;
    public bool useSpring = false;
    public float gravityScale = 1;
    public float springApproachRate = 0.95f;
    public float damping = 0;
    public float onHitLimitCooldown = 0.05f;
    public Transform hingeGraphic;
    public Vector3 hingeGraphicRotationOffset;
    public Vector3 waggleAxis = Vector3.up;
    public Vector3 rotationAxis = Vector3.up;
    public bool invertWaggleAxis = false;
    /// <summary>
    /// When set, Update does nothing and Execute must be called by another component.
    /// </summary>
    public bool ManualExecution = false;

    [Header("Gizmo Options")]
    public bool debugGizmos = false;
    public bool showRotationExtremes = false;
    public bool showRotationDirectionArrows = false;

    /// <summary>
    /// World-space position of the simulated point, persisting between Execute calls.
    /// </summary>
    Vector3 particlePos;
    Vector3 particleVel;

    float lastTouchTime = float.MinValue;
    bool leftCatchState;
    bool rightCatchState;

    Vector3 EffectiveWaggleDir()
    {
        return transform.TransformDirection(invertWaggleAxis ? -waggleAxis : waggleAxis);
    }

    /// <summary>
    /// Swaps which side each limit applies to when the axis is inverted. E.g. left 30 and right 60
    /// give -60..30, or -30..60 when inverted.
    /// </summary>
    void GetEffectiveAngleLimits(out float effectiveAngleMin, out float effectiveAngleMax)
    {
        if (invertWaggleAxis)
        {
            effectiveAngleMin = -angleLimitLeft;
            effectiveAngleMax = angleLimitRight;
        }
        else
        {
            effectiveAngleMin = -angleLimitRight;
            effectiveAngleMax = angleLimitLeft;
        }
    }

    public void ResetParticlePos()
    {
        // Rest position, at distanceLimit along the waggle direction.
        particlePos = transform.position + EffectiveWaggleDir() * distanceLimit;
        particleVel = Vector3.zero;
    }

    void Start()
    {
        ResetParticlePos();
    }

    void Update()
    {
        if (!ManualExecution)
        {
            Execute();
        }
    }

    void OnHitLimit(float angularVelocity)
    {

    }

    public void Execute()
    {
        float deltaTime = Time.deltaTime;
        Transform hingeTransform = transform;
        Vector3 acceleration = Physics.gravity * gravityScale;
        Vector3 oldPoint = particlePos;
        // Damping is per second: damping 0.5 over 0.02 s keeps 0.5^0.02, about 98.6% of the
        // velocity.
        Vector3 velocity = particleVel * Mathf.Pow(1.0f - damping, deltaTime) + acceleration * deltaTime;
        Vector3 newPoint = oldPoint + velocity * deltaTime;
        Vector3 hingeAxis = hingeTransform.TransformDirection(rotationAxis.normalized);
        Vector3 hingeDirection = EffectiveWaggleDir();
        Vector3 hingePivot = hingeTransform.position;

        if (useSpring)
        {
            // Approach rate is per second too: 0.95 pulls 95% of the way in 1 s and about 78% in
            // 0.5 s.
            newPoint = Vector3.Lerp(newPoint, hingePivot + hingeDirection * distanceLimit, 1.0f - Mathf.Pow(1.0f - springApproachRate, deltaTime));
        }

        GetEffectiveAngleLimits(out float angleMin, out float angleMax);
        
        particlePos = ProjectOnHinge(newPoint, hingePivot, hingeAxis, hingeDirection, distanceLimit, angleMin, angleMax);

        // Measured from the actual move, so a clamped point keeps only its allowed motion.
        particleVel = (particlePos - oldPoint) / deltaTime;

        // dependent means any visual junk, outside joint physics
        if (hingeGraphic != null)
        {
            // Aims the graphic at the point, with the hinge axis as up.
            hingeGraphic.rotation = Quaternion.LookRotation(particlePos - hingeTransform.position, hingeAxis) * Quaternion.Euler(hingeGraphicRotationOffset);
        }
    }

    Vector3 ProjectOnHinge(Vector3 point, Vector3 hingePivot, Vector3 hingeAxis, Vector3 hingeDirection, float distanceLimit, float angleMin, float angleMax)
    {
        float angle = ToHingeAngle(point, hingePivot, hingeAxis, hingeDirection);
        angle = Mathf.Clamp(angle, angleMin, angleMax);
        // Rotating the rest direction by the clamped angle keeps the point on the hinge plane.
        Vector3 projectedHingeDirection = Quaternion.AngleAxis(angle, hingeAxis) * hingeDirection;
        return projectedHingeDirection * distanceLimit + hingePivot;
    }

    float ToHingeAngle(Vector3 point, Vector3 hingePivot, Vector3 hingeAxis, Vector3 hingeDirection)
    {
        Vector3 hingeRelativeDirection = point - hingePivot;
        Vector3 projectedHingeDirection = Vector3.ProjectOnPlane(hingeRelativeDirection, hingeAxis).normalized;
        return SignedAngle(hingeDirection, projectedHingeDirection, hingeAxis);
    }
     
    float SignedAngle(Vector3 from, Vector3 to, Vector3 axis)
    {
        float unsignedAngle = Vector3.Angle(from, to);
        // The sign comes from which side of the axis the cross product falls.
        return unsignedAngle * Mathf.Sign(Vector3.Dot(axis, Vector3.Cross(from, to)));
    }
}
