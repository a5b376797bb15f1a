/*
 * Serialized holder for a mask object and line texture; no logic.
 */
using UnityEngine;

public class IVMinimapCaptureDraw : MonoBehaviour
{
    public GameObject maskObject;
    public Texture2D lineTexture;
}
