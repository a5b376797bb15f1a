/*
 * Moves the 3D camera through each ball flight. On ShotSimulated it picks a move (random among
 * Follow, Side and Landing, or the fixed one), works out the ground-level flight direction from
 * the ball's start to its carry point and a landing spot past the carry, and starts flying.
 * LateUpdate then places the camera each frame and aims it at the current player's ball, until
 * BallStop ends the flight.
 */
using UnityEngine;

/// <summary>
/// The flight camera of the 3D scenes: from ShotSimulated until the ball stops it follows the
/// ball with one move, picked at random or fixed.
/// </summary>
public class IVCameraWork3D : MonoBehaviour
{
    public enum CameraFlightMoveType
    {
        /// <summary>Behind the ball, along its flight.</summary>
        Follow,
        /// <summary>Beside the flight line, level with the ball.</summary>
        Side,
        /// <summary>Waiting past the landing point, facing back at the ball.</summary>
        Landing,
        /// <summary>
        /// Max is the number of moves; the integer Random.Range excludes it, so the random pick is
        /// 0 to 2.
        /// </summary>
        Max = 3,
    }

    [SerializeField] private Camera _camera;
    [SerializeField] private float _followDistance = 4f;
    [SerializeField] private float _followHeight = 1.5f;
    [SerializeField] private float _sideDistance = 12f;
    [SerializeField] private float _landingDistance = 15f;

    public bool RandomMode { get; set; } = true;
    public CameraFlightMoveType FixedFlightMoveType { get; set; } = CameraFlightMoveType.Follow;
    public CameraFlightMoveType CurrentMoveType { get; private set; }

    private bool _isFlying;
    private Vector3 _flightDirection;
    private Vector3 _landingPosition;

    #region MonoBehaviour
    private void Awake()
    {
        if (_camera == null)
        {
            _camera = GetComponent<Camera>();
        }
        IVGameEvent.AddListener(IVGameEventEnum.ShotSimulated, OnShotSimulated);
        IVGameEvent.AddListener(IVGameEventEnum.BallStop, OnBallStop);
    }

    private void OnDestroy()
    {
        IVGameEvent.RemoveListener(IVGameEventEnum.ShotSimulated, OnShotSimulated);
        IVGameEvent.RemoveListener(IVGameEventEnum.BallStop, OnBallStop);
    }

    private void LateUpdate()
    {
        // Without a flight or a ball to watch, the camera stays where it is.
        if (!_isFlying || IVGameData.CurrentPlayer == null || IVGameData.CurrentPlayer.ball == null)
        {
            return;
        }

        var ball = IVGameData.CurrentPlayer.ball.transform.position;
        var camTransform = _camera.transform;
        switch (CurrentMoveType)
        {
            case CameraFlightMoveType.Follow:
                // For example, a ball at (0,10,50) flying along +z puts the camera at (0,11.5,46).
                camTransform.position = ball - _flightDirection * _followDistance + Vector3.up * _followHeight;
                break;
            case CameraFlightMoveType.Side:
                // Right of the flight direction on the ground.
                var side = new Vector3(_flightDirection.z, 0f, -_flightDirection.x);
                // The flight direction is normalized and flat, so side has length 1; +z gives side
                // (1,0,0).
                camTransform.position = ball + side * _sideDistance + Vector3.up * _followHeight;
                break;
            case CameraFlightMoveType.Landing:
                camTransform.position = _landingPosition;
                break;
        }
        camTransform.LookAt(ball);
    }
    #endregion

    #region Private Methods
    private void OnShotSimulated()
    {
        CurrentMoveType = RandomMode ? (CameraFlightMoveType)Random.Range(0, (int)CameraFlightMoveType.Max) : FixedFlightMoveType;

        var start = IVGameData.BallStartPosition;
        var carry = IVGameData.SimulationResult.CarryPosition;
        var direction = new Vector3(carry.x - start.x, 0f, carry.z - start.z);
        // A carry straight above the start gives a zero vector, so forward is used instead.
        _flightDirection = direction.sqrMagnitude > 0f ? direction.normalized : Vector3.forward;
        // For example, a carry at (0,0,100) along +z gives (0,1.5,115).
        _landingPosition = carry + _flightDirection * _landingDistance + Vector3.up * _followHeight;
        _isFlying = true;
    }

    private void OnBallStop()
    {
        _isFlying = false;
    }
    #endregion
}
