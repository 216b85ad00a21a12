/*
 * Sends a set of particle transforms along a line between two viewport points of the attached
 * camera. Each particle moves in repeated 0.1-second hops, with its own delay, until its time
 * budget runs out.
 */
using UnityEngine;
using DG.Tweening;


public class BlueLineCtrl : MonoSingletonPrefab<BlueLineCtrl> {

    public Transform[] particles;
    Camera renderCamera;


    protected override void OnAwake()
    {
        renderCamera = GetComponent<Camera>();
    }

    public void StartLineTween(Vector3 vpStart, Vector3 vpEnd, float totalTime)
    {
        // The names are swapped here and swapped back in the call below, so particles travel from
        // vpStart's world point to vpEnd's.
        Vector3 realEnd = renderCamera.ViewportToWorldPoint(vpStart);
        Vector3 realStart = renderCamera.ViewportToWorldPoint(vpEnd);

        for (int i = 0; i < particles.Length; i++)
        {
            // Delays spread over 0.1 s; with four particles they are 0, 0.025, 0.05 and 0.075.
            MoveParticle(particles[i], realEnd, realStart, totalTime, i*0.1f/particles.Length);
        }
    }

    void MoveParticle(Transform particle, Vector3 realStart, Vector3 realEnd, float totalTime, float delay)
    {
        particle.GetComponent<ParticleSystem>().Play();
        MonoSingletonPrefab<RelativeViewPortPositions>.Instance.gameObject.SetActive(true);
        particle.gameObject.SetActive(true);
        particle.position = realStart;
        particle.DOMove(realEnd, 0.1f).SetDelay(delay).OnComplete(delegate {
            // Each hop costs 0.1 plus the delay. With 0.5 s and a delay of 0.05, the budget goes
            // 0.4, 0.25, 0.1, then -0.05, so four hops run before the particle stops and hides.
            totalTime -= .10f;
            if (totalTime > 0)
            {
                MoveParticle(particle, realStart, realEnd, totalTime-delay, delay);
            }
            else
            {
                particle.GetComponent<ParticleSystem>().Stop();
                MonoSingletonPrefab<RelativeViewPortPositions>.Instance.gameObject.SetActive(false);
                particle.gameObject.SetActive(false);
            }
        });

    }


}
