using UnityEngine;

/// <summary>
/// Root of a 3D hole's course asset; Course holds the hole's meshes (green, fringe, fairway ...).
/// </summary>
public class IVGame3DCourse : MonoBehaviour
{
    [SerializeField] private GameObject _course;

    public GameObject Course => _course;
}
