/*
 * Runs a minigame in which a light is moved over an image to scan for items placed on its opaque
 * areas. Start scales the ring and particles, regenerates item positions from a seed taken from
 * the RLD settings, and spawns one ItemToFind per position before calling
 * MinigameController.Ready; input is ignored until StartGameplay. On desktop the light follows the
 * cursor each frame, and on Android and iPhone it follows drags, in both cases clamped inside the
 * game frame. StartVisibleItem begins a timed ring fill, HideVisibleItem cancels it and
 * itemIsFound counts a find. EndGameAnimation calls Completed once the find count reaches the
 * number of spawned items.
 */
using System;
using UnityEngine.UI;
using System.Collections;
using UnityEngine;
using CoreEngine;
using DarkTonic.MasterAudio;
using System.Collections.Generic;


namespace Minigames.ExtractSubstance
{

	public class ExtractSubstanceMinigame : BaseMinigame<ExtractSubstanceMinigame.RLD>
	{
		/// <summary>
		/// Random pixels tried in one placement attempt before FindPointsInSolution gives up.
		/// </summary>
		private const int MaxPointRetries = 100;
		/// <summary>
		/// Number of widening rounds SetPositions allows; also the divisor that shrinks the
		/// repulsion distance from round to round.
		/// </summary>
		private const int MaxSolutionRetries = 20;
		/// <summary>
		/// Alpha above which a main-texture pixel counts as opaque for placement and visibility
		/// checks.
		/// </summary>
		private const float AlphaThreshold = 0.1f;
		public RawImage uiMainImage;
		public Image uiBackImage;
		public GameObject minigameRoot;
		public GameObject uiLight;
		public GameObject ringContainer;
		public Text foundItemsLabel;
		public UIFX.Flash flashCounter;
		public Animator introAnimator;
		public Animator ringAnimator;
		public Image ringImage;

		[ToolTip("General Parameter")]
		public AnimationCurve alphaOverTime = new AnimationCurve();
		public ParticleSystem[] mParticlesSystems; 

		public ParticleSystem ringsPatricleSystem;

		public GameObject itemToFinedPrefab;

		private List<ItemToFind> itemsToFind;

		[ToolTip("General Parameter")]
		public float analysisDuration = 3f;
		[Slider(0, 100)]
		[ToolTip("General Parameter")]
		public float visibilityPercent = 75f;
		[Slider(0, 180)]
		[ToolTip("General Parameter")]
		public float maxRotationDegrees = 60f;

		/// <summary>
		/// Its z is copied onto every new light position, which keeps the light at its starting
		/// depth.
		/// </summary>
		private Vector3 startWorldPointLigt;
		/// <summary>
		/// World offset from the touch point to the light centre, taken on touch-down, so dragging
		/// moves the light without snapping its centre under the finger.
		/// </summary>
		Vector3 offsetForDragLight;
    
		private Rect gameFrameRect;
		private Rect lightRect;
		private Vector3 gameFramePos;
		private Rect mainImageFrameRect;
		private Vector3 mainImageFramePos;
		/// <summary>
		/// True once the light hasn't moved for 0.3 s; movement sets it false and Update restores
		/// it.
		/// </summary>
		private bool isLightStay=true;
		float timeCounterForStay=0f;
		private int findCounter;
		private bool mStartedGameplay;

		#region Properties

		public bool StartedGameplay
		{
			get { return mStartedGameplay; }
		}
        
		public bool IsLightStay
		{
			get { return isLightStay; }
		}

		#endregion

		#region Monobehaviour

		public override void Start()
		{
			// The ring container's x scale is later read as the light's scale when clamping, so
			// the magnifier scale set here governs both how the light looks and the bounds it is
			// kept within.
			ringContainer.transform.localScale= new Vector3( RLDData._magnifierScale, RLDData._magnifierScale, 1f);
		
			findCounter = 0;
			mStartedGameplay = false;
			mStartRingAnim = false;
			mTimeCounterForVisibleRingAnim = 0;
		
			itemsToFind = new List<ItemToFind>();
			//prepare uv_light


			gameFrameRect = uiBackImage.GetComponent<RectTransform>().rect;
			lightRect = uiLight.GetComponent<RectTransform>().rect;
    
			// Update counter
			updateFoundItemsCounter();

			//set position
			startWorldPointLigt = uiLight.transform.position;


			for (int i = 0; i < mParticlesSystems.Length; i++) {

				var new_part = mParticlesSystems[i];
				// Particle start sizes are multiplied by the same magnifier scale so the effects
				// match the ring.
				new_part.startSize = new_part.startSize * RLDData._magnifierScale;
			}


			// Positions are cleared and regenerated before PrepareMinigame reads them to spawn
			// items, and MinigameController.Ready is called only after base.Start.
			ClearItemsPositions(RLDData);
			PreparePositionsForItems2(RLDData, this);

			PrepareMinigame();
			base.Start();
			MinigameController.Ready();
		}


		private void Update()
		{

			if (!isLightStay)
			{
				// After 0.3 s with no movement resetting the timer, the light counts as staying
				// still.
				timeCounterForStay += Time.deltaTime;
				if (timeCounterForStay >= 0.3f)
				{
					timeCounterForStay = 0;
					isLightStay = true;
				}
			}

		
			if (mStartRingAnim)
			{
				UpdateVisibleItem();
			}

			// Desktop builds track the cursor every frame; on Android and iPhone the light moves
			// only through the drag handlers.
			if(Application.platform!=RuntimePlatform.Android && Application.platform!=RuntimePlatform.IPhonePlayer)
			{
				MoveLightFollowsCursor();
			}
		}

		#endregion

		#region minigame_methods

		void PrepareMinigame()
		{
			// Reseeds with the same hash that placement used; PrepareMinigame itself draws no
			// random values, so the seed is left set for later Random calls.
			UnityEngine.Random.seed = RLDData.GetHashCode();
        
        
			// Show image
			uiMainImage.texture = RLDData._mainTexture;
        
			List<Vector3> randomPositionList = RLDData.itemsPositionList;
			List<float> randomRotationList = RLDData.itemsRotationList;

			int i = 0;
			// SetNativeSize gives the image the texture's pixel size, and the stored positions,
			// which are pixel offsets from the texture centre, are then applied as local
			// positions.
			uiMainImage.SetNativeSize();
			for(int index=0;index<randomPositionList.Count;index++)
			{
				Vector3 randomPos = randomPositionList[index];
				GameObject item = GameObject.Instantiate(itemToFinedPrefab);
				ItemToFind itemFind = item.GetComponent<ItemToFind>();
				itemFind.transform.SetParent(uiMainImage.transform);
				itemFind.transform.localScale = new Vector3(1,1,1);
				itemFind.SetExtractSubstanceMinigame(this);
				// Elements are handed out in the same cyclic order that placement used: with 3
				// elements and 5 items the sprites are 0,1,2,0,1, so each item gets the sprite
				// whose size was used to space it.
				itemFind.SetImage(RLDData._elements[i], RLDData.GetAnwserColor());
				itemFind.SetNewSize( RLDData._sizePercent);
				itemFind.SetNewRotation(randomRotationList[index]);
				itemFind.transform.localPosition = randomPos;
				itemFind.UvLightTr = uiLight.transform;
				itemFind.Invisible();
				// Store the item
				itemsToFind.Add(itemFind);
				i++;
				if(i>=RLDData._elements.Length) i=0;
			}

			// Fewer children than _itemCount means placement produced fewer items than requested.
			if (uiMainImage.transform.childCount < RLDData._itemCount)
			{
				Debug.LogError("Some items to find are overlapped!. ");
			}
		}

		public void OnDownMainFrame()
		{
			// Returns on every platform except Android and iPhone, and also before gameplay
			// starts, so the main frame forwards touches only on mobile.
			if((Application.platform!=RuntimePlatform.Android && Application.platform!=RuntimePlatform.IPhonePlayer) || !mStartedGameplay) return;
			OnDownLight();
		}
		public void OnDragMainFrame()
		{
			if((Application.platform!=RuntimePlatform.Android && Application.platform!=RuntimePlatform.IPhonePlayer) || !mStartedGameplay) return;
			OnDragLight();
		}
		public void OnDownLight()
		{
			if((Application.platform!=RuntimePlatform.Android && Application.platform!=RuntimePlatform.IPhonePlayer) || !mStartedGameplay) return;

			startWorldPointLigt = uiLight.transform.position;
			//calculate offcet
			offsetForDragLight = uiLight.transform.position - Camera.main.ScreenToWorldPoint(Input.mousePosition);
			OnDragLight();
		}
		public void OnDragLight()
		{
			if((Application.platform!=RuntimePlatform.Android && Application.platform!=RuntimePlatform.IPhonePlayer) || !mStartedGameplay) return;
			
			// Any drag marks the light as moving and restarts the 0.3 s stillness timer.
			isLightStay = false;
			timeCounterForStay = 0;

			Vector3 mousePoint3 = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z);
			Vector3 mouseWorldPoint = Camera.main.ScreenToWorldPoint(mousePoint3) + offsetForDragLight;

			mouseWorldPoint.z = startWorldPointLigt.z;

			float scaleLight = ringContainer.transform.localScale.x;


			// Each axis is clamped so that the scaled light stays inside the game frame. With
			// frame width 1000 centred at x 0, light width 200 and scale 1, a pointer at x -480
			// overshoots (480+100 > 500) and is moved to -400.
			if (mouseWorldPoint.x<gameFramePos.x && (gameFramePos.x-mouseWorldPoint.x + (lightRect.width*scaleLight) / 2) > gameFrameRect.width / 2)
			{
				mouseWorldPoint.x = (gameFramePos.x - gameFrameRect.width / 2) + (lightRect.width*scaleLight) / 2;
			}
			if (mouseWorldPoint.x > gameFramePos.x &&( mouseWorldPoint.x-gameFramePos.x + (lightRect.width*scaleLight) / 2) > gameFrameRect.width / 2)
			{
				mouseWorldPoint.x = (gameFramePos.x + gameFrameRect.width / 2) - (lightRect.width*scaleLight) / 2;
			}

			if (mouseWorldPoint.y < gameFramePos.y && (gameFramePos.y - mouseWorldPoint.y + (lightRect.height*scaleLight) / 2) > gameFrameRect.height / 2)
			{
				mouseWorldPoint.y = (gameFramePos.y - gameFrameRect.height / 2) + (lightRect.height*scaleLight) / 2;
			}
			if (mouseWorldPoint.y > gameFramePos.y && ( mouseWorldPoint.y - gameFramePos.y + (lightRect.height*scaleLight) / 2) > gameFrameRect.height / 2)
			{
				mouseWorldPoint.y = (gameFramePos.y + gameFrameRect.height / 2) - (lightRect.height*scaleLight) / 2;
			}

			uiLight.transform.position = mouseWorldPoint;
		}

		public void MoveLightFollowsCursor()
		{
			// Uses the same clamping as OnDragLight but applies no touch offset, so the light
			// centre sits on the cursor.
			if(!mStartedGameplay) return;

		
			Vector3 mousePoint3 = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z);
			Vector3 mouseWorldPoint = Camera.main.ScreenToWorldPoint(mousePoint3);

			mouseWorldPoint.z = startWorldPointLigt.z;

			float scaleLight = ringContainer.transform.localScale.x;


			if (mouseWorldPoint.x<gameFramePos.x && (gameFramePos.x-mouseWorldPoint.x + (lightRect.width*scaleLight) / 2) > gameFrameRect.width / 2)
			{
				mouseWorldPoint.x = (gameFramePos.x - gameFrameRect.width / 2) + (lightRect.width*scaleLight) / 2;
			}
			if (mouseWorldPoint.x > gameFramePos.x &&( mouseWorldPoint.x-gameFramePos.x + (lightRect.width*scaleLight) / 2) > gameFrameRect.width / 2)
			{
				mouseWorldPoint.x = (gameFramePos.x + gameFrameRect.width / 2) - (lightRect.width*scaleLight) / 2;
			}

			if (mouseWorldPoint.y < gameFramePos.y && (gameFramePos.y - mouseWorldPoint.y + (lightRect.height*scaleLight) / 2) > gameFrameRect.height / 2)
			{
				mouseWorldPoint.y = (gameFramePos.y - gameFrameRect.height / 2) + (lightRect.height*scaleLight) / 2;
			}
			if (mouseWorldPoint.y > gameFramePos.y && ( mouseWorldPoint.y - gameFramePos.y + (lightRect.height*scaleLight) / 2) > gameFrameRect.height / 2)
			{
				mouseWorldPoint.y = (gameFramePos.y + gameFrameRect.height / 2) - (lightRect.height*scaleLight) / 2;
			}

			// Only moves larger than 0.3 world units reset the stillness state, so small jitter
			// doesn't count as movement.
			if((uiLight.transform.position-mouseWorldPoint).magnitude>0.3f)
			{
				isLightStay = false;
				timeCounterForStay = 0;
			}
		
			uiLight.transform.position = mouseWorldPoint;
		}


		public override void StartIntro()
		{
			introAnimator.Play("IntroAnim");
			ringAnimator.Play("IntroRingLight");
			MasterAudio.PlaySoundAndForget("Extract_Substance_Start");
			// The ring starts full for the intro animation.
			ringImage.fillAmount = 1;

		}

		/// <summary>
		/// Empties the ring after the delay and clears isFounding, which is what lets the next scan
		/// start after a find.
		/// </summary>
		public IEnumerator SetRingAmountFalseWithDelay(float delay)
		{
			yield return new WaitForSeconds(delay);
			ringImage.fillAmount = 0;
			isFounding = false;
		}
		public override void StartGameplay()
		{
			mStartedGameplay = true;
			// Clamping uses the root position captured here; before this point gameFramePos is
			// zero, but the light handlers return early until gameplay starts.
			gameFramePos = minigameRoot.transform.position;
			for (int i = 0; i < itemsToFind.Count; i++)
			{
				itemsToFind[i].SetAlphaByCurve(0);
			}
		}

		/// <summary>
		/// Ignored before gameplay starts and after EndGameAnimation has turned gameplay off.
		/// </summary>
		private void itemIsFound(ItemToFind item)
		{
            
			if(!mStartedGameplay) return;
		
			Vector3 centerLight = uiLight.transform.position;
            
			// Feedbacks
			PositiveFeedback(centerLight);

			// Update item counter
			findCounter++;
			// Update visuals
			updateFoundItemsCounter();

			ringImage.fillAmount = 1;
			StartCoroutine("StartAnimFound");

			// The scan loop sound is stopped and replaced by the completed sound.
			MasterAudio.PlaySoundAndForget("Extract_Substance_Scan_Interrupted");
			MasterAudio.StopAllOfSound("Extract_Substance_Scan_Loop");
			MasterAudio.PlaySoundAndForget("Extract_Substance_Scan_Completed");
		// Check all items found



		// Finished
			if (findCounter == itemsToFind.Count)
			{

				// Completion is checked against the number of spawned items, while the label's
				// total is _itemCount, so if placement fell short the game can finish with the
				// label below its total.
				FoundLastElement();
		
				StartCoroutine("EndGameAnimation");
			}

		}

		/// <summary>
		/// Stops the ring fill, plays the ring particles, hides the ring after 0.4 s and schedules
		/// emptying it 0.49 s later, so about 0.89 s pass before another scan can begin.
		/// </summary>
		public IEnumerator StartAnimFound()
		{
			mStartRingAnim = false;
			ringsPatricleSystem.Play(true);
			yield return new WaitForSeconds(0.4f);
			ringAnimator.Play("HideRingAnim");

			StartCoroutine("SetRingAmountFalseWithDelay", 0.49f);
		

		}


		bool mStartRingAnim;
		float mTimeCounterForVisibleRingAnim;

		/// <summary>
		/// Starts a scan and returns true. If gameplay hasn't started, or a scan or found sequence
		/// is already running, it returns false and changes nothing.
		/// </summary>
		public bool StartVisibleItem(ItemToFind item)
		{
		
			if(!mStartedGameplay || isFounding) return false;
			isFounding = true;
			mStartRingAnim = true;
			mTimeCounterForVisibleRingAnim = 0;
			Color currColor = ringImage.color;

			MasterAudio.PlaySoundAndForget("Extract_Substance_Scan_Interrupted");
			MasterAudio.PlaySoundAndForget("Extract_Substance_Scan_Loop");

			// Restores the ring's full alpha for the scan.
			currColor.a = 1;
			ringImage.color = currColor;
			return true;
		}

		private void UpdateVisibleItem()
		{
			mTimeCounterForVisibleRingAnim += Time.deltaTime;
			// Fill rises linearly with elapsed time: with analysisDuration 3, the ring is half
			// full after 1.5 s.
			float aux = (mTimeCounterForVisibleRingAnim / analysisDuration);
			ringImage.fillAmount = Mathf.Clamp(aux, 0, 1f);
        
			//stop anim
			if (mTimeCounterForVisibleRingAnim >= analysisDuration)
			{
				// Reaching the duration only stops the fill; the counter is reset for the next
				// scan.
				mTimeCounterForVisibleRingAnim = 0;
				mStartRingAnim = false;
			}
		}

		/// <summary>
		/// Cancels a running scan: it empties the ring, clears isFounding so another scan may
		/// start, and stops the loop sound.
		/// </summary>
		private void HideVisibleItem(ItemToFind item)
		{
			if(!mStartedGameplay) return;
			isFounding = false;
			mStartRingAnim = false;
			ringImage.fillAmount = 0;

			MasterAudio.PlaySoundAndForget("Extract_Substance_Scan_Interrupted");
			MasterAudio.StopAllOfSound("Extract_Substance_Scan_Loop");

			mTimeCounterForVisibleRingAnim = 0;
		}


		private void updateFoundItemsCounter()
		{
			// Shows found over requested, e.g. 2/5.
			foundItemsLabel.text = string.Format("{0}/{1}",findCounter, RLDData._itemCount);
		}

		#endregion
		/// <summary>
		/// True from the start of a scan until it is cancelled or the found ring has emptied; it
		/// blocks overlapping scans.
		/// </summary>
		bool isFounding;
		public IEnumerator EndGameAnimation()
		{
			yield return new WaitForSeconds(0.33f);
			// Each item plays its end animation with its own done sound; after a further 0.7 s,
			// input is disabled and Completed is called.
			for (int i = 0; i < itemsToFind.Count; i++)
			{
				itemsToFind[i].PlayEndAnim();
				MasterAudio.PlaySoundAndForget("Extract_Substance_Done");
			}
			yield return new WaitForSeconds(0.7f);
			mStartedGameplay = false;
			Completed();
		}

		#region Random logic

		[Serializable]
		public class RLD : ExtractSubstancePresets.Preset
		{
			public Texture2D _mainTexture;

			[ToolTip("Offset applied on the computed random seed.")]
			public int _seedOffset = 0;
			[ToolTip("Elements Pool. Picks randomly \"ItemCount\" elements in this pool.")]
			public Sprite[] _elements = new Sprite[] { };

			// New Logic
			public List<Vector3> itemsPositionList;
			public List<float> itemsRotationList;
			public List<Vector3> itemsNewCenterList;

			/// <summary>
			/// Only these four fields feed the seed. Equal values give the same layout, and
			/// changing _seedOffset gives a new one. The textures, the element pool and the
			/// minigame's visibility and rotation settings don't change it.
			/// </summary>
			public override int GetHashCode()
			{
				int code = _seedOffset.GetHashCode() ^
				           _repulsionFactorPercent.GetHashCode() ^
				           _itemCount.GetHashCode() ^
				           _sizePercent.GetHashCode();

				return code;
			}
		}

		public void ClearItemsPositions(ExtractSubstanceMinigame.RLD mRLD)
		{
			// Only positions and rotations are cleared; itemsNewCenterList is left as it is.
			mRLD.itemsPositionList.Clear();
			mRLD.itemsRotationList.Clear();

		}
		public void PreparePositionsForItems2(ExtractSubstanceMinigame.RLD mRLD, ExtractSubstanceMinigame es)
		{
			// Seeding from the settings' hash makes the generated layout repeat for equal
			// settings.
			UnityEngine.Random.seed = mRLD.GetHashCode();
			Texture2D mainTexture = mRLD._mainTexture;

			SetPositions(mainTexture, mRLD, es);
		}

		bool SetPositions(Texture2D mainTexture, ExtractSubstanceMinigame.RLD mRLD, ExtractSubstanceMinigame es)
		{

			int imageForItemIndex = 0;
			// Target count, reduced by any positions already present; after ClearItemsPositions
			// this equals _itemCount.
			int itemCountLimit = mRLD._itemCount - mRLD.itemsPositionList.Count;
			int maxLengthCoefficient = 0;
			// Each failed attempt but the last clears everything and retries with a larger
			// coefficient, up to 20 times. The last attempt's items are kept, so there may be
			// fewer than requested.
			while (mRLD.itemsPositionList.Count < itemCountLimit && maxLengthCoefficient < MaxSolutionRetries)
			{
				// Rounds pass 1 to 20 as the coefficient. Each success advances the element index
				// cyclically, which matches the order in which PrepareMinigame hands out sprites.
				if (FindPointsInSolution(mainTexture, mRLD, es,imageForItemIndex, maxLengthCoefficient+1))
				{
					imageForItemIndex++;
					if (imageForItemIndex >= mRLD._elements.Length)
					{
						imageForItemIndex = 0; 
					}
				}
				else
				{

					// A failed placement widens the allowed range for the next round and restarts
					// the layout from the first element.
					maxLengthCoefficient++;
					imageForItemIndex = 0;
					if (maxLengthCoefficient < MaxSolutionRetries) ClearItemsPositions(mRLD);
				}

				if (maxLengthCoefficient == MaxSolutionRetries)
				{
					/// The level could not be generated, try with different params.
					if (UnityEngine.Debug.isDebugBuild) UnityEngine.Debug.LogError("Could not find a solution within a reasonable time with the selected parameters");

				}
			}
			// Returns true whether or not every item was placed.
			return true;
		}

		/// <summary>
		/// Walks outward from (nX, nY) along the four axis directions, up to the half sizes. For
		/// each direction it records the furthest step whose pixel is above AlphaThreshold, as a
		/// fraction of that half length; transparent gaps before that step don't lower it.
		/// </summary>
		float VerifyVisibility(int nX, int nY, int halfWidth, int halfHeight, Texture2D mainTexture)
		{
			Color pixel;
			float visRight=0f;
			float visUp=0f;
			float visLeft = 0f;
			float visDown = 0f;
			for (int i = 0; i <= halfWidth; i++)
			{
				// Pixels past the texture edge are read according to the texture's wrap mode, and
				// GetPixel needs the texture to be CPU-readable.
				pixel = mainTexture.GetPixel(i + nX, nY);
				if (pixel.a > AlphaThreshold)
				{
					visRight = (float)i/ (float)halfWidth;
				}
				
				pixel = mainTexture.GetPixel(-i + nX, nY);
				if (pixel.a > AlphaThreshold)
				{
					visLeft = (float)i / (float)halfWidth;
				}
			}
			for (int i = 0; i <= halfHeight; i++)
			{
				pixel = mainTexture.GetPixel(nX, i + nY);
				if (pixel.a > AlphaThreshold)
				{
					visUp = (float)i/ (float)halfHeight;
				}
				
				pixel = mainTexture.GetPixel(nX, -i + nY);
				if (pixel.a > AlphaThreshold)
				{
					visDown = (float)i / (float)halfHeight;
				}
			}

			// Averages right and left, averages up and down, then multiplies the two. For example,
			// right 10/10 and left 5/10 give 0.75, and with full vertical reach the result is
			// 0.75, which passes a visibilityPercent of 75.
			return (visRight + visLeft)/2f * ((visUp + visDown)/2f);
		}

		/// <summary>
		/// Tries up to MaxPointRetries random pixels for one item, using one random angle for all
		/// of them, and adds the first acceptable centre and its angle to the lists.
		/// </summary>
		private bool FindPointsInSolution(Texture2D mainTexture, RLD mRLD, ExtractSubstanceMinigame es, int imageForItemIndex, int maxLengthCoefficient)
		{
			int startW = 0;
			int endW = mainTexture.width;

			int startH = 0;
			int endH = mainTexture.height;


			float itemAngle = UnityEngine.Random.Range(-es.maxRotationDegrees, es.maxRotationDegrees);

			int CyclesCount = 0;
			while (CyclesCount < MaxPointRetries)
			{
				CyclesCount++;
                
				int pX = UnityEngine.Random.Range(startW, endW);
				int pY = UnityEngine.Random.Range(startH, endH);

				Texture2D smallTex = mRLD._elements[imageForItemIndex].texture;

        
				Vector2 SF = new Vector2(smallTex.width, smallTex.height);

				// The repulsion part shrinks as the rounds go on: round 1 gives 19/20 and round 20
				// gives 0, leaving only the light width.
				float percentOfRectSizeForLightStay = (MaxSolutionRetries-maxLengthCoefficient)/(float)MaxSolutionRetries;
				// With light width 200, a 60×80 sprite (diagonal 100), repulsion 50 and round 1,
				// the ignore distance is 200 + 200·0.95·0.5 = 295 and the outer distance is 295 +
				// 50·1 = 345. The sprite size is not scaled by _sizePercent.
				float lengthForIgnoreOtherItem = uiLight.GetComponent<RectTransform>().sizeDelta.x + SF.magnitude*2 * percentOfRectSizeForLightStay * (mRLD._repulsionFactorPercent / 100f);
				float lengthForOtherItem = lengthForIgnoreOtherItem + SF.magnitude *0.5f* maxLengthCoefficient;

				// Converts to centre-origin coordinates with integer division: on a 1024-wide
				// texture, pX 700 becomes 188.
				Vector3 col3vector = new Vector3(pX - mainTexture.width / 2, pY - mainTexture.height / 2, 0);

				Color col = mainTexture.GetPixel(pX, pY);


				if (col.a > AlphaThreshold)
                {
                    

					float visibilityInCenter = 1;
					// With visibilityPercent 0 the ray check is skipped and the point counts as
					// fully visible.
					if (es.visibilityPercent + float.Epsilon > 0)
					{
						visibilityInCenter = VerifyVisibility(pX, pY,(int)(SF.x/2f), (int) (SF.y/2f), mainTexture);
					}
					if(visibilityInCenter*100f >= (es.visibilityPercent - float.Epsilon))
					{
							

						bool isFoundForLightStay = false;
						bool isFoundForOtherItems = false;

						// The first item only needs an opaque, visible spot.
						if (mRLD.itemsPositionList.Count == 0)
						{
							isFoundForOtherItems = true;
						}

						foreach (Vector3 currPointToVerify in mRLD.itemsPositionList)
						{
							Vector3 V = col3vector;

							float dist = (V - currPointToVerify).magnitude;
							if (dist < lengthForIgnoreOtherItem)
							{
								isFoundForLightStay = true;
							}

							if (dist < lengthForOtherItem)
							{
								isFoundForOtherItems = true;
							}
						}

						// A point is kept only if no item lies closer than the ignore distance and
						// at least one lies within the outer distance. Each new item therefore
						// sits in a band around an earlier one, e.g. between 295 and 345 from it.
						if (!isFoundForLightStay && isFoundForOtherItems)
						{
							mRLD.itemsPositionList.Add(col3vector);
							mRLD.itemsRotationList.Add(itemAngle);
							return true;
						}
					}
                }
			}
			// False once every sample has failed, which makes SetPositions start a wider round.
			return false;
		}

		private bool checkOtherItems(int x, int y, ExtractSubstanceMinigame.RLD mRLD, Texture2D smallTex)
		{
			Vector2 V = new Vector2(x, y);

			int width = smallTex.width;
			if (smallTex.height > width)
			{
				width = smallTex.height;
			}
			width = (int)(width / 100f * mRLD._sizePercent);

			int minDist = 0;

			int imageIter = 0;

			for (int i = 0; i < mRLD.itemsPositionList.Count; i++)
			{
				//getting max of width or height
				int width2 = mRLD._elements[imageIter].texture.width;
				if (mRLD._elements[imageIter].texture.height > width2)
				{
					width2 = mRLD._elements[imageIter].texture.height;
				}
				width2 = (int)(width2 / 100f * mRLD._sizePercent);

				//Getting max of widths of two items
				minDist = width;
				if (minDist < width2)
				{
					minDist = width2;
				}

				//Check the distance of two items

				Vector2 column = (Vector2)mRLD.itemsPositionList[i];
				var dist = Vector2.Distance(V, column);

				if (dist < width)
				{
					return false;
				}

				imageIter++;
				if (imageIter >= mRLD._elements.Length)
				{
					imageIter = 0;
				}
			}
			return true;
		}

		private bool IsMinimalVisibleItem(float posX, float posY, Texture2D smallTex, Texture2D mainTex, float itemAngle, ExtractSubstanceMinigame.RLD mRLD, ExtractSubstanceMinigame es, bool resCheckOtherItems)
		{
			int numPixelsVisible = 0;
			int numPixelsVisibleAndInMain = 0;

			float width = ((float)smallTex.width / 100f * mRLD._sizePercent);
			float height = ((float)smallTex.height / 100f * mRLD._sizePercent);

			int minWidth = (int)width;
			int maxWidth = 0;
			int minHeight = (int)height;
			int maxHeight = 0;
			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					float x2 = (float)x / width * smallTex.width;
					float y2 = (float)y / height * smallTex.height;
					Color pixelforItem = smallTex.GetPixel((int)x2, (int)y2);
					if (pixelforItem.a > 0)
					{
						numPixelsVisible++;
					}

					//Rotation item
					float js2_X = x - width / 2f;
					float js2_Y = y - height / 2f;

					float xR2 = js2_X * Mathf.Cos(itemAngle * Mathf.Deg2Rad) - js2_Y * Mathf.Sin(itemAngle * Mathf.Deg2Rad);
					float yR2 = js2_X * Mathf.Sin(itemAngle * Mathf.Deg2Rad) + js2_Y * Mathf.Cos(itemAngle * Mathf.Deg2Rad);


					js2_X = xR2;
					js2_Y = yR2;
                
					float posX2 = posX + js2_X;
					float posY2 = posY + js2_Y;
                
					float colX = posX2 + mainTex.width / 2f;
					float colY = posY2 + mainTex.height / 2f;

					if (colX < 0 || colX > mainTex.width || colY < 0 || colY > mainTex.height)
					{
						//go to next pixel
						continue;
					}

					//Check mainDampener pixel
					Color pixelForItemIfMainMask = mainTex.GetPixel((int)colX, (int)colY);
					if (pixelforItem.a > 0 && pixelForItemIfMainMask.a > 0)
					{
						numPixelsVisibleAndInMain++;

						if (x < minWidth)
						{
							minWidth = x;
						}

						if (x > maxWidth)
						{
							maxWidth = x;
						}

						if (y < minHeight)
						{
							minHeight = y;
						}

						if (y > maxHeight)
						{
							maxHeight = y;
						}

					}
				}


			}


			float itemVisibilityMainAndRenderedMask = (float)numPixelsVisibleAndInMain/(float)numPixelsVisible * 100;

			//Check visibility of item in main
			if (itemVisibilityMainAndRenderedMask < es.visibilityPercent)
			{
				return false;
			}
			
			if (resCheckOtherItems)
			{
				if (posX != 0 || posY != 0)
				{
					float center_maxMinWidth = (minWidth + maxWidth)/2f;
					float center_maxMinHeight = (minHeight + maxHeight)/2f;

					center_maxMinWidth -= width/2f;
					center_maxMinHeight -= height/2f;

					float xR2 = center_maxMinWidth * Mathf.Cos(itemAngle * Mathf.Deg2Rad) - center_maxMinHeight * Mathf.Sin(itemAngle * Mathf.Deg2Rad);
					float yR2 = center_maxMinWidth * Mathf.Sin(itemAngle * Mathf.Deg2Rad) + center_maxMinHeight * Mathf.Cos(itemAngle * Mathf.Deg2Rad);

					Vector3 newCenter = new Vector3(xR2, yR2, 0);
					mRLD.itemsNewCenterList.Add(newCenter);
				}
			}
			return true;
		}
		#endregion
	}
}
