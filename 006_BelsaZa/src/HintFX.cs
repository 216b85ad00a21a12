/*
 * Spawns a particle effect under the parent hidden object and plays it only while that object is
 * the hint target. The HiddenObject's hint event sets this component's enabled flag, and OnEnable
 * and OnDisable start or stop the effect to match. Setup, run from HiddenObjectManipulation.Start,
 * must finish before either handler runs, because both use mFX.
 */
using UnityEngine;

public class HintFX : MonoBehaviour, IHiddenObjectManipulationBehaviour
{
	const float MultiplierThreshold = 1.25f;

	[SerializeField]
	private GameObject mFXTemplate;

	private GameObject mTargetObject;
	private GameObject mFX;

	[SerializeField]
	private Vector3 mFXPosition = Vector3.zero;

	public void Setup()
	{
		mTargetObject = gameObject.transform.parent.gameObject;

		mFX = GameObject.Instantiate(mFXTemplate);
		mFX.transform.parent = mTargetObject.transform;
		mFX.transform.localPosition = mFXPosition;

		HiddenObject ho = mTargetObject.GetComponent<HiddenObject>();
		ho.HintTargetChangedEvent += OnHintTargetChanged;
		// Calling the handler with false disables the component, and OnDisable then stops and
		// hides the new effect.
		OnHintTargetChanged(ho, false);

		SpriteRenderer sr = mTargetObject.GetComponent<SpriteRenderer>();
		// Larger sprites stretch the effect. A 200×100 rect gives 1 + 300/1000 = 1.3, which passes
		// the 1.25 threshold. A 100×100 rect gives 1.2, so the particles stay unchanged.
		float multiplier = 1 + (sr.sprite.rect.height + sr.sprite.rect.width)
			/ 1000f;

		if (multiplier >= MultiplierThreshold)
		{
			mFX.GetComponent<ParticleSystem>().startLifetime *= multiplier;
			mFX.GetComponent<ParticleSystem>().startSpeed *= multiplier;
			mFX.GetComponent<ParticleSystem>().gravityModifier /= multiplier;
		}
	}

	public void OnDestroy()
	{
		// The effect is a child of the target, not of this object, so it has to be destroyed here
		// explicitly.
		Destroy(mFX);
		if (mTargetObject == null)
		{
			return;
		}
		HiddenObject ho = mTargetObject.GetComponent<HiddenObject>();
		ho.HintTargetChangedEvent -= OnHintTargetChanged;
	}

	public void OnEnable()
	{
		mFX.SetActive(true);

		mFX.GetComponent<ParticleSystem>().Play();
	}

	public void OnDisable()
	{
		mFX.GetComponent<ParticleSystem>().Stop();

		mFX.SetActive(false);
	}

	private void OnHintTargetChanged(HiddenObject ho, bool targetEnabled)
	{
		enabled = targetEnabled;
	}
}
