/*
 * Turns a behaviour, or the whole GameObject when none is set, on only while the
 * controller-connected state equals connected. Subscribing in Awake keeps the handler listening
 * while the object is inactive, OnEnable re-checks the current state, and OnDestroy unsubscribes.
 */
using UnityEngine;

public class IfController : MonoBehaviour
{
    public MonoBehaviour behaviour;
    public bool connected = true;

    private void Awake()
    {
        ControllerCheck.OnController += HandleOnController;
    }
    private void HandleOnController(bool connected)
    {
        if (gameObject == null)
        {
            ControllerCheck.OnController -= HandleOnController;
            return;
        }
        if (behaviour != null)
        {
            behaviour.enabled = (connected == this.connected);
        }
        else
        {
            gameObject.SetActive(connected == this.connected);
        }
    }
    private void OnEnable()
    {
        HandleOnController(ControllerCheck.hasController);
    }
    private void OnDestroy()
    {
        ControllerCheck.OnController -= HandleOnController;
    }
}
