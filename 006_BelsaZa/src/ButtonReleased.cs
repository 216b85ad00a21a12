/*
 * Sets the animator's "Released" trigger on each frame the left mouse button goes up.
 */
using UnityEngine;

public class ButtonReleased : MonoBehaviour
{
    [SerializeField] private Animator animator;

    private void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            animator.SetTrigger("Released");
        }
    }
}
