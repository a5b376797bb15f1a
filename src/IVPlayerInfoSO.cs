using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using VELSALIO.Model;

/// <summary>
/// One player slot, shared by the scenes: profile, club, ball and the round's counters.
/// </summary>
[CreateAssetMenu(fileName = "PlayerInfo", menuName = "IV/PlayerInfo")]
public class IVPlayerInfoSO : ScriptableObject
{
    public const int HOLE_COUNT = 18;

    [Header("Profile")]
    public string nickname;
    /// <summary>Emoji sprite name of the profile picture.</summary>
    public string profile;
    public Color color = new Color(1, 1, 1, 1);
    public HandedOption handed;
    public LevelOption level;
    public TeeOption tee = TeeOption.Front;

    [Header("Objects")]
    public GameObject ball;
    public IVShot ivShot;
    public IVClubInfoSO currentClub;

    [Header("Round")]
    public bool isPlaying;
    public bool isTeeShot;
    public bool isPutt;
    public bool holeEnd;
    public int shotCount;
    public int mulligan;
    /// <summary>Strokes against par for the hole.</summary>
    public int score;
    /// <summary>Strokes against par over the holes played.</summary>
    public int totalScore;
    public int totalShotCount;
    /// <summary>Strokes per hole.</summary>
    public int[] scoreArray = new int[HOLE_COUNT];
    public int subTotal9;
    public int subTotal18;
    public int earnPoints;
    public float remainDistance;
    public Vector3 targetPos;
    public Vector3 stopBallPos;
    public Vector3 newHolePos;
    public Vector3 nextImageCenterPos;
    public string nextShotURL;
    public bool nextShotUseCubemap;

    /// <summary>Where the ball lies after the last shot.</summary>
    public IVBallFieldInfo BallFieldInfo { get; set; }

    #region Public Methods
    /// <summary>
    /// Makes sure the player's ball exists in the scene (tag and layer "Ball", kinematic Rigidbody,
    /// SphereCollider of the ball radius, the shot component) and gives the shot the camera.
    /// </summary>
    public void Init(Camera shotCam)
    {
        if (ball == null)
        {
            ball = new GameObject($"{name}_Ball");
        }
        ball.tag = "Ball";
        ball.layer = IVUtil.FindLayerIndex("Ball");

        var body = ball.GetOrAddComponent<Rigidbody>();
        body.isKinematic = true;
        ball.GetOrAddComponent<SphereCollider>().radius = IVGlobalConstants.IV_BALL_RADIUS;

        ivShot = ball.GetOrAddComponent<IVShot>();
        ivShot.ShotCamera = shotCam;
    }

    /// <summary>
    /// The shortest club reaching the distance, else the longest (swing sticks are not chosen).
    /// </summary>
    public void SetClubAuto(float distance)
    {
        // The list runs from the shortest club to the longest.
        IVClubInfoSO choice = null;
        foreach (var club in IVClubInfoManager.Instance.ClubInfos)
        {
            if (club.isSwingStick)
                continue;
            choice = club;
            if (club.targetDistance >= distance)
                break;
        }
        SetClub(choice);
    }

    public void SetClub(IVClubInfoSO club)
    {
        currentClub = club;
        IVGameEvent.RaiseEvent(IVGameEventEnum.ClubChanged);
    }

    /// <summary>
    /// The player's data fields, without the ball, shot or club objects.
    /// </summary>
    public string ToJson()
    {
        var json = new JObject
        {
            ["nickname"] = nickname,
            ["profile"] = profile,
            ["color"] = new JArray(color.r, color.g, color.b, color.a),
            ["handed"] = (int)handed,
            ["level"] = (int)level,
            ["tee"] = (int)tee,
            ["isPlaying"] = isPlaying,
            ["isTeeShot"] = isTeeShot,
            ["isPutt"] = isPutt,
            ["holeEnd"] = holeEnd,
            ["shotCount"] = shotCount,
            ["mulligan"] = mulligan,
            ["score"] = score,
            ["totalScore"] = totalScore,
            ["totalShotCount"] = totalShotCount,
            ["scoreArray"] = new JArray(scoreArray),
            ["subTotal9"] = subTotal9,
            ["subTotal18"] = subTotal18,
            ["earnPoints"] = earnPoints,
            ["remainDistance"] = remainDistance,
            ["targetPos"] = ToJArray(targetPos),
            ["stopBallPos"] = ToJArray(stopBallPos),
            ["newHolePos"] = ToJArray(newHolePos),
            ["nextImageCenterPos"] = ToJArray(nextImageCenterPos),
            ["nextShotURL"] = nextShotURL,
            ["nextShotUseCubemap"] = nextShotUseCubemap,
        };
        return json.ToString(Formatting.None);
    }

    /// <summary>
    /// Reads what ToJson writes; missing values keep theirs, null or empty text changes nothing.
    /// </summary>
    public void FromJson(string text)
    {
        if (string.IsNullOrEmpty(text))
            return;

        var json = JObject.Parse(text);
        nickname = json.Value<string>("nickname") ?? nickname;
        profile = json.Value<string>("profile") ?? profile;
        if (json["color"] is JArray c && c.Count == 4)
            color = new Color((float)c[0], (float)c[1], (float)c[2], (float)c[3]);
        handed = (HandedOption)json.Value<int?>("handed").GetValueOrDefault((int)handed);
        level = (LevelOption)json.Value<int?>("level").GetValueOrDefault((int)level);
        tee = (TeeOption)json.Value<int?>("tee").GetValueOrDefault((int)tee);
        isPlaying = json.Value<bool?>("isPlaying") ?? isPlaying;
        isTeeShot = json.Value<bool?>("isTeeShot") ?? isTeeShot;
        isPutt = json.Value<bool?>("isPutt") ?? isPutt;
        holeEnd = json.Value<bool?>("holeEnd") ?? holeEnd;
        shotCount = json.Value<int?>("shotCount") ?? shotCount;
        mulligan = json.Value<int?>("mulligan") ?? mulligan;
        score = json.Value<int?>("score") ?? score;
        totalScore = json.Value<int?>("totalScore") ?? totalScore;
        totalShotCount = json.Value<int?>("totalShotCount") ?? totalShotCount;
        if (json["scoreArray"] is JArray scores)
        {
            scoreArray = new int[HOLE_COUNT];
            for (int i = 0; i < scores.Count && i < HOLE_COUNT; i++)
                scoreArray[i] = (int)scores[i];
        }
        subTotal9 = json.Value<int?>("subTotal9") ?? subTotal9;
        subTotal18 = json.Value<int?>("subTotal18") ?? subTotal18;
        earnPoints = json.Value<int?>("earnPoints") ?? earnPoints;
        remainDistance = json.Value<float?>("remainDistance") ?? remainDistance;
        targetPos = FromJArray(json["targetPos"], targetPos);
        stopBallPos = FromJArray(json["stopBallPos"], stopBallPos);
        newHolePos = FromJArray(json["newHolePos"], newHolePos);
        nextImageCenterPos = FromJArray(json["nextImageCenterPos"], nextImageCenterPos);
        nextShotURL = json.Value<string>("nextShotURL");
        nextShotUseCubemap = json.Value<bool?>("nextShotUseCubemap") ?? nextShotUseCubemap;
    }

    /// <summary>
    /// The same data fields as the other player asset (not its ball, shot or club).
    /// </summary>
    public void Copy(IVPlayerInfoSO other)
    {
        FromJson(other.ToJson());
        BallFieldInfo = other.BallFieldInfo;
    }

    /// <summary>
    /// Signed-out defaults.
    /// </summary>
    public void Reset()
    {
        SetDefaults("Player");
    }

    /// <summary>
    /// Guest defaults.
    /// </summary>
    public void Guest()
    {
        SetDefaults("Guest");
    }

    public void ToUserProfile(ref UserProfile userProfile)
    {
        if (userProfile == null)
            userProfile = new UserProfile();
        userProfile.nickname = nickname;
        userProfile.emoji = profile;
        userProfile.handed = (int)handed;
        userProfile.level = (int)level;
        userProfile.tee = (int)tee;
    }

    public void FromUserProfile(UserProfile userProfile)
    {
        if (userProfile == null)
            return;
        nickname = userProfile.nickname;
        profile = userProfile.emoji;
        handed = (HandedOption)userProfile.handed;
        level = (LevelOption)userProfile.level;
        tee = (TeeOption)userProfile.tee;
    }

    /// <summary>
    /// Clears the per-hole counters for a new hole.
    /// </summary>
    public void ResetHole()
    {
        isTeeShot = true;
        isPutt = false;
        holeEnd = false;
        shotCount = 0;
        score = 0;
        BallFieldInfo = default;
    }

    /// <summary>
    /// Clears the round's counters for a new round.
    /// </summary>
    public void ResetRound()
    {
        ResetHole();
        mulligan = 0;
        totalScore = 0;
        totalShotCount = 0;
        scoreArray = new int[HOLE_COUNT];
        subTotal9 = 0;
        subTotal18 = 0;
        earnPoints = 0;
    }
    #endregion

    #region Private Methods
    private void SetDefaults(string defaultNickname)
    {
        nickname = defaultNickname;
        profile = string.Empty;
        handed = HandedOption.Right;
        level = LevelOption.Beginner;
        tee = TeeOption.Front;
        currentClub = null;
        isPlaying = false;
        ResetRound();
    }

    private static JArray ToJArray(Vector3 v)
    {
        return new JArray(v.x, v.y, v.z);
    }

    private static Vector3 FromJArray(JToken token, Vector3 fallback)
    {
        if (token is JArray a && a.Count == 3)
            return new Vector3((float)a[0], (float)a[1], (float)a[2]);
        return fallback;
    }
    #endregion
}
