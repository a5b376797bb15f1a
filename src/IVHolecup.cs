/*
 * Relays this object's trigger enter and exit to public UnityEvents, so another component can
 * handle contacts on several trigger objects.
 */
using UnityEngine;
using UnityEngine.Events;

public class IVHolecup : MonoBehaviour
{
    [HideInInspector]
    public UnityEvent<Collider> triggerEnter = new UnityEvent<Collider>();
    [HideInInspector]
    public UnityEvent<Collider> triggerExit = new UnityEvent<Collider>();

    private void OnTriggerEnter(Collider other)
    {
        triggerEnter.Invoke(other);
    }

    private void OnTriggerExit(Collider other)
    {
        triggerExit.Invoke(other);
    }
}
