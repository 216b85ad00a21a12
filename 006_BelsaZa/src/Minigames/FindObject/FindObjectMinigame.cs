/*
 * Builds and runs a find-the-object round. The answer sprite is placed at a random point inside
 * its parent rect, decoys are laid over its opaque pixels, and more decoys are scattered at
 * random. Start fixes the random seed from the preset, computes the decoy positions and rotations
 * into the preset's lists, builds the scene from those lists, and only then signals readiness.
 * During gameplay a coroutine samples the answer's area with small overlap circles, and once
 * enough samples touch only the answer's colliders, a click on the answer ends the round and plays
 * each decoy's outro.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using Minigames.ExtractSubstance;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using CoreEngine;

namespace Minigames.FindObject
{
    public class FindObjectMinigame : BaseMinigame<FindObjectMinigame.RLD>
    {
        // Class representing data-driven preset for the minigame.
        [Serializable]
        public class RLD : FindObjectPresets.Preset
        {
            /// <summary>
            /// Decoy sprites are used in turn, wrapping around. The array needs at least one sprite
            /// whenever any decoy is placed, because index 0 is read first.
            /// </summary>
            public Sprite[] _decoysObjects = new Sprite[0];
			public Sprite _answerObject;
            [ToolTip("Offset applied on the computed random seed.")]
            public int _seedOffset;

			/// <summary>
			/// Parallel lists filled by PreparePositionsForItems: entry i of the rotation list
			/// belongs to entry i of the position list. Positions are in scaled answer-pixel units
			/// until SetHideObjectsToAnswer offsets them.
			/// </summary>
			public List<Vector3> objectsForHidePosList;
			public List<float> objectsForHideRotationList;

		}

		/// <summary>
		/// RaysShot is the number of sample points per check. RayRadius is both the overlap circle
		/// radius and the pause in seconds between checks.
		/// </summary>
		const int RaysShot = 50;
		const float RayRadius = 0.1f;

		public ObjectToFind objectToFind;
		public GameObject objectToFindParent;
		public GameObject objectForHidePref;
		public Transform objectsForHideParent;

		List<ObjectForHide> objectsForHide;

		[ToolTip("General Parameter")]
		public float friction = 1f;
        [ToolTip("General Parameter")]
        public float minSpeedToStartSliding = 1f;
        [ToolTip("General Parameter")]
        public float maxSpeedSliding = 1f;
        [Slider(0f, 100f)]
        [ToolTip("General Parameter")]
		public float answerVisibility = 50f;

		[Slider(0f, 180f)]
		[ToolTip("General Parameter")]
		public float maxRotationDegrees = 60f;

		bool mStartedGameplay;
		/// <summary>
		/// Hit count needed for pickup. With the default answerVisibility of 50, this is 25 of the
		/// 50 samples.
		/// </summary>
		float mRayThreshold;
		/// <summary>
		/// Only ever set to true, so once the answer counts as pickable it stays pickable.
		/// </summary>
		bool mPickup;

		public override void Start()
		{
			CanvasRefresh.ForceRefresh(GetComponentInChildren<Canvas>());

			// A fixed seed makes the answer position, decoy layout and rotations repeat for the
			// same _seedOffset, as long as the Random calls keep their order.
			UnityEngine.Random.seed = RLDData._seedOffset;

			mRayThreshold = answerVisibility / 2.0f;

			mStartedGameplay = false;

			objectsForHide = new List<ObjectForHide>();

			// PreparePositionsForItems only appends, so without clearing first the lists would
			// keep entries from an earlier run.
			ClearItemsPositions(RLDData);
			PreparePositionsForItems(RLDData, this);

			// Must run after the position search, because it reads both lists filled above.
			PrepareGame();

			base.Start();

			MinigameController.Ready();
			StartCoroutine(CheckForPickup());
        }

		IEnumerator CheckForPickup()
        {
			while (true)
            {
				// Runs on every tick but returns early until gameplay has started.
				CheckForPickupImpl();

				yield return new WaitForSeconds(RayRadius);
            }
        }

		void CheckForPickupImpl()
        {
			if (!mStartedGameplay)
				return;

			if (!mPickup)
			{
				CheckIfCanPickUpObject();
			}

			// Once pickup is allowed, the pickup animation is replayed on every tick.
			if (mPickup)
			{
				objectToFind.PlayCanPickUpAnimation();
			}
		}

		void PrepareGame()
		{
			//Set Object for find
			objectToFind.SetSprite(RLDData._answerObject);
			objectToFind.SetNewSize(RLDData._answerSize);

			objectToFind.SetVisible(false);
			objectToFind.CreateCollider(RLDData._answerSize / 100f);

			//Place Find Object
			// Check if object is inSide of rand point.
			RectTransform rtParent = objectToFindParent.GetComponent<RectTransform>();

			RectTransform rtChild = objectToFind.GetComponent<RectTransform>();

			Rect rtParentRect = rtParent.rect;
			Rect rtChildRect = rtChild.rect;

			// The negative and positive extents are equal, giving a range centred on zero. For
			// example, a parent 800 wide with _answerPosition 50 gives x between -200 and 200.
			float negativeRtWidth = (rtParentRect.width / 100) * RLDData._answerPosition;
			float rtPositiveWidth = (rtParentRect.width / 100) * RLDData._answerPosition;
			float negativeRtHeight = (rtParentRect.height / 100) * RLDData._answerPosition;
			float rtPositiveHeight = (rtParentRect.height / 100) * RLDData._answerPosition;

			float negativeRandomX = 0 - negativeRtWidth / 2;
			float negativeRandomY = 0 - negativeRtHeight / 2;

			float positiveRandomX = rtPositiveWidth + negativeRandomX;
			float positiveRandomY = rtPositiveHeight + negativeRandomY;

			var randomPoint = new Vector3(0, 0, 0);
			randomPoint.x = negativeRandomX + (positiveRandomX - negativeRandomX) * UnityEngine.Random.value;
			randomPoint.y = negativeRandomY + (positiveRandomY - negativeRandomY) * UnityEngine.Random.value;
			Vector3 localParentPos = objectToFindParent.transform.localPosition;

			// Each of the four checks snaps the answer inward if half its size would cross the
			// parent edge, measured from the parent's localPosition. For example, with a parent
			// 800 wide at x 0 and a child 100 wide, a random x of -380 gives 380 + 50 > 400, so x
			// becomes -350.
			if (randomPoint.x < localParentPos.x && localParentPos.x - randomPoint.x + rtChildRect.width / 2 > rtParentRect.width / 2)
			{
				randomPoint.x = localParentPos.x - rtParentRect.width / 2 + rtChildRect.width / 2;
			}

			if (randomPoint.x > localParentPos.x && randomPoint.x - localParentPos.x + rtChildRect.width / 2 > rtParentRect.width / 2)
			{
				randomPoint.x = localParentPos.x + rtParentRect.width / 2 - rtChildRect.width / 2;
			}

			if (randomPoint.y < localParentPos.y && localParentPos.y - randomPoint.y + rtChildRect.height / 2 > rtParentRect.height / 2)
			{
				randomPoint.y = localParentPos.y - rtParentRect.height / 2 + rtChildRect.height / 2;
			}

			if (randomPoint.y > localParentPos.y && randomPoint.y - localParentPos.y + rtChildRect.height / 2 > rtParentRect.height / 2)
			{
				randomPoint.y = localParentPos.y + rtParentRect.height / 2 - rtChildRect.height / 2;
			}

			objectToFind.transform.localPosition = randomPoint;
			//将所要寻找的物件先隐藏，避免在固定case下某些生成的干扰物体距离寻找的物件太近，不小心触发了测试到正确物体才会有的特效。
			objectToFind.SetVisible(false);

			//Set Objects for hide to object for find
			SetHideObjectsToAnswer();

			//This create decoys and set color,  size...
			RectTransform horiRT = objectsForHideParent.GetComponent<RectTransform>();

			Rect horiRect = horiRT.rect;

			// Random decoys use the same centred range, over the decoy parent's rect scaled by
			// _decoyScatter.
			float negativeWidth = (horiRect.width / 100) * RLDData._decoyScatter;
			float positiveWidth = (horiRect.width / 100) * RLDData._decoyScatter;
			float negativeHeight = (horiRect.height / 100) * RLDData._decoyScatter;
			float positiveHeight = (horiRect.height / 100) * RLDData._decoyScatter;

			float negativeRdX = 0 - negativeWidth / 2;
			float negativeRdY = 0 - negativeHeight / 2;

			float positiveRdX = positiveWidth + negativeRdX;
			float positiveRdY = positiveHeight + negativeRdY;

			int numberOfObjectsToCreate = RLDData._numberOfDecoys;
			int currentPreset = 0;
			// Only the decoys beyond those already placed over the answer are scattered. For
			// example, 5 decoys with 3 cover positions gives 2. If the cover count reaches
			// _numberOfDecoys, the loop does not run.
			for (int o = 0, numberOfObjects = numberOfObjectsToCreate - RLDData.objectsForHidePosList.Count; o < numberOfObjects; o++)
			{
				//Random Position
				GameObject newObjectForHide = GameObject.Instantiate(objectForHidePref);
				ObjectForHide objForHide = newObjectForHide.GetComponent<ObjectForHide>();

				objForHide.transform.SetParent(objectsForHideParent);


                // SetParent keeps world transform by default, which can change local scale, so the
                // scale is reset to 1.
                objForHide.transform.localScale = new Vector3(1, 1, 1);

				objForHide.Friction = friction;
				objForHide.MinSpeedToStartSliding = minSpeedToStartSliding;
                objForHide.MaxSpeedSliding = maxSpeedSliding;

                var randomPos = new Vector3(0, 0, 0);
				randomPos.x = negativeRdX + (positiveRdX - negativeRdX) * UnityEngine.Random.value;
				randomPos.y = negativeRdY + (positiveRdY - negativeRdY) * UnityEngine.Random.value;
				objForHide.transform.localPosition = randomPos;
				

				objForHide.Init(RLDData._maxDraggedDecoysCount,RLDData._secondaryDragRatio);
				objForHide.SetSprite(RLDData._decoysObjects[currentPreset]);
				objForHide.SetNewSize(RLDData._elementSize);

				objForHide.SetNewRandomRotation(maxRotationDegrees);
				objForHide.SetInFrame();
				objForHide.SetPosBeforeIntro();

				// The collider is scaled by the same percent as SetNewSize, given as a fraction.
				objForHide.CreateCollider(RLDData._elementSize / 100f);
				objectsForHide.Add(objForHide);
				currentPreset++;
				// Sprites are used in turn, wrapping back to the first after the last.
				if (currentPreset >= RLDData._decoysObjects.Length)
				{
					currentPreset = 0;
				}
			}
		}


		void SetHideObjectsToAnswer()
        {
			var currentDecoyIndex = 0;
			// Cover decoys reuse the stored rotations instead of new random ones, so the scene
			// matches the layout the pixel search checked.
			List<Vector3> localPositions = RLDData.objectsForHidePosList;

			RectTransform rectTF = objectToFind.GetComponent<RectTransform>();
			Rect objToFindRect = rectTF.rect;
			Vector3 objToFindLocalPos = objectToFind.transform.localPosition;

			for (int i = 0; i < localPositions.Count; i++)
            {
				Vector3 localPosition = localPositions[i];
				GameObject objectForHiden = GameObject.Instantiate(objectForHidePref);

				ObjectForHide objForHide = objectForHiden.GetComponent<ObjectForHide>();
				objForHide.transform.SetParent(objectsForHideParent);
                objForHide.transform.localScale = new Vector3(1, 1, 1);

                objForHide.Friction = friction;
                objForHide.MinSpeedToStartSliding = minSpeedToStartSliding;
                objForHide.MaxSpeedSliding = maxSpeedSliding;

                // rect.position is the rect's lower-left corner relative to its pivot, so offsets
                // measured from the sprite's lower-left land on the sprite wherever the pivot is.
                localPosition.x += objToFindLocalPos.x + objToFindRect.position.x;
				localPosition.y += objToFindLocalPos.y + objToFindRect.position.y;

                objForHide.transform.localPosition = localPosition;

                objForHide.Init(RLDData._maxDraggedDecoysCount, RLDData._secondaryDragRatio);
				objForHide.SetSprite(RLDData._decoysObjects[currentDecoyIndex]);
				objForHide.SetNewSize(RLDData._elementSize);

				objForHide.SetNewRotation(RLDData.objectsForHideRotationList[i]);
				objForHide.SetInFrame();
				objForHide.SetPosBeforeIntro();

				objForHide.CreateCollider(RLDData._elementSize / 100f);
				objectsForHide.Add(objForHide);
				currentDecoyIndex++;
				if (currentDecoyIndex >= RLDData._decoysObjects.Length)
				{
					currentDecoyIndex = 0;
				}
			}
		}

		public override void StartIntro()
        {
			MasterAudio.PlaySoundAndForget("Find_Object_Intro", 1f, 1f, 0.25f);

			// Each decoy plays its own intro after the shared intro sound.
			for (int i = 0; i < objectsForHide.Count; i++)
            {
				objectsForHide[i].StartIntro();
            }
        }

		public override void StartGameplay()
        {
			mStartedGameplay = true;
			// The answer appears only once gameplay starts.
			objectToFind.SetVisible(true);
		}

		//Check IS Pickup
		public void OnDownObjectToFind()
        {
			if (!mStartedGameplay)
				return;

			// A click counts only after the visibility test has passed. Clearing mStartedGameplay
			// stops further clicks and pickup checks.
			if (mPickup)
			{
				MasterAudio.PlaySoundAndForget("Find_Object_Clicked");

				objectToFind.PlayFoundAnim(0.3f);

				FoundLastElement();


				StartCoroutine("EndGameAnimation", 0.5f);
				mStartedGameplay = false;
			}
		}

		void CheckIfCanPickUpObject()
        {
			RectTransform rt = objectToFind.gameObject.transform as RectTransform;
			var hitCounter = 0;

			for (int i = 0; i < RaysShot; i++)
            {
				// Each sample point is uniform inside a box centred on the answer's world
				// position, with half extents taken from its sizeDelta.
				UnityEngine.Vector2 pickUpRayPosition = new UnityEngine.Vector2(UnityEngine.Random.Range(rt.transform.position.x - rt.sizeDelta.x / 2, rt.transform.position.x + rt.sizeDelta.x / 2), 
							UnityEngine.Random.Range(rt.transform.position.y - rt.sizeDelta.y / 2, rt.transform.position.y + rt.sizeDelta.y / 2));
				float rayRadius = RayRadius;
				Collider2D [] hits = Physics2D.OverlapCircleAll(pickUpRayPosition, rayRadius, Physics2D.AllLayers);
				
				// A sample counts only if every collider it overlaps belongs to the answer.
				if (HasHit(hits))
				{
					hitCounter++;
				}
			}

			if (hitCounter >= mRayThreshold)
			{
				mPickup = true;
			}
		}

		/// <summary>
		/// Returns false at the first collider that is not the answer's polygon or circle collider.
		/// An empty array returns true, so a sample that touches nothing also counts as a hit.
		/// </summary>
		bool HasHit(Collider2D[] hits)
		{
			PolygonCollider2D polygonCollider2D = objectToFind.GetComponentInChildren<PolygonCollider2D>();
			CircleCollider2D circleCollider2D = objectToFind.GetComponentInChildren<CircleCollider2D>();

			foreach (Collider2D hit in hits)
			{
				if (hit.GetComponent<Collider2D>() != polygonCollider2D && hit.GetComponent<Collider2D>() != circleCollider2D)
				{
					return false;
				}
            }
			return true;
		}

		public IEnumerator EndGameAnimation(float firstDelay)
        {
			yield return new WaitForSeconds(firstDelay);

            int i = 0;
            // Each decoy plays its outro, and the minigame reports completion after a further 0.5
            // s.
            while (i < objectsForHide.Count)
            {
                objectsForHide[i].StartOutro();
                i++;
            }
            yield return new WaitForSeconds(0.5f);
			mStartedGameplay = false;
			Completed();
        }

        #region PositionSearch
        public void ClearItemsPositions(RLD mRLD)
        {
            	mRLD.objectsForHidePosList.Clear();
            	mRLD.objectsForHideRotationList.Clear();
        }

        /// <summary>
        /// Works in two phases. First, for each decoy sprite it measures how far from the sprite's
        /// centre its opaque area reaches. Then it scans the answer's opaque pixels and records a
        /// decoy position and rotation wherever the point is not already covered by an earlier
        /// placement.
        /// </summary>
        public void PreparePositionsForItems(RLD mRLD, FindObjectMinigame es)
        {
			List<float> texExtraRadiusList = new List<float>();
			for (int decoy = 0; decoy < mRLD._decoysObjects.Length; decoy++)
			{
				Texture2D smallTexture = mRLD._decoysObjects[decoy].texture;

				float newWidthS = (smallTexture.width / 100f) * mRLD._elementSize;
				float newHeightS = (smallTexture.height / 100f) * mRLD._elementSize;

				float origXS = (float)newWidthS / 2;
				float origYS = ((float)newHeightS) / 2;
				// Starts at the scaled width, so a sprite with no transparent pixel keeps that
				// value.
				int sizeS = (int)newWidthS;

				for (int x = 0; x < newWidthS; x++)
				{
					for (int y = 0; y < newHeightS; y++)
					{
						float newSpriteX = (x / newWidthS) * smallTexture.width;
						float newSpriteY = (y / newHeightS) * smallTexture.height;
						
						Color colorS = smallTexture.GetPixel((int)newSpriteX, (int)newSpriteY);

						// Is this point transparent
						if (colorS.a == 0)
						{
							// Distances are truncated to whole pixels. The larger of the two axis
							// distances is compared, so sizeS ends up as the nearest transparent
							// pixel measured in the max of x and y. For example, a 50x50 grid has
							// its centre at 25, and a transparent pixel at (5, 25) gives 20.
							int tmpRadiusX = Math.Abs((int)(origXS - x));
							int tmpRadiusY = Math.Abs((int)(origYS - y));

							if (tmpRadiusX >= tmpRadiusY)
							{
								if (tmpRadiusX < sizeS)
									sizeS = tmpRadiusX;
							}
							else
							{
								if (tmpRadiusY < sizeS)
									sizeS = tmpRadiusY;
							}
						}
					}
				}
					
				texExtraRadiusList.Add(sizeS);
			}

			//Find good positions for not transparent pixels			
			Texture2D mainTexture = mRLD._answerObject.texture;

			// The answer grid is scaled by _answerSize plus 2 percent. For example, a 200x100
			// texture at 50 gives a grid of 102x51.
			float newWidth = (mainTexture.width / 100f) * mRLD._answerSize * 1.02f;
			float newHeight = (mainTexture.height / 100f) * mRLD._answerSize * 1.02f;
			int presetNumber = 0;
			for (int x = 0; x < newWidth; x++)
			{
				for (int y = 0; y < newHeight; y++)
				{
					// The texture of the decoy to be placed next, taken in turn from the array.
					Texture2D smallTextureS = mRLD._decoysObjects[presetNumber].texture;

					float newWidthS = 0;
					if (smallTextureS.width <= smallTextureS.height)
					{
						newWidthS = smallTextureS.width / 3f;
					}
					else
					{
						newWidthS =  smallTextureS.height / 3f;
					}

					// Maps the grid cell back to a pixel of the full-size answer texture.
					float newSpriteX = (x / newWidth) * mainTexture.width;
					float newSpriteY = y / newHeight * mainTexture.height;
					
					Color color = mainTexture.GetPixel((int)newSpriteX, (int)newSpriteY);

					// Is this point not transparent
					if (color.a > 0)
					{
						// The point is tested against every earlier placement using the texture of
						// the decoy about to be placed.
						if (!CheckOtherSmallTex2(mRLD, newWidthS, newSpriteX, newSpriteY, newWidth, newHeight, mainTexture, smallTextureS))
						{
							// The stored position is shifted by 0.7 of that decoy's measured
							// radius on both axes.
							mRLD.objectsForHidePosList.Add(new Vector3(x + texExtraRadiusList[presetNumber] * 0.7f, y + texExtraRadiusList[presetNumber] * 0.7f, 0));
							
							float newAngle = UnityEngine.Random.Range(-maxRotationDegrees, maxRotationDegrees);
							mRLD.objectsForHideRotationList.Add(newAngle);
							presetNumber++;
							if (presetNumber >= mRLD._decoysObjects.Length)
								presetNumber = 0;
						}
					}
				}
            }

			// If fewer positions than _answerDepth were found, random points anywhere in the
			// answer grid, with random rotations, make up the difference.
			if (mRLD.objectsForHidePosList.Count < mRLD._answerDepth)
			{
                int numOfObjects = mRLD._answerDepth - mRLD.objectsForHidePosList.Count;

                for (int o = 0; o < numOfObjects; o++)
				{
					//Random Position
					float negativeWidth = 0;
					float negativeHeight = 0;

					float positiveWidth = newWidth;
					float positiveHeight = newHeight;
										
					var randomPoint = new Vector3(0, 0, 0);
					randomPoint.x = negativeWidth + (positiveWidth - negativeWidth) * UnityEngine.Random.value;
					randomPoint.y = negativeHeight + (positiveHeight - negativeHeight) * UnityEngine.Random.value;

					mRLD.objectsForHidePosList.Add(randomPoint);

					float newAngle = UnityEngine.Random.Range(-maxRotationDegrees, maxRotationDegrees);
					mRLD.objectsForHideRotationList.Add(newAngle);
				}

			}
		}

		/// <summary>
		/// Returns true if the point falls on an opaque pixel of the given texture placed at any
		/// earlier position. For each placement, the point is moved relative to that position in
		/// answer-texture pixels and rotated by the negative of its stored angle to undo the
		/// decoy's rotation. It is then shifted to the texture's centre, and points outside the
		/// texture are skipped. For example, with an angle of 0 and the same point, the texture
		/// centre is sampled.
		/// </summary>
		bool CheckOtherSmallTex2(RLD mRLD, float radius, float origX, float origY, float newWidth, float newHeight, Texture2D mainTexture, Texture2D smallTexture)
		{
			for (int i = 0; i < mRLD.objectsForHidePosList.Count; i++)
			{
				//Rotation
				float newAngle = mRLD.objectsForHideRotationList[i] * (-1f);

				float xInMainTexture = (mRLD.objectsForHidePosList[i].x / newWidth) * mainTexture.width;
				float yInMainTexture = (mRLD.objectsForHidePosList[i].y / newHeight) * mainTexture.height;
				
				float xRel = origX - xInMainTexture;
				float yRel = origY - yInMainTexture;

				Vector2 tmpPoint;
				tmpPoint.x = xRel * Mathf.Cos(newAngle * Mathf.Deg2Rad) - yRel * Mathf.Sin(newAngle * Mathf.Deg2Rad);
				tmpPoint.y = xRel * Mathf.Sin(newAngle * Mathf.Deg2Rad) + yRel * Mathf.Cos(newAngle * Mathf.Deg2Rad);                    

				tmpPoint.x = smallTexture.width / 2f + tmpPoint.x;                    
				tmpPoint.y = smallTexture.height / 2f + tmpPoint.y;

				if (tmpPoint.x < 0 || tmpPoint.x > smallTexture.width || tmpPoint.y < 0 || tmpPoint.y > smallTexture.height)
					continue;

				Color colorS = smallTexture.GetPixel((int)tmpPoint.x, (int)tmpPoint.y);
				if (colorS.a > 0)
				{
					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// Returns true if any stored position, mapped to answer-texture pixels, lies within radius
        /// of the point; a point exactly at radius also counts.
        /// </summary>
        bool CheckOtherSmallTex(RLD mRLD, float radius, float origX, float origY, float newWidth, float newHeight, Texture2D mainTexture)
        {
            //Check distance to other points   
            Vector2 p1;
            p1.x = origX;
            p1.y = origY;

            for (int i = 0; i < mRLD.objectsForHidePosList.Count; i++)
            {
                Vector3 tmpVect = mRLD.objectsForHidePosList[i];
                float tmpx = tmpVect.x / newWidth * mainTexture.width;
                float tmpy = tmpVect.y / newHeight * mainTexture.height;

                Vector2 p2;
                p2.x = tmpx;
                p2.y = tmpy;

                float mag = (p1 - p2).magnitude;
                if (mag <= radius)
                {
					return true;
                }
            }
			return false;
        }
        #endregion PositionSearch
    }
}
