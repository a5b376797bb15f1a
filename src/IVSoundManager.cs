using UnityEngine;

/// <summary>
/// Plays the game's notice sounds: the clip "Sounds/<name>" from Resources through one audio
/// source kept across scenes. Each name played is logged ("Sound: <name>"); a missing clip is only
/// logged.
/// </summary>
public static class IVSoundManager
{
    private static AudioSource _audioSource;

    #region Public Methods
    public static void PlayHoleIn() => Play("HoleIn");

    public static void PlayPerfect() => Play("Perfect");

    public static void PlayGood() => Play("Good");

    public static void PlayShotReady() => Play("ShotReady");

    public static void PlayStickBallReady() => Play("StickBallReady");

    /// <summary>
    /// The clip is named after the score notice, e.g. "DOUBLE PAR" plays "Score_DOUBLE_PAR".
    /// </summary>
    public static void PlayScoreSound(string notice) => Play("Score_" + notice.Replace(' ', '_'));
    #endregion

    #region Private Methods
    private static void Play(string clipName)
    {
        Debug.Log($"Sound: {clipName}");

        var clip = Resources.Load<AudioClip>($"Sounds/{clipName}");
        if (clip == null)
            return;

        if (_audioSource == null)
        {
            var go = new GameObject(nameof(IVSoundManager));
            Object.DontDestroyOnLoad(go);
            _audioSource = go.AddComponent<AudioSource>();
        }
        _audioSource.PlayOneShot(clip);
    }
    #endregion
}
