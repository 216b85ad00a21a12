/*
 * Drives one target item in the find-object minigame: Start caches its Animator, Flash and Image,
 * and other calls size and skin the Image and build a hidden child with trigger colliders for 2D
 * raycasts. PlayFoundAnim brings it to the front, plays Found and, after a delay, a coroutine
 * fires the sound, ring particles and Flash.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UIFX;
using DarkTonic.MasterAudio;

namespace Minigames.FindObject
{
    public class ObjectToFind : MonoBehaviour
    {
        private Animator animator = null;

        private Flash flash = null;

        public ParticleSystem ringParticleSystem = null;

        private Transform myTransform;

        private Image myImage;

        /// <summary>
        /// SetVisible, PlayFoundAnim and the coroutine use the components cached here; SetNewSize
        /// and CreateCollider need myImage from here or from SetSprite.
        /// </summary>
        private void Start()
        {
            myTransform = transform;
            animator = GetComponent<Animator>();
            flash = GetComponent<Flash>();
            myImage = GetComponent<Image>();
        }

        private void Update()
        {
        }

        public void SetSprite(Sprite newSprite)
        {
            // Fetches the Image itself, so a sprite can be set before Start has run.
            myImage = GetComponent<Image>();
            myImage.sprite = newSprite;
        }

        public void SetVisible(bool isVisible)
        {
            myImage.enabled = isVisible;
        }

        public void SetNewSize(float percent)
        {
            RectTransform rt = GetComponent<RectTransform>();
            // Texture pixel size scaled by percent: a 300 x 200 texture at 40 gives 120 x 80.
            float width = myImage.mainTexture.width / 100f * percent;
            float height = myImage.mainTexture.height / 100f * percent;
            rt.sizeDelta = new Vector2(width, height);
        }

        public void PlayFoundAnim(float ringDelay)
        {
            myTransform.SetAsLastSibling();
            animator.Play("Found");
            StartCoroutine("StartRingParticleWithDelay", ringDelay);
        }

        public void PlayCanPickUpAnimation()
        {
            animator.Play("CanPickUp");
        }

        public IEnumerator StartRingParticleWithDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            MasterAudio.PlaySoundAndForget("Find_Object_Found");
            ringParticleSystem.Play();
            flash.enabled = true;
        }

        public void CreateCollider(float scale)
        {
            // The PolygonCollider2D takes its outline from the SpriteRenderer added just before
            // it; ObjectForHide's raycast skips colliders under an ObjectToFind, so targets are
            // never dragged.
            GameObject objCollider = new GameObject("ObjectToFind", typeof(RectTransform));
            objCollider.transform.SetParent(transform, false);
            objCollider.transform.localScale = new Vector3(scale, scale, scale);
            SpriteRenderer spriteRenderer = objCollider.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = myImage.sprite;
            PolygonCollider2D polygonCollider = objCollider.AddComponent<PolygonCollider2D>();
            CircleCollider2D circleCollider = objCollider.AddComponent<CircleCollider2D>();
            spriteRenderer.enabled = false;
            polygonCollider.isTrigger = true;
            circleCollider.isTrigger = true;

            RectTransform myRect = transform as RectTransform;

            // Half the larger side, divided by scale because the child is scaled: 200 x 120 at
            // scale 2 gives a local radius of 50.
            circleCollider.radius = Mathf.Max(myRect.sizeDelta.x, myRect.sizeDelta.y) / 2 / scale;
        }
    }
}
