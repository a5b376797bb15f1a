using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shot path on the player's ball: computes the flight from IVGameData.ShotData, wind and lie
/// (a ballistic flight with drag and spin lift, then bounces and a roll by the ground's surface),
/// raises Shot and ShotSimulated, moves the ball one position per fixed step so the cup triggers
/// see it, fills ShotResult and the player's BallFieldInfo, then raises OB or Hazard, BallStop and
/// ShotDone.
/// </summary>
public class IVShot : MonoBehaviour
{
    #region Constants
    private const float GRAVITY = 9.81f;
    private const float AIR_DENSITY = 1.225f;
    private const float BALL_MASS = 0.04593f;
    private const float DRAG_COEFFICIENT = 0.25f;
    private const float MAX_LIFT_COEFFICIENT = 0.3f;
    /// <summary>Seconds for the spin to fall to 1/e.</summary>
    private const float SPIN_DECAY_TIME = 20f;
    private const float MAX_FLIGHT_TIME = 20f;
    private const float MAX_ROLL_TIME = 30f;
    /// <summary>Below this upward speed after a bounce the ball rolls.</summary>
    private const float MIN_BOUNCE_SPEED = 1.0f;
    private const float STOP_SPEED = 0.02f;
    private const float CUP_RADIUS = 0.054f;
    private const float CUP_DEPTH = 0.1f;
    /// <summary>Same limit as the cup trigger: a faster ball rolls over the cup.</summary>
    private const float CUP_CAPTURE_SPEED = 1.8f;
    /// <summary>Ball speed of a stimpmeter release (m/s).</summary>
    private const float STIMP_RELEASE_SPEED = 1.83f;
    #endregion

    /// <summary>When on, the player's level adds ball speed (more for lower levels).</summary>
    public bool useLevelBonus = true;
    /// <summary>When on, a shot from rough or bunker loses ball speed.</summary>
    public bool useShotPanelty = true;

    public bool IsShooting { get; private set; }
    /// <summary>The scene's shot camera (given by IVPlayerInfoSO.Init).</summary>
    public Camera ShotCamera { get; set; }

    private Rigidbody _rigidbody;
    private bool _holeIn;

    private class Flight
    {
        public readonly List<Vector3> positions = new List<Vector3>();
        public readonly List<Vector3> velocities = new List<Vector3>();
        public Vector3 apex;
        public Vector3 carry;
        public bool carrySet;
    }

    #region MonoBehaviour
    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
        IVGameEvent.AddListener(IVGameEventEnum.HoleIn, OnHoleIn);
    }

    private void OnDestroy()
    {
        IVGameEvent.RemoveListener(IVGameEventEnum.HoleIn, OnHoleIn);
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Shoots the current shot data from where the ball lies; ignored while a shot is in flight or
    /// when the ball is hidden.
    /// </summary>
    public void Shot()
    {
        if (IsShooting || !gameObject.activeInHierarchy)
            return;
        StartCoroutine(ShotCoroutine());
    }
    #endregion

    #region Private Methods
    private void OnHoleIn()
    {
        if (IsShooting)
            _holeIn = true;
    }

    private IEnumerator ShotCoroutine()
    {
        IsShooting = true;
        _holeIn = false;
        var player = IVGameData.CurrentPlayer;

        // The ball rests on the ground it lies on.
        Vector3 start = transform.position;
        if (IVUtil.GetFieldHeight(start, out float ground) && Mathf.Abs(start.y - IVGlobalConstants.IV_BALL_RADIUS - ground) < 0.5f)
            start.y = ground + IVGlobalConstants.IV_BALL_RADIUS;
        Flight flight = Simulate(start, player);
        Vector3 simulatedStop = flight.positions[flight.positions.Count - 1];

        IVGameEvent.RaiseEvent(IVGameEventEnum.Shot);

        FillResult(IVGameData.SimulationResult, start, flight.apex, flight.carry, simulatedStop, flight.positions);
        IVGameEvent.RaiseEvent(IVGameEventEnum.ShotSimulated);

        var played = new List<Vector3>();
        for (int i = 0; i < flight.positions.Count; i++)
        {
            transform.position = flight.positions[i];
            if (_rigidbody != null)
                _rigidbody.velocity = flight.velocities[i];
            played.Add(flight.positions[i]);
            yield return IVYieldInstructionCache.WaitForFixedUpdate;

            // The ball is in the cup: the cup holds it where it is.
            if (_holeIn)
                break;
        }
        if (_rigidbody != null)
            _rigidbody.velocity = Vector3.zero;

        Vector3 stop = transform.position;
        FillResult(IVGameData.ShotResult, start, flight.apex, flight.carry, stop, played);

        var fieldInfo = new IVBallFieldInfo(IVFieldChecker.GetFieldMask(stop));
        if (player != null)
            player.BallFieldInfo = fieldInfo;

        if (!_holeIn && fieldInfo.IsOB)
            IVGameEvent.RaiseEvent(IVGameEventEnum.OB);
        else if (!_holeIn && fieldInfo.IsHazard)
            IVGameEvent.RaiseEvent(IVGameEventEnum.Hazard);

        IVGameEvent.RaiseEvent(IVGameEventEnum.BallStop);

        // Two fixed steps with the ball at rest, so the cup's concede trigger (on from BallStop)
        // sees it before the shot is done.
        yield return IVYieldInstructionCache.WaitForFixedUpdate;
        yield return IVYieldInstructionCache.WaitForFixedUpdate;

        IsShooting = false;
        IVGameEvent.RaiseEvent(IVGameEventEnum.ShotDone);
    }

    private static void FillResult(IVShotResult result, Vector3 start, Vector3 apex, Vector3 carry, Vector3 stop, List<Vector3> positions)
    {
        result.StartPosition = start;
        result.TargetPosition = IVGameData.TargetPosition;
        result.ApexPosition = apex;
        result.CarryPosition = carry;
        result.StopPosition = stop;
        result.SideError = SideOf(start, IVGameData.TargetPosition, stop);
        result.BallPostions.Clear();
        result.BallPostions.AddRange(positions);
    }

    /// <summary>
    /// Signed distance (XZ) of point from the line start to target; + is right of it.
    /// </summary>
    private static float SideOf(Vector3 start, Vector3 target, Vector3 point)
    {
        float lineX = target.x - start.x;
        float lineZ = target.z - start.z;
        float length = Mathf.Sqrt(lineX * lineX + lineZ * lineZ);
        if (length < 0.01f)
            return 0;
        // Right of forward (x, z) is (z, -x) in the ground plane.
        return ((point.x - start.x) * lineZ - (point.z - start.z) * lineX) / length;
    }

    private Flight Simulate(Vector3 start, IVPlayerInfoSO player)
    {
        var shotData = IVGameData.ShotData;
        float dt = Time.fixedDeltaTime;
        float radius = IVGlobalConstants.IV_BALL_RADIUS;
        float airFactor = 0.5f * AIR_DENSITY * Mathf.PI * radius * radius / BALL_MASS;

        var startMask = IVFieldChecker.GetFieldMask(start);
        float speed = shotData.Speed * SpeedFactor(player, startMask);

        // The aim is the ball-to-target yaw turned by the player's rotation; the shot's direction
        // is taken from there, + to the right.
        var toTarget = IVGameData.TargetPosition - start;
        float aimYaw = (toTarget.x * toTarget.x + toTarget.z * toTarget.z) > 0.0001f
            ? Mathf.Atan2(toTarget.x, toTarget.z) * Mathf.Rad2Deg
            : transform.eulerAngles.y;
        float yaw = (aimYaw + IVGameData.RotateDirection + shotData.Direction) * Mathf.Deg2Rad;
        float launch = shotData.Angle * Mathf.Deg2Rad;
        float spinAxis = shotData.SpinAxis * Mathf.Deg2Rad;
        float spin = shotData.SpinRate * 2 * Mathf.PI / 60f;

        var forward = new Vector3(Mathf.Sin(yaw), 0, Mathf.Cos(yaw));
        var right = new Vector3(Mathf.Cos(yaw), 0, -Mathf.Sin(yaw));
        float windYaw = IVGameData.WindDirection * Mathf.Deg2Rad;
        var wind = new Vector3(Mathf.Sin(windYaw), 0, Mathf.Cos(windYaw)) * IVGameData.WindSpeed;

        var flight = new Flight();
        var pos = start;
        var vel = forward * (speed * Mathf.Cos(launch)) + Vector3.up * (speed * Mathf.Sin(launch));
        float ground = GroundHeight(pos, start.y - radius, out var mask);
        flight.apex = pos;

        // Flight and bounces.
        bool rolling = false;
        for (float t = 0; t < MAX_FLIGHT_TIME; t += dt)
        {
            var air = vel - wind;
            float airSpeed = air.magnitude;
            var acceleration = Vector3.down * GRAVITY;
            if (airSpeed > 0.01f)
            {
                var airDir = air / airSpeed;
                acceleration += air * (-airFactor * DRAG_COEFFICIENT * airSpeed);

                float lift = Mathf.Min(MAX_LIFT_COEFFICIENT, 1.5f * radius * spin / airSpeed);
                var liftUp = Orthogonal(Vector3.up, airDir);
                var liftSide = Orthogonal(right, airDir);
                var liftDir = liftUp * Mathf.Cos(spinAxis) + liftSide * Mathf.Sin(spinAxis);
                acceleration += liftDir * (airFactor * lift * airSpeed * airSpeed);
            }
            vel += acceleration * dt;
            pos += vel * dt;
            spin *= 1 - dt / SPIN_DECAY_TIME;

            ground = GroundHeight(pos, ground, out mask);
            if (pos.y > flight.apex.y)
                flight.apex = pos;

            if (pos.y - radius <= ground && vel.y <= 0)
            {
                pos.y = ground + radius;
                if (!flight.carrySet)
                {
                    flight.carry = pos;
                    flight.carrySet = true;
                }
                if (mask == IVFieldChecker.MaskType.MT_HAZARD || mask == IVFieldChecker.MaskType.MT_OB || mask == IVFieldChecker.MaskType.MT_NONE)
                {
                    Add(flight, pos, Vector3.zero);
                    return flight;
                }

                // A soft touch-down (a putt, a low runner) keeps its ground speed.
                // Backspin checks the ball: up to half the ground speed more is lost at 8000 rpm.
                SurfaceBounce(mask, out float restitution, out float keep);
                keep *= 1 - 0.5f * Mathf.Min(1, spin * 60 / (2 * Mathf.PI) / 8000f);
                if (-vel.y < MIN_BOUNCE_SPEED)
                    keep = 1;
                vel = new Vector3(vel.x * keep, -vel.y * restitution, vel.z * keep);
                spin *= keep;
                if (vel.y < MIN_BOUNCE_SPEED)
                {
                    vel.y = 0;
                    Add(flight, pos, vel);
                    rolling = true;
                    break;
                }
            }
            Add(flight, pos, vel);
        }
        if (!flight.carrySet)
        {
            flight.carry = pos;
            flight.carrySet = true;
        }
        if (!rolling)
            return flight;

        // Roll along the ground until the surface stops the ball or it drops into the cup.
        var cup = IVGameData.HolecupPosition;
        var rollSpeed = Mathf.Sqrt(vel.x * vel.x + vel.z * vel.z);
        var rollDir = rollSpeed > 0 ? new Vector3(vel.x, 0, vel.z) / rollSpeed : forward;
        for (float t = 0; t < MAX_ROLL_TIME && rollSpeed > STOP_SPEED; t += dt)
        {
            float nextSpeed = Mathf.Max(0, rollSpeed - RollDeceleration(mask) * dt);
            var prev = pos;
            pos += rollDir * ((rollSpeed + nextSpeed) / 2 * dt);
            rollSpeed = nextSpeed;

            if (rollSpeed < CUP_CAPTURE_SPEED && Mathf.Abs(pos.y - radius - cup.y) < 0.5f && SegmentDistanceXZ(prev, pos, cup) < CUP_RADIUS)
            {
                DropIntoCup(flight, pos, cup, rollSpeed, dt);
                return flight;
            }

            ground = GroundHeight(pos, ground, out mask);
            pos.y = ground + radius;
            Add(flight, pos, rollDir * rollSpeed);
            if (mask == IVFieldChecker.MaskType.MT_HAZARD || mask == IVFieldChecker.MaskType.MT_OB || mask == IVFieldChecker.MaskType.MT_NONE)
                break;
        }
        flight.velocities[flight.velocities.Count - 1] = Vector3.zero;
        return flight;
    }

    /// <summary>
    /// The ball goes to the cup's centre and down to its bottom, at its rolling speed.
    /// </summary>
    private static void DropIntoCup(Flight flight, Vector3 from, Vector3 cup, float speed, float dt)
    {
        float radius = IVGlobalConstants.IV_BALL_RADIUS;
        var mouth = new Vector3(cup.x, cup.y + radius, cup.z);
        var bottom = new Vector3(cup.x, cup.y - CUP_DEPTH + radius, cup.z);
        float step = Mathf.Max(speed, 0.3f) * dt;

        var pos = from;
        foreach (var target in new[] { mouth, bottom })
        {
            while (Vector3.Distance(pos, target) > step)
            {
                var dir = (target - pos).normalized;
                pos += dir * step;
                Add(flight, pos, dir * (step / dt));
            }
            pos = target;
            Add(flight, pos, Vector3.zero);
        }
    }

    private static void Add(Flight flight, Vector3 position, Vector3 velocity)
    {
        flight.positions.Add(position);
        flight.velocities.Add(velocity);
    }

    /// <summary>
    /// Ground height and surface under pos; off the ground the last height carries on.
    /// </summary>
    private static float GroundHeight(Vector3 pos, float lastHeight, out IVFieldChecker.MaskType mask)
    {
        float height = lastHeight;
        mask = IVFieldChecker.GetFieldMask(pos, h => height = h);
        return height;
    }

    private static Vector3 Orthogonal(Vector3 v, Vector3 unit)
    {
        var o = v - unit * Vector3.Dot(v, unit);
        return o.sqrMagnitude > 0.000001f ? o.normalized : Vector3.zero;
    }

    private static float SegmentDistanceXZ(Vector3 a, Vector3 b, Vector3 point)
    {
        float abX = b.x - a.x, abZ = b.z - a.z;
        float apX = point.x - a.x, apZ = point.z - a.z;
        float lengthSq = abX * abX + abZ * abZ;
        float t = lengthSq > 0 ? Mathf.Clamp((apX * abX + apZ * abZ) / lengthSq, 0, 1) : 0;
        float dx = apX - abX * t, dz = apZ - abZ * t;
        return Mathf.Sqrt(dx * dx + dz * dz);
    }

    /// <summary>
    /// Level bonus (Beginner +6%, Amateur +3%, Pro none) and lie penalty (rough -10%, bunker -20%;
    /// not for a tee shot) on the ball speed.
    /// </summary>
    private float SpeedFactor(IVPlayerInfoSO player, IVFieldChecker.MaskType lie)
    {
        float factor = 1;
        if (useLevelBonus && player != null)
            factor *= 1 + 0.03f * ((int)LevelOption.Pro - (int)player.level);

        if (useShotPanelty && (player == null || !player.isTeeShot))
        {
            if (lie == IVFieldChecker.MaskType.MT_ROUGH)
                factor *= 0.9f;
            else if (lie == IVFieldChecker.MaskType.MT_BUNKER)
                factor *= 0.8f;
        }
        return factor;
    }

    /// <summary>
    /// Share of the upward speed a bounce gives back and of the ground speed it keeps.
    /// </summary>
    private static void SurfaceBounce(IVFieldChecker.MaskType mask, out float restitution, out float keep)
    {
        switch (mask)
        {
            case IVFieldChecker.MaskType.MT_GREEN: restitution = 0.25f; keep = 0.6f; break;
            case IVFieldChecker.MaskType.MT_EDGE: restitution = 0.3f; keep = 0.6f; break;
            case IVFieldChecker.MaskType.MT_ROUGH: restitution = 0.2f; keep = 0.4f; break;
            case IVFieldChecker.MaskType.MT_BUNKER: restitution = 0.05f; keep = 0.2f; break;
            default: restitution = 0.35f; keep = 0.6f; break;
        }
    }

    /// <summary>
    /// Rolling slow-down (m/s²): the green's from its stimp reading (a 1.83 m/s ball rolls the stimp
    /// in feet), the others slower to faster.
    /// </summary>
    private static float RollDeceleration(IVFieldChecker.MaskType mask)
    {
        float green = STIMP_RELEASE_SPEED * STIMP_RELEASE_SPEED / (2 * IVUtil.FeetToMeter(IVUtil.GetStimpValue()));
        switch (mask)
        {
            case IVFieldChecker.MaskType.MT_GREEN: return green;
            case IVFieldChecker.MaskType.MT_EDGE: return green * 2;
            case IVFieldChecker.MaskType.MT_ROUGH: return 6f;
            case IVFieldChecker.MaskType.MT_BUNKER: return 12f;
            default: return 3f;
        }
    }
    #endregion
}
