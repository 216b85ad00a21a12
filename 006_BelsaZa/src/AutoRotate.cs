/*
 * Spins this object around its Z axis on unscaled time, so it keeps turning while Time.timeScale
 * is zero, either smoothly or in fixed angular steps.
 */
using UnityEngine;

public class AutoRotate : MonoBehaviour
{
    [SerializeField]
    private bool mUseStepRotation;
    [SerializeField]
    private int mRotationStep;
    [SerializeField]
    private float mRotateSpeed = 180f;

    public float RotateSpeed
    {
        set
        {
            mRotateSpeed = value;
        }
    }

    public void Update()
    {
        if(!mUseStepRotation)
        {
            transform.Rotate(0f, 0f, mRotateSpeed* Time.unscaledDeltaTime);
        }
        else
        {
            // In step mode mRotateSpeed is seconds per full turn: with 2 seconds, 8 steps and time
            // 5, 5/2=2.5 wraps to 0.5, times 8 floors to 4, giving 4/8 of a turn, which is 180
            // degrees.
            float angle = Mathf.Floor(Mathf.Repeat(Time.unscaledTime / mRotateSpeed, 1f) * mRotationStep);
            angle = angle / mRotationStep;
            transform.rotation = Quaternion.Euler(0f, 0f, 360f * angle);
        }
    }
}
