/*
 * Builds a ConfigurableJoint at Awake from angle ranges set in the inspector. The object is first
 * turned to the middle of each range. The joint is then added and handed to the DamagePart. After
 * that it is locked in translation, limited in rotation, anchored, and given symmetric limits and
 * a spring drive. The rotation comes first because the limits are half-widths measured around each
 * range's midpoint.
 */
using UnityEngine;

public class ConfigJoint : MonoBehaviour
{
    private ConfigurableJoint joint;
    [SerializeField] Rigidbody connectedBody;

    [Header("Angular X Limits")]
    [SerializeField][Range(-180f, 0f)] float xLower;
    [SerializeField][Range(0f, 180f)] float xUpper;

    [Header("Angular Y Limits")]
    [SerializeField][Range(-180f, 0f)] float yLower;
    [SerializeField][Range(0f, 180f)] float yUpper;

    [Header("Angular Z Limits")]
    [SerializeField][Range(-180f, 0f)] float zLower;
    [SerializeField][Range(0f, 180f)] float zUpper;

    [Header("Anchors")]
    [SerializeField] Vector3 anchor;
    [SerializeField] Vector3 connectedAnchor;

    public DamagePart DP;
    public float MoveForce = 80;


    private void Awake()
    {
        Rotate();
        joint = gameObject.AddComponent<ConfigurableJoint>();
        // DP must be assigned; the DamagePart keeps this joint so it can later slacken it, free it
        // or destroy it.
        DP.CJ = joint;
        LockMotion();
        LimitRotation();
        SetAnchors();
        SetAngularLimits();
    }

    void Rotate()
    {
        // Midpoint of each range; for example, xLower -40 and xUpper 80 give 20 degrees.
        float x = (xUpper + xLower) / 2;
        float y = (yUpper + yLower) / 2;
        float z = (zUpper + zLower) / 2;
        transform.localRotation = Quaternion.Euler(x, y, z);
    }

    void SetAngularLimits()
    {
        // Half-widths; with the same -40..80 range, highLimitX is 60, so ±60 around the midpoint
        // of 20 covers -40..80 again.
        float highLimitX = (xUpper - xLower) / 2;
        float highLimitY = (yUpper - yLower) / 2;
        float highLimitZ = (zUpper - zLower) / 2;

        SoftJointLimit limit = new SoftJointLimit();

        limit.limit = highLimitX;
        joint.highAngularXLimit = limit;

        // Only X gets separate high and low values; Y and Z each take one symmetric limit.
        limit.limit = -highLimitX;
        joint.lowAngularXLimit = limit;

        limit.limit = highLimitY;
        joint.angularYLimit = limit;

        limit.limit = highLimitZ;
        joint.angularZLimit = limit;


        JointDrive drive = new JointDrive();

        // The spring pulls the joint toward its targetRotation, which CopyMotion keeps updating.
        // maximumForce is set very high, so MoveForce sets the strength.
        drive.positionSpring = MoveForce;
        drive.maximumForce = 999999;

        joint.angularXDrive = drive;
        joint.angularYZDrive = drive;
    }

    void SetAnchors()
    {
        joint.connectedBody = connectedBody;
        joint.anchor = anchor;
        joint.connectedAnchor = connectedAnchor;
    }

    void LockMotion()
    {
        joint.xMotion = ConfigurableJointMotion.Locked;
        joint.yMotion = ConfigurableJointMotion.Locked;
        joint.zMotion = ConfigurableJointMotion.Locked;
    }

    void LimitRotation()
    {
        joint.angularXMotion = ConfigurableJointMotion.Limited;
        joint.angularYMotion = ConfigurableJointMotion.Limited;
        joint.angularZMotion = ConfigurableJointMotion.Limited;
    }
}
