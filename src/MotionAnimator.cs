using UnityEngine;

/// <summary>
/// Plays states by name on the Animator beside it.
/// </summary>
public class MotionAnimator : MonoBehaviour
{
    private Animator animator;

    public void CrossFade(string stateName, float transitionDuration, int layer)
    {
        // Looked up here, as the crosshair may be shown before this object has woken.
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
        animator.CrossFade(stateName, transitionDuration, layer);
    }
}
