/*
 * Base for scene states. On Awake each state finds the state machine above it and deactivates its
 * own object. Each later activation logs the state's name and runs HandleCoroutine.
 */
using System.Collections;
using UnityEngine;

public abstract class IVSceneState : MonoBehaviour
{
    protected IVSceneStateMachine _stateMachine;

    public abstract IEnumerator HandleCoroutine();

    protected virtual void Awake()
    {
        _stateMachine = GetComponentInParent<IVSceneStateMachine>();
        gameObject.SetActive(false);
    }

    protected virtual void OnEnable()
    {
        Debug.Log("Enter State:: " + transform.name);
        StartCoroutine(HandleCoroutine());
    }
}
