/*
 * Turns this object each LateUpdate to face a camera, which defaults to Camera.main, in the way
 * chosen by targetForward and type. It can also place the object at an offset from its parent
 * along camera-aligned axes. The camera's up, forward and position are cached in static fields
 * that are refreshed at most once per frame and shared by every instance. Within one frame, all
 * instances therefore read the values taken from the camera transform of whichever instance ran
 * cache first. clearCache forces a refresh on the next call.
 */
using UnityEngine;

public class TransformBillboardable : MonoBehaviour
{
    public bool billboardEnable = true;

    /// <summary>
    /// Start copies this camera's transform into cachedCameraTransform, and the cached vectors come
    /// from that transform.
    /// </summary>
    private Camera _targetCamera;

    public Camera targetCamera
    {
        get
        {
            return _targetCamera;
        }
        set
        {
            _targetCamera = value;
        }
    }

    /// <summary>
    /// Facing follows either the camera's forward axis or the line from the camera to this object.
    /// </summary>
    public enum ForwardTarget
    {
        VIEW_Z_AXIS = 0,
        DIRECTION_TO_CAMERA = 1,
    }
    public ForwardTarget targetForward = ForwardTarget.VIEW_Z_AXIS;

	/// <summary>
	/// Each name gives the local axis that is kept and the axis turned toward the camera.
	/// Y_AXIS_UP_Z_AXIS_FORWARD copies the camera's orientation outright.
	/// </summary>
	public enum Type
    {
        Y_AXIS_FIXED_Z_AXIS_FORWARD = 0,
        X_AXIS_FIXED_Z_AXIS_FORWARD = 1,
        Z_AXIS_FIXED_Y_AXIS_FORWARD = 2,
        X_AXIS_FIXED_Y_AXIS_FORWARD = 3,
        Z_AXIS_FIXED_X_AXIS_FORWARD = 4,
        Y_AXIS_FIXED_X_AXIS_FORWARD = 5,

        Y_AXIS_UP_Z_AXIS_FORWARD = 10,
    }
    public Type type = Type.Y_AXIS_FIXED_Z_AXIS_FORWARD;

    /// <summary>
    /// By default the facing axis is -cameraDirection, pointing back at the camera; reverse points
    /// it along the view instead.
    /// </summary>
    public bool reverse = false;

    public bool cameraOffsetEnable = false;
    public Vector3 cameraOffsetPosition = Vector3.zero;

    private Transform cachedMyTransform = null;
    private Transform cachedCameraTransform = null;
    private static Vector3 cachedCameraUp = Vector3.zero;
    private static Vector3 cachedCameraForward = Vector3.zero;
    private static Vector3 cachedCameraPosition = Vector3.zero;
    /// <summary>
    /// Time.frameCount starts at 0, so -1 never matches and forces a refresh.
    /// </summary>
    private static int lastFrameCount = -1;

    public void clearCache()
    {
        lastFrameCount = -1;
    }

    void Awake()
    {
        cachedMyTransform = transform;
    }

	// Use this for initialization
	void Start () {
        if (targetCamera == null)
        {
            targetCamera = Camera.main;
        }
        if (targetCamera)
        {
            cachedCameraTransform = targetCamera.transform;
        }
	}

    void LateUpdate()
    {
        Excute();
    }

    private void cache()
    {
        // Only the first instance to run in a frame reads the camera; the rest reuse its values.
        if (lastFrameCount != Time.frameCount)
        {
            cachedCameraUp = cachedCameraTransform.up;
            cachedCameraForward = cachedCameraTransform.forward;
            cachedCameraPosition = cachedCameraTransform.position;
            lastFrameCount = Time.frameCount;
        }
    }

    [ContextMenu("Excute")]
    public void Excute()
    {
        if (targetCamera == null)
        {
            return;
        }

        cache();

        if (billboardEnable)
        {
            Vector3 cameraUp;
            Vector3 cameraDirection;
            switch (targetForward)
            {
                case ForwardTarget.VIEW_Z_AXIS:
                    cameraUp = cachedCameraUp;
                    cameraDirection = cachedCameraForward;
                    break;
                case ForwardTarget.DIRECTION_TO_CAMERA:
                    cameraUp = cachedCameraUp;
                    // The result is zero if the object sits exactly at the camera position.
                    cameraDirection = Vector3.Normalize(cachedMyTransform.position - cachedCameraPosition);
                    break;
                default:
                    return;
            }

            Vector3 axis1;

			switch(type)
			{
			    case Type.Y_AXIS_UP_Z_AXIS_FORWARD:
				{
					Vector3 axisY = cameraUp;
					Vector3 axisZ = (reverse) ? cameraDirection : -cameraDirection;
					cachedMyTransform.rotation = Quaternion.LookRotation(axisZ, axisY);

					break;
				}
				case Type.Y_AXIS_FIXED_Z_AXIS_FORWARD:
				{
					// Own up is kept. Crossing it with the facing direction gives a right axis,
					// and crossing back gives a forward axis perpendicular to up. This becomes
					// degenerate when the camera direction is parallel to up.
					Vector3 axisY = cachedMyTransform.up;
					Vector3 axisZ = (reverse) ? cameraDirection : -cameraDirection;
					axis1 = Vector3.Normalize(Vector3.Cross(axisY, axisZ));
					axisZ = Vector3.Cross(axis1, axisY);
					cachedMyTransform.rotation = Quaternion.LookRotation(axisZ, axisY);

					break;
				}
				case Type.X_AXIS_FIXED_Z_AXIS_FORWARD:
				{
					Vector3 axisX = cachedMyTransform.right;
					Vector3 axisZ = (reverse) ? cameraDirection : -cameraDirection;
					Vector3 axisY = Vector3.Normalize(Vector3.Cross(axisZ, axisX));
					axisZ = Vector3.Cross(axisX, axisY);
					cachedMyTransform.rotation = Quaternion.LookRotation(axisZ, axisY);

					break;
				}
				case Type.Z_AXIS_FIXED_Y_AXIS_FORWARD:
				{
					// Own forward is kept, and Y is re-derived perpendicular to it so that it
					// leans toward the camera.
					Vector3 axisZ = cachedMyTransform.forward;
					Vector3 axisY = (reverse) ? cameraDirection : -cameraDirection;
					axis1 = Vector3.Normalize(Vector3.Cross(axisY, axisZ));
					axisY = Vector3.Cross(axisZ, axis1);
					cachedMyTransform.rotation = Quaternion.LookRotation(axisZ, axisY);

					break;
				}
				case Type.X_AXIS_FIXED_Y_AXIS_FORWARD:
				{
					Vector3 axisX = cachedMyTransform.right;
					Vector3 axisY = (reverse) ? cameraDirection : -cameraDirection;
					Vector3 axisZ = Vector3.Normalize(Vector3.Cross(axisX, axisY));
					axisY = Vector3.Cross(axisZ, axisX);
					cachedMyTransform.rotation = Quaternion.LookRotation(axisZ, axisY);

					break;
				}
				case Type.Z_AXIS_FIXED_X_AXIS_FORWARD:
				{
					Vector3 axisZ = cachedMyTransform.forward;
					Vector3 axisX = (reverse) ? cameraDirection : -cameraDirection;
					Vector3 axisY = Vector3.Normalize(Vector3.Cross(axisZ, axisX));
					// LookRotation keeps Z exactly and uses Y only as an up hint, so X ends up
					// perpendicular to Z rather than exactly on the camera direction.
					cachedMyTransform.rotation = Quaternion.LookRotation(axisZ, axisY);

					break;
				}
				case Type.Y_AXIS_FIXED_X_AXIS_FORWARD:
				{
					Vector3 axisY = cachedMyTransform.up;
					Vector3 axisX = (reverse) ? cameraDirection : -cameraDirection;
					Vector3 axisZ = Vector3.Normalize(Vector3.Cross(axisX, axisY));
					cachedMyTransform.rotation = Quaternion.LookRotation(axisZ, axisY);

					break;
				}
				default:
					return;
			}
        }

        // The position becomes parent position + offset expressed in camera right, camera up and
        // toward-camera axes. For example, offset (0,2,0) puts the object 2 units along camera up
        // from the parent. With no parent, the world origin is used. This always uses the
        // direction to the camera, whatever targetForward is.
        if (cameraOffsetEnable)
        {
            Vector3 cameraParentPosition;
            Transform cameraParent = cachedMyTransform.parent;
            if (cameraParent == null)
            {
                cameraParentPosition = Vector3.zero;
            }
            else
            {
                cameraParentPosition = cameraParent.position;
            }

            Vector3 cameraAxisY = cachedCameraUp;
            Vector3 cameraDirection = Vector3.Normalize(cachedMyTransform.position - cachedCameraPosition);
            Vector3 cameraAxisZ = reverse ? cameraDirection : -cameraDirection;
            Vector3 cameraAxisX = Vector3.Normalize(Vector3.Cross(cameraAxisY, cameraAxisZ));

            Vector3 offsetPosition = cameraParentPosition + cameraAxisX * this.cameraOffsetPosition.x + cameraAxisY * this.cameraOffsetPosition.y + cameraAxisZ * this.cameraOffsetPosition.z;
            // The position is written only when it actually changed.
            if (offsetPosition != cachedMyTransform.position)
            {
                cachedMyTransform.position = offsetPosition;
            }
        }
    }
}
