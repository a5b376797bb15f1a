using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Loads the club list once (addressable data "club_infos") and keeps it, shortest club first.
/// </summary>
public class IVClubInfoManager : SingletonMonoBehaviour<IVClubInfoManager>
{
    private const string CLUB_INFOS_KEY = "club_infos";

    private List<IVClubInfoSO> _clubInfos = new List<IVClubInfoSO>();

    public IReadOnlyList<IVClubInfoSO> ClubInfos => _clubInfos;

    #region Public Methods
    /// <summary>
    /// onDone runs once the list is kept; a failed load opens the error popup, whose retry loads
    /// again.
    /// </summary>
    public void GetClubInfosFromAddressable(Action onDone)
    {
        StartCoroutine(IVAddressableManager.Instance.LoadAssetAsync<IList<IVClubInfoSO>>(CLUB_INFOS_KEY, false,
            (IList<IVClubInfoSO> result) =>
            {
                _clubInfos = result.Where(club => club != null).OrderBy(club => club.targetDistance).ToList();
                onDone?.Invoke();
            },
            new IVRetryCallback(() => GetClubInfosFromAddressable(onDone), IVRetryCallback.QuitType.Quit)));
    }
    #endregion
}
