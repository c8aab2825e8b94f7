using UnityEngine;

/// <summary>
/// Turns this transform toward the player's camera rig each frame, at most lookSpeed degrees per
/// second on each local Euler axis, optionally clamped per axis.
/// </summary>
public class TurretSwivel : MonoBehaviour
{
    private const float MIN_BOUNDS = -180f;
    private const float MAX_BOUNDS = 180f;

    private Follower ourFollower;

    public bool startsLocked;
    public float lookSpeed = 360f;
    public Vector3 lookOffset = Vector3.zero;

    [HideInInspector]
    public bool lockXRange;
    [HideInInspector]
    public bool lockYRange;
    [HideInInspector]
    public bool lockZRange;
    [HideInInspector]
    public float xLockMin;
    [HideInInspector]
    public float xLockMax;
    [HideInInspector]
    public float yLockMin;
    [HideInInspector]
    public float yLockMax;
    [HideInInspector]
    public float zLockMin;
    [HideInInspector]
    public float zLockMax;

    [Header("Swiveling Audio Variables")]
    public AudioSource turnSoundSource;
    [Tooltip("When current-to-target angle is above this threshold it will begin swivel audio.")]
    public float activationThreshold;
    [Tooltip("When current-to-target angle is below this threshold it will stop swivel audio.")]
    public float deactivationThreshold;

    private Vector3 speedDiffOffset;
    private Vector3 lookTarget;
    private Vector3 newDirection;
    private Vector3 oldForward;
    private Vector3 oldEul;
    private float localX;
    private float localY;
    private float localZ;
    private float oldX;
    private float oldY;
    private float oldZ;
    private Vector3 startingEulers;
    private Vector3 startingForward;

    private float deltaMin;
    private float deltaMax;
    
    [HideInInspector]
    public bool Locked;
    

    public bool Recenter
    {
        get;
        set;
    }

    public float Speed
    {
        get
        {
            if (ourFollower != null)
            {
                return ourFollower.speed;
            }
            return 0f;
        }
    }

    /// <summary>
    /// Starting rotation is captured here, before any Update turns the turret, so Recenter returns
    /// to the placed pose.
    /// </summary>
    private void Awake()
    {
        Locked = startsLocked;
        //starting rotation for if we have to recenter when not looking at player
        startingEulers = transform.localEulerAngles;
        startingForward = transform.forward;
        ourFollower = GetComponentInParent<Follower>();
        
    }

    private void Update()
    {
        if (!Locked)
        {
            //determine speed different offset
            speedDiffOffset = new Vector3(0f, 0f, (Player.Follower.speed - Speed) * Time.deltaTime);
            //determine actual look target with offsets
            lookTarget = Player.CameraRig.transform.TransformPoint(lookOffset + speedDiffOffset);
            oldForward = transform.forward;
            oldEul = transform.localEulerAngles;



            //behavior for if turret is recentered
            if (Recenter)
            {
                localX = startingEulers.x;
                localY = startingEulers.y;
                localZ = startingEulers.z;
            }
            else //standard process of having turret look at player
            {
                // Snapping the full rotation here only yields target angles; the step code below
                // overwrites it, so the turret never jumps there in one frame.
                transform.rotation = Quaternion.LookRotation(lookTarget - transform.position);
                localX = NormalizeAngle(transform.localEulerAngles.x);
                localY = NormalizeAngle(transform.localEulerAngles.y);
                localZ = NormalizeAngle(transform.localEulerAngles.z);
            }
            // Both old and target angles are brought into -180..180 so lock ranges and step
            // comparisons share one scale.
            oldX = NormalizeAngle(oldEul.x);
            oldY = NormalizeAngle(oldEul.y);
            oldZ = NormalizeAngle(oldEul.z);
            //now we determine angle step to take


            //check x step
            if (lockXRange)
            {
                // Lock limits are in degrees within -180..180 and min must be strictly less than
                // max; equal or reversed limits freeze the axis.
                if (xLockMin < xLockMax)
                {
                    localX = FindNextLockedStep(oldX, localX, xLockMin, xLockMax);
                }
                else //case if min and max on x lock are the same.  Do nothing, just keep current angle
                {
                    localX = oldX;
                }
            }
            else
            {
                localX = FindNextUnlockedStep(oldX, localX);
            }

            //check y step
            if (lockYRange)
            {
                if (yLockMin < yLockMax)
                {
                    // oldEul.y normalized equals oldY; localY is already normalized, so
                    // normalizing again changes nothing.
                    localY = FindNextLockedStep(NormalizeAngle(oldEul.y), NormalizeAngle(localY), yLockMin, yLockMax);
                }
                else //case if min and max on y lock are the same.  Do nothing, just keep current angle
                {
                    localY = oldY;
                }
            }
            else
            {
                localY = FindNextUnlockedStep(oldY, localY);
            }

            //check z step
            if (lockZRange)
            {
                if (zLockMin < zLockMax)
                {
                    localZ = FindNextLockedStep(NormalizeAngle(oldEul.z), NormalizeAngle(localZ), zLockMin, zLockMax);
                }
                else //case if min and max on z lock are the same.  Do nothing, just keep current angle
                {
                    localZ = oldZ;
                }
            }
            else
            {
                localZ = FindNextUnlockedStep(oldZ, localZ);
            }

            ///now we can finally adjust the actual transform
            transform.localEulerAngles = new Vector3(localX, localY, localZ);


            //swivel audio
            if (turnSoundSource != null)
            {
                //degrees turned this frame, per second
                float rotationSpeed = Quaternion.Angle(transform.localRotation, Quaternion.Euler(oldEul.x, oldEul.y, oldEul.z)) / Time.deltaTime;
                // Separate start and stop thresholds give hysteresis; with activation above
                // deactivation the sound does not toggle every frame near one value.
                if (turnSoundSource.isPlaying)
                {
                    if (rotationSpeed <= deactivationThreshold)
                    {
                        turnSoundSource.Stop();
                    }
                }
                else
                {
                    if (rotationSpeed >= activationThreshold)
                    {
                        turnSoundSource.Play();
                    }
                }
            }
            
            
        }
        else if (turnSoundSource != null)
        {
            turnSoundSource.Stop();
        }

    }

    public void UnlockSwivel()
    {
        Locked = false;
    }

    public void LockSwivel()
    {
        Locked = true;
    }

    /// <summary>
    /// Both angles are first pulled into min..max, then the current one moves toward the target by
    /// at most lookSpeed times deltaTime without overshooting. Example: current 10, target 40,
    /// speed 360 at 60 fps steps to 16.
    /// </summary>
    private float FindNextLockedStep(float currentangle, float targetAngle, float min, float max)
    {
        float finalAngle = targetAngle;
        currentangle = FindClosestAngleInRange(currentangle, min, max);
        finalAngle = FindClosestAngleInRange(targetAngle, min, max);
        float currentAngleStep = finalAngle;

        // Linear comparison is used here, not DeltaAngle, since the range never wraps past plus or
        // minus 180.
        if (currentangle > finalAngle)
        {
            currentAngleStep = currentangle - (Time.deltaTime * lookSpeed);
            if (currentAngleStep < finalAngle)
            {
                currentAngleStep = finalAngle;
            }
        }
        else if (currentangle < finalAngle)
        {
            currentAngleStep = currentangle + (Time.deltaTime * lookSpeed);
            if (currentAngleStep > finalAngle)
            {
                currentAngleStep = finalAngle;
            }
        }

        return currentAngleStep;
    }

    /// <summary>
    /// Steps along the shortest arc, so going from 170 to -170 moves up through 180 rather than
    /// back through 0.
    /// </summary>
    private float FindNextUnlockedStep(float currentangle, float targetangle)
    {
        float stepAngle = Time.deltaTime * lookSpeed;
        float angleDiff = Mathf.DeltaAngle(currentangle, targetangle);
        /*case if we are less than one step's angle away from target on current rotation, just return the target angle.
        This is to work with the fact that currentAngle is a quaternion version of euler angles between -180 and 180
        which was causing issues in some rare cases where both currentangle and targetangle were at 180 degrees*/
        if (Mathf.Abs(angleDiff) < stepAngle)
        {
            return targetangle;
        }
        if (angleDiff < 0)
        {
            return currentangle - stepAngle;
        }
        else
        {
            return currentangle + stepAngle;
        }

    }

    /// <summary>
    /// An out-of-range angle snaps to whichever limit is nearer by wrapped distance; an exact tie
    /// returns max.
    /// </summary>
    private float FindClosestAngleInRange(float original, float min, float max)
    {
        if (original < min || original > max) //outside of range, we need to determine closest in range
        {
            deltaMin = Mathf.Abs(Mathf.DeltaAngle(original, min));
            deltaMax = Mathf.Abs(Mathf.DeltaAngle(original, max));

            if (deltaMin < deltaMax)
                return min;
            else
                return max;
        }
        else //inside of range, so return original angle to keep it as is
        {
            return original;
        }
    }

    /// <summary>
    /// Wraps any angle into -180 inclusive to 180 exclusive. Example: 270 gives -90, 180 gives
    /// -180.
    /// </summary>
    private float NormalizeAngle(float angle)
    {
        float revolution = MAX_BOUNDS - MIN_BOUNDS;
        return angle - MIN_BOUNDS - Mathf.Floor((angle - MIN_BOUNDS) / revolution) * revolution + MIN_BOUNDS;
        
    }


}
