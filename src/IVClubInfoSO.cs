using UnityEngine;

/// <summary>
/// One club of the club list; the asset's name is the club's name.
/// </summary>
[CreateAssetMenu(fileName = "ClubInfo", menuName = "IV/ClubInfo")]
public class IVClubInfoSO : ScriptableObject
{
    /// <summary>
    /// Kind of club in the club list, e.g. "Driver", "7I", "Putter".
    /// </summary>
    public string type;
    /// <summary>
    /// Metres the club usually carries; the automatic choice takes the shortest club reaching the
    /// distance left.
    /// </summary>
    public float targetDistance;
    public bool isSwingStick;
}
