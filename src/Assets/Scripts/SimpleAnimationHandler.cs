/*
 * Fires the "Start" and "Stop" triggers on the Animator that Awake fetches from the same
 * GameObject.
 */
using UnityEngine;

public class SimpleAnimationHandler : MonoBehaviour
{
    private Animator animator;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void StartAnimation()
    {
        animator.SetTrigger("Start");
    }

    public void StopAnimation()
    {
        animator.SetTrigger("Stop");
    }
}
