using UnityEngine;

/// <summary>
/// Camera placement helpers shared by the 3D views.
/// </summary>
public static class IVCameraWorkUtil
{
    /// <summary>
    /// Puts the camera distance behind and height above the target along the camera's yaw plus
    /// yawOffset, and looks at the target.
    /// </summary>
    public static void CameraViewLook(Camera camera, Vector3 target, float yawOffset, float height, float distance)
    {
        var transform = camera.transform;
        var yaw = Quaternion.Euler(0f, transform.eulerAngles.y + yawOffset, 0f);
        transform.position = target - yaw * Vector3.forward * distance + Vector3.up * height;
        transform.LookAt(target);
    }
}
