using System.Collections;
using UnityEngine;

/// <summary>
/// Shows a 360 image on a sphere around the camera and turns the camera within it.
/// </summary>
public class IV360Controller : MonoBehaviour
{
    private const string TEXTURE_PROPERTY = "_MainTex";

    [SerializeField] private Renderer _sphere;
    [SerializeField] private Camera _camera;
    [SerializeField] private float _rotateSeconds = 0.2f;

    #region Public Methods
    /// <summary>
    /// Loads the image from the map CDN, puts the sphere and the camera at center and turns the
    /// camera to direction (degrees of yaw).
    /// </summary>
    public IEnumerator SetupImage(string url, Vector3 center, int direction)
    {
        Texture2D texture = null;
        if (string.IsNullOrEmpty(url))
        {
            Debug.LogError($"No 360 image at {center}");
        }
        else
        {
            yield return StartCoroutine(IVCubemapController.LoadRemoteTexture(url, result => texture = result));
        }

        if (texture != null)
        {
            _sphere.material.SetTexture(TEXTURE_PROPERTY, texture);
        }
        _sphere.transform.position = center;
        _sphere.gameObject.SetActive(true);

        _camera.transform.position = center;
        SetYaw(_camera, direction);
    }

    /// <summary>
    /// Turns the camera to direction the short way round over a moment.
    /// </summary>
    public IEnumerator Rotate(int direction)
    {
        float start = _camera.transform.eulerAngles.y;
        float delta = Mathf.Repeat(direction - start + 180f, 360f) - 180f;
        float time = 0;
        while (time < _rotateSeconds)
        {
            time += Time.deltaTime;
            SetYaw(_camera, start + delta * Mathf.Clamp(time / _rotateSeconds, 0f, 1f));
            yield return null;
        }
        SetYaw(_camera, direction);
    }

    public void Hide()
    {
        _sphere.gameObject.SetActive(false);
    }
    #endregion

    #region Public Static Methods
    /// <summary>
    /// Places the 3D shot camera behind the ball (IVGameData.BallStartPosition) toward direction
    /// degrees of yaw, looking at the ball.
    /// </summary>
    public static void Set360CameraPos(Camera camera, int direction)
    {
        SetYaw(camera, direction);
        IVCameraWorkUtil.CameraViewLook(camera, IVGameData.BallStartPosition, 0, 0.3f, 1);
    }
    #endregion

    #region Private Methods
    private static void SetYaw(Camera camera, float yaw)
    {
        camera.transform.eulerAngles = new Vector3(camera.transform.eulerAngles.x, yaw, 0f);
    }
    #endregion
}
