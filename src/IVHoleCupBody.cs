/*
 * Sizes and places a sprite above the holecup when the scene is initialized. It grows with the
 * distance from the ball's start and turns toward the shot camera. After placement, the sprite's
 * top and bottom are projected into the camera viewport, and the height is cut back once so the
 * sprite sits below three quarters of the screen height.
 */
using UnityEngine;

public class IVHoleCupBody : MonoBehaviour
{
    [SerializeField] private Canvas _UICanvas;
    [SerializeField] private Camera _shotCam;

    private SpriteRenderer _bodyRenderer;
    private MeshRenderer _stickRenderer;

    #region MonoBehaviour
    private void Awake()
    {
        _bodyRenderer = GetComponent<SpriteRenderer>();
        IVGameEvent.AddListener(IVGameEventEnum.InitializedScene, OnInitializedScene);
    }

    private void OnDestroy()
    {
        IVGameEvent.RemoveListener(IVGameEventEnum.InitializedScene, OnInitializedScene);
    }
    #endregion

    #region Private Methods
    private void OnInitializedScene()
    {
        // Without a shot camera, the sprite is left as it is.
        if (!_shotCam)
        {
            return;
        }

        float dist = IVUtil.DistanceXZ(IVGameData.BallStartPosition, IVGameData.HolecupPosition);
        // Example: a 40 unit shot gives height 40 / 20 = 2 and width 40 * 1.5 / 15 = 4, raised
        // 2.05 + 2 / 1.3 ≈ 3.59 above the cup; at 5 or less the width stays 0.5.
        float adjustedHeight = dist / 20.0f;

        float width = 0.5f;

        if(dist <= 5f)
        {
            width = 0.5f;
        }
        else
        {
            width = (dist * 1.5f) / 15;
        }

        transform.localScale = new Vector3(width, adjustedHeight, transform.localScale.z);
        transform.position = new Vector3(IVGameData.HolecupPosition.x,
                                        IVGameData.HolecupPosition.y + 2.05f + (adjustedHeight / 1.3f),
                                        IVGameData.HolecupPosition.z);
        transform.LookAt(_shotCam.transform.position);
        // Keeps only the yaw, so the sprite faces the camera without tilting.
        transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, 0);
        Vector3 meshTop = new Vector3(_bodyRenderer.bounds.center.x, _bodyRenderer.bounds.max.y, _bodyRenderer.bounds.center.z);
        Vector2 viewportMeshTop = _shotCam.WorldToViewportPoint(meshTop);
        
        Vector3 meshBottom = new Vector3(_bodyRenderer.bounds.center.x, _bodyRenderer.bounds.min.y, _bodyRenderer.bounds.center.z);
        Vector2 viewportMeshBottom = _shotCam.WorldToViewportPoint(meshBottom);
        
        // Example: a bottom at 0.6 and a top at 0.9 give y75 = 0.15 / 0.3 = 0.5, which halves the
        // height; a sprite whose bottom is already at or above 0.75 shrinks to a tenth.
        if (viewportMeshTop.y > 0.75f && viewportMeshBottom.y < 0.75f)
        {
            float viewportHeight = viewportMeshTop.y - viewportMeshBottom.y;
            float y75 = (0.75f - viewportMeshBottom.y) / viewportHeight;
            
            adjustedHeight *= y75;
            transform.localScale = new Vector3(width, adjustedHeight, transform.localScale.z);
            transform.position = new Vector3(IVGameData.HolecupPosition.x,
                                            IVGameData.HolecupPosition.y + 2.05f + (adjustedHeight / 1.3f),
                                            IVGameData.HolecupPosition.z);
        }
        else if(viewportMeshBottom.y >= 0.75f)
        {
            adjustedHeight *= 0.1f;
            transform.localScale = new Vector3(width, adjustedHeight, transform.localScale.z);
            transform.position = new Vector3(IVGameData.HolecupPosition.x,
                                            IVGameData.HolecupPosition.y + 2.05f + (adjustedHeight / 1.3f),
                                            IVGameData.HolecupPosition.z);
        }
    }
    #endregion
}
