/*
 * Builds a clickable scene from a text config in which each block gives an element name, a
 * position in a 1024x768 layout and a depth. Start parses those blocks, sorts them by depth and
 * creates one UI image per element, scaled into the items wrapper. The name prefix sets each
 * element's role: AN_ entries are candidate answers and one is picked with the seeded random, BG_
 * is the static background, and every other prefix is a clickable false item. The element whose
 * texture matches the picked answer becomes the true item. Clicks go through ProcessItemClick,
 * which either counts a find, peels off items overlapping the true item, or shows a directional
 * hint, and it ignores clicks until StartGameplay sets mStartedGameplay.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Minigames.StealInfo
{
	public class StealInfoMinigame : BaseMinigame<StealInfoMinigame.RLD> 
	{
		[Serializable]
		public class RLD : StealInfoPresets.Preset
		{
			/// <summary>
			/// Supplies mConfig, the text parsed by parseInfo, and mElements, the textures looked
			/// up by element name.
			/// </summary>
			public Location mLocation;
			/// <summary>
			/// Texture shown for the chosen answer item in place of its own element texture.
			/// </summary>
			public Texture2D mObjectToFind;
			/// <summary>
			/// Seeds MyRandom in Start, so the same seed and config always pick the same answer.
			/// </summary>
			public int seed;		}

		// Settings.
		public AnimationCurve elementTransition;
		public int anglePrecision = 90;
		public float arrowDuration = 1f;
		public float cooldownDuration = 1f;
		private List<ItemSteal> mItems = new List<ItemSteal>();
		/// <summary>
		/// Reference layout size that config coordinates are written in; items are scaled by the
		/// smaller of the wrapper-to-layout width and height ratios.
		/// </summary>
		private Vector2 mEtalonSize = new Vector2(1024, 768);

		public GameObject itemsWrapper;
		public GameObject itemPrefab;
		public GameObject hintPrefab;
		public ParticleSystem particles;
		public RectTransform backgroundRect;

		public Transform mTutorialPosition;

		[SerializeField]
		private GameObject mStackHint;

		private GameObject mTargetObj;
		private GameObject mAnswerObj;
		private List<InstantiateItem> mInstantiateItems;
		/// <summary>
		/// Number of true items matched during instantiateObjects; the game ends when
		/// mFoundItemCount reaches it.
		/// </summary>
		private int mStealItemCount = 0;
		private int mFoundItemCount = 0;
		private HintSteal mHint;
		private System.Random MyRandom;

		private BelsaZa.TutorialPointingHandView mTutorialHandView;
		private bool mStartedGameplay = false;
		private bool mFirstClick = true;
		/// <summary>
		/// Cleared on each accepted click; within this class only the hint branches of
		/// ProcessItemClick turn it back on.
		/// </summary>
		private bool mCanClickItem = true;
		public bool CanClickItem
		{
			get { return mCanClickItem; }
			set { mCanClickItem = value; }
		}

		// Stuff manages stacking hints over elements.
		private ItemSteal mTrueItem;
		/// <summary>
		/// Items whose shrunken bounds overlap the true item; clicking one counts as clicking the
		/// true item. GenerateTrueItemStack appends without clearing, so entries from an earlier
		/// true item remain.
		/// </summary>
		private List<ItemSteal> mStackedWithTrueItem = new List<ItemSteal>();
		/// <summary>
		/// Item that takes the true role on the first click; it is set once and never reset.
		/// </summary>
		private ItemSteal mFallbackTrueItem;
		/// <summary>
		/// Both boxes are shrunk to 70 percent, so two 100-wide items count as stacked only when
		/// their centres are at most 70 apart horizontally, and likewise vertically. Also reused as
		/// the end delay in seconds.
		/// </summary>
		private const float BoundIntersectRatio = 0.7f;

		public override void Start()
		{
			CanvasRefresh.ForceRefresh(GetComponentInChildren<Canvas>());

			// The seed must be set and the config parsed before instantiateObjects picks the
			// answer; ManageStackedObjects runs after base.Start and needs mItems already filled.
			MyRandom = new System.Random(RLDData.seed);
			mInstantiateItems = new List<InstantiateItem>();

			parseInfo();
			instantiateObjects();

			base.Start();

			ManageStackedObjects();

			MinigameController.Ready();
		}

		private void instantiateObjects()
		{
			List<InstantiateItem> answers = new List<InstantiateItem>();
			for(int i = 0; i < mInstantiateItems.Count; i++)
			{
				if(mInstantiateItems[i].IsAnswer)
				{
					answers.Add(mInstantiateItems[i]);
				}
			}

			// Requires at least one AN_ entry; with an empty list the index is out of range and
			// this throws.
			InstantiateItem rndAnswer = (InstantiateItem)answers[ MyRandom.Next(answers.Count) ];

			// Making sure prefix AN_ removed while comparing.
			string target = rndAnswer.SpriteName.Replace("AN_", string.Empty).Trim();

			for(int i = 0; i < mInstantiateItems.Count; i++)
			{
				// Trying to get texture we need.
				Texture2D targetTexture = null;

				// If several elements share the name, the last one wins; with no match the item is
				// skipped and an error is logged.
				for(int j = 0; j < RLDData.mLocation.mElements.Length; j++)
				{
					if(mInstantiateItems[i].SpriteName == RLDData.mLocation.mElements[j].name)
					{
						targetTexture = RLDData.mLocation.mElements[j];
					}
				}

				if(targetTexture != null)
				{
					// Only the randomly chosen answer is built and other AN_ entries are skipped;
					// Equals is the default reference comparison because InstantiateItem does not
					// override it.
					if(!mInstantiateItems[i].IsAnswer || (mInstantiateItems[i].IsAnswer && mInstantiateItems[i].Equals(rndAnswer)))
					{
						if(mInstantiateItems[i].IsAnswer)
						{
							targetTexture = RLDData.mObjectToFind;
						}

						Sprite targetSprite = CreateSprite(targetTexture);
						GameObject instance = InstantiateObject();

						// Calculating new position.
						var itemsWrapperTransform = itemsWrapper.GetComponent<RectTransform>();
						var mainBoxPos = itemsWrapperTransform.position;
						var mainBoxRect = itemsWrapperTransform.rect;
						// Example: a 2048x1536 wrapper gives min(2, 2) = 2, so every config
						// coordinate and texture size is doubled.
						float sizeCoeff = Mathf.Min(mainBoxRect.width / mEtalonSize.x, mainBoxRect.height / mEtalonSize.y);
						var offsetPos = CalculateOffset(ref mainBoxPos, ref mainBoxRect) ;

						// Config Y grows downward, so it is flipped against the layout height:
						// with a coefficient of 2, the config point (100, 68) becomes (200, 1400)
						// before the offset is added.
						Vector3 newPos = new Vector3(mInstantiateItems[i].Position.x * sizeCoeff, 
						                             (mEtalonSize.y - mInstantiateItems[i].Position.y) * sizeCoeff,
						                             mInstantiateItems[i].Position.z) + offsetPos;
						// Depth affects draw order only through the sort; every instance gets the
						// same z.
						newPos.z = 10;
						instance.transform.localPosition = newPos;

						var instanceRect = instance.GetComponent<RectTransform>();
						instanceRect.localScale = new Vector3(1f, 1f, 1f);
						instanceRect.sizeDelta = new Vector2(targetTexture.width * sizeCoeff, targetTexture.height * sizeCoeff);

						instance.GetComponent<Image>().sprite = targetSprite;
						
						ItemSteal itemSteal = instance.GetComponent<ItemSteal>();
						itemSteal.mg = this;
						itemSteal.type = mInstantiateItems[i].getType();
						// Set correct position if background or answer.
						if(mInstantiateItems[i].IsBackground)
						{
							backgroundRect.gameObject.transform.localPosition = newPos;
							// The background frame is 18 units larger than the scaled texture in
							// each dimension.
							backgroundRect.sizeDelta = new Vector2(targetTexture.width * sizeCoeff + 18, targetTexture.height * sizeCoeff + 18);
						}
						else if(mInstantiateItems[i].IsAnswer)
						{
							mAnswerObj = instance;

							// The answer stays invisible at zero scale until ShowAtPosition
							// reveals it on a find.
							instance.transform.localScale = Vector3.zero;

							Vector3 pos = instance.transform.position;
							pos.z = -75;
							particles.transform.position = pos;
						}

						// If this is true item, we set as trueItem.
						if(targetTexture.name.Equals(target))
						{
							itemSteal.type = ItemSteal.Type.trueItem;
							mTargetObj = instance;
							mStealItemCount++;
						}
						
						// Items still typed as background or answer stay out of mItems, so they
						// take no part in stacking or fallback selection.
						if(itemSteal.type != ItemSteal.Type.staticFalseItem && itemSteal.type != ItemSteal.Type.answer)
						{
							mItems.Add(itemSteal);
						}
					}
				}
				else
				{
					UnityEngine.Debug.LogError("Texture not found!");
				}
			}

			// Items were created in ascending depth, and later siblings draw on top in Unity UI,
			// so the hint, stack hint and answer are created or moved after them to stay in front.
			InstantiateHint();

			if(mStackHint != null)
			{
				mStackHint.transform.SetAsLastSibling();
				mStackHint.GetComponent<ItemSteal>().mg = this;
			}

			if(mAnswerObj != null)
			{
				mAnswerObj.transform.SetAsLastSibling();
			}
		}

		/// <summary>
		/// Finds the bottom-left corner of the largest 4:3 area centred on the wrapper position.
		/// Example: a 2048x2000 wrapper at the origin is width-limited (2 &lt;= 2.6), so the offset
		/// is (-1024, -768) and the area is 2048x1536.
		/// </summary>
		private Vector3 CalculateOffset(ref Vector3 mainBoxPos, ref Rect mainBoxRect)
		{
			Vector3 offsetPos = Vector3.zero;

			if (mainBoxRect.width / mEtalonSize.x <= mainBoxRect.height / mEtalonSize.y)
			{
				offsetPos = new Vector3(mainBoxPos.x - mainBoxRect.width / 2,
				                        mainBoxPos.y - (mEtalonSize.y / mEtalonSize.x) * mainBoxRect.width / 2,
				                        mainBoxPos.z);
			}
			else
			{
				offsetPos = new Vector3(mainBoxPos.x - (mEtalonSize.x / mEtalonSize.y) * mainBoxRect.height / 2,
				                        mainBoxPos.y - mainBoxRect.height / 2,
				                        mainBoxPos.z);
			}

			return offsetPos;
		}

		private GameObject InstantiateObject()
		{
			GameObject instance = Instantiate(itemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			instance.transform.SetParent(itemsWrapper.transform);
			instance.SetActive(true);
			return instance;
		}

		private static Sprite CreateSprite(Texture2D texture)
		{
			Rect rec = new Rect();
			rec.width = texture.width;
			rec.height = texture.height;
			// The sprite covers the whole texture, with its pivot at the bottom-left corner.
			Sprite targetSprite = Sprite.Create(texture, rec, new Vector2(0, 0));
			return targetSprite;
		}

		private void InstantiateHint()
		{
			GameObject hintObject = Instantiate(hintPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			hintObject.SetActive(true);
			hintObject.transform.SetParent(itemsWrapper.transform);
			mHint = hintObject.GetComponent<HintSteal>();
		}

		private void parseInfo()
		{
			// Trim on each piece also drops a trailing carriage return left by Windows line
			// endings.
			string[] mLines = RLDData.mLocation.mConfig.text.Split( new char[] {'\n'} );
			for(int i=0; i < mLines.Length;)
			{
				// Because file format is:
				// [ELEMENT_NAME]
				// POINTX = x
				// POINTY = y
				// DEPTH = z
				// [empty string]
				// [empty string]

				if(i + 3 < mLines.Length)
				{
					Vector3 tVect = Vector3.zero;
					// We should normalize this string by deleting "[" "]" symbols
					// to get origin format: ELEMENT_NAME.
					string mItemName = mLines[i].Replace("[", String.Empty).Replace("]", String.Empty).Trim();
					// Spit prefix from string;
					string mPrefix = mItemName.Remove(mItemName.IndexOf('_'),mItemName.Length - mItemName.IndexOf('_'));
					// X, Y and Z are written in US number format, so we
					// parse them with the US culture info. 
					tVect.x = System.Convert.ToSingle(mLines[i+1].Replace("POINTX = ", String.Empty).Trim(), new System.Globalization.CultureInfo("en-US"));
					tVect.y = System.Convert.ToSingle(mLines[i+2].Replace("POINTY = ", String.Empty).Trim(), new System.Globalization.CultureInfo("en-US"));
					tVect.z = System.Convert.ToSingle(mLines[i+3].Replace("DEPTH = ", String.Empty).Trim(), new System.Globalization.CultureInfo("en-US"));
					
					mInstantiateItems.Add(new InstantiateItem(mItemName, tVect, mPrefix));
				}
					
				i = i + 6;
			}

			// Ascending depth sets instantiation order and therefore draw order; List.Sort is not
			// stable, so elements with equal depth may come out in any order.
			mInstantiateItems.Sort(delegate(InstantiateItem x, InstantiateItem y) 
			{
				return Comparer.Default.Compare(x.Position.z, y.Position.z);
			});
		}

		private void ManageStackedObjects()
		{
			int trueItemIndex = 0;

			// Picks the first true item in mItems; its index bounds the fallback search in
			// GenerateTrueItemStack.
			for (int i = 0; i < mItems.Count; i++)
			{
				if (mItems[i].type == ItemSteal.Type.trueItem)
				{
					mTrueItem = mItems[i];
					trueItemIndex = i;
					break;
				}
			}

			if (mTrueItem == null)
			{
				Debug.LogError("No TrueItem in scene.");
				return;
			}

			GenerateTrueItemStack(trueItemIndex);
		}

		/// <summary>
		/// Collects items overlapping the true item and picks a fallback: the first non-overlapping
		/// item after index, or mItems[index] if there is none. Example: mItems = [A, T, B, C] with
		/// T at 1, B overlapping, and A and C clear gives stack [B] and fallback C; A is skipped
		/// for being before index.
		/// </summary>
		public void GenerateTrueItemStack(int index = 0)
		{
			RectTransform trueTransform = (RectTransform)mTrueItem.gameObject.transform;
			Bounds trueItemBound = new Bounds(trueTransform.position, trueTransform.sizeDelta * BoundIntersectRatio);

			for (int i = 0; i < mItems.Count; i++)
			{
				if (mItems[i] == mTrueItem)
				{
					continue;
				}

				RectTransform itemTransform = (RectTransform)mItems[i].gameObject.transform;
				Bounds itemBound = new Bounds(itemTransform.position, itemTransform.sizeDelta * BoundIntersectRatio);

				if (trueItemBound.Intersects(itemBound))
				{
					mStackedWithTrueItem.Add(mItems[i]);
				}
				else if (i > index && mFallbackTrueItem == null)
				{
					mFallbackTrueItem = mItems[i];
				}
			}
			if (mFallbackTrueItem == null)
			{
				// When called from ManageStackedObjects this is the true item itself, so a later
				// ChangeTrueItem leaves the role on the same item.
				mFallbackTrueItem = mItems[index];
			}
		}

		public void ProcessItemClick(ItemSteal obj)
		{
			// Clicks are ignored until StartGameplay has run, and while a previous click holds the
			// lock.
			if(mStartedGameplay == false || mCanClickItem == false)
			{
				return;
			}
			
			mCanClickItem = false;

			// Mouse position converted to world space for hint and feedback placement.
			Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			switch (obj.type)
			{
				case ItemSteal.Type.trueItem:
					ClickTrueItem(pos, obj);
					obj.fadeOut(elementTransition);
					mHint.transform.SetAsLastSibling();
					break;

				// If we click on element on top of true item (stacking).
				case ItemSteal.Type.falseItem:
					MasterAudio.PlaySoundAndForget("Steal_Info_Click");
					MasterAudio.PlaySoundAndForget("Steal_Info_Take", 1f, 1f, 0.3f);
					obj.fadeOut(elementTransition);
					mHint.transform.SetAsLastSibling();
					
					// A false item lying over the true item counts as a hit on the true item once
					// peeled off; other false items only earn a hint.
					if(IsStacked(obj))
					{
						ClickTrueItem(pos, obj);
					}
					else
					{
						ShowHint(obj, pos);
						mCanClickItem = true;
					}
					break;

				case ItemSteal.Type.staticFalseItem:
					ShowHint(obj, pos);
					mCanClickItem = true;
					break;
			}

			// Runs after the switch, so ClickTrueItem still sees mFirstClick as true during the
			// very first click.
			if(mFirstClick)
			{
				mFirstClick = false;
				if(mTutorialHandView != null)
				{
					mTutorialHandView.CloseGui();
				}
			}
		}
		
		private void ShowHint(ItemSteal obj, Vector3 pos)
		{
			// The last argument tells the hint whether the clicked item was a false item rather
			// than the background.
			mHint.showHint(pos, mTargetObj.transform.position, itemsWrapper.GetComponent<RectTransform>().rect.width, anglePrecision, arrowDuration, cooldownDuration, obj.type == ItemSteal.Type.falseItem);

			MissedFeedback(pos);
		}

		private void CheckMinigameEnd()
		{
			// Finishing blocks clicks at once, then Completed runs after a 0.7 second delay.
			if(mFoundItemCount == mStealItemCount)
			{
				mStartedGameplay = false;
				FoundLastElement();
				StartCoroutine(finishGame(BoundIntersectRatio));
			}
		}

		/// <summary>
		/// On the very first click the true item is never scored: the role moves to the fallback
		/// item and a hint points there. Any later click counts a find, reveals the answer over the
		/// true item and plays particles.
		/// </summary>
		private void ClickTrueItem(Vector3 pos, ItemSteal obj)
		{
			PositiveFeedback(pos);
			
			if (mFirstClick)
			{
				ChangeTrueItem();
				ShowHint(obj, pos);
			}
			else
			{
				mFoundItemCount++;
				mAnswerObj.GetComponent<ItemSteal>().ShowAtPosition(mTrueItem.gameObject.transform.position);
				StartCoroutine(playParticle(0.4f));
				MasterAudio.PlaySoundAndForget("Steal_Info_Click");
				MasterAudio.PlaySoundAndForget("Steal_Info_Take", 0.5f, 1f, 0.3f);
				MasterAudio.PlaySoundAndForget("Steal_Info_Found_Object", 1f, 1f, 0.4f);
				CheckMinigameEnd();
			}
		}

		private void ChangeTrueItem()
		{
			// Replacing true item to the front.
			mTrueItem.type = ItemSteal.Type.falseItem;
			mTrueItem = mFallbackTrueItem;
			mTrueItem.type = ItemSteal.Type.trueItem;
			// mFallbackTrueItem is already set, so this only appends items overlapping the new
			// true item to the stack list.
			GenerateTrueItemStack(0);
			// Retargets later hints to the new true item.
			mTargetObj = mTrueItem.gameObject;
		}

		private bool IsStacked(ItemSteal item)
		{
			return mStackedWithTrueItem.Contains(item);
		}

		/// <summary>
		/// Stops the particles, moves them to the answer at z -7 and restarts them, with two frames
		/// between each step so each happens on a separate frame.
		/// </summary>
		IEnumerator playParticle(float time)
		{
			yield return new WaitForSeconds(time);

			Vector3 p = mAnswerObj.transform.position;
			p.z = -7;

			particles.Stop();

			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			particles.transform.position = p;

			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			particles.Play(true);
			yield return null;
		}
		
		IEnumerator finishGame(float time)
		{
			yield return new WaitForSeconds(time);
			mStartedGameplay = false;
			Completed();
			yield return null;
		}

		#region Replaying FTUEUtils
		public override void StartIntro()
		{
		}

		public override void StartGameplay()
		{
			// In the tutorial case gameplay starts only once the pointing hand view has been
			// shown, so clicks made before then are ignored.
			if(MinigameController is MinigameSceneController && FTUEUtils.IsInFTUECase && !CaseProgressionUtils.IsLKCase)
			{
				var tutorialModel = new BelsaZa.TutorialPointingHandModel.TutorialPointingConfig ((Vector2)mTutorialPosition.position, true, 0f, false, true, 0f);

				PromiseExtensions.Done(BelsaZa.GUIManager.ShowUI<BelsaZa.TutorialPointingHandView> (new BelsaZa.TutorialPointingHandModel(tutorialModel), action: (() => { }), clearStack: false, currentView: null, mutex: true, dontCloseView: false, zoomable: true)
					.Then(view => { mTutorialHandView = view; mStartedGameplay = true; }));
				return;
			}

			mStartedGameplay = true;
		}
		#endregion

		#region InstantiateItem
		/// <summary>
		/// Holds one parsed config block; the prefix before the first underscore decides its role.
		/// </summary>
		private class InstantiateItem
		{
			private string mPrefix;

			public InstantiateItem(string spriteName, Vector3 position, string prefix)
			{
				SpriteName = spriteName;
				Position = position;
				mPrefix = prefix;
			}

			public string SpriteName
			{
				get;
				set;
			}

			public Vector3 Position
			{
				get;
				set;
			}

			public bool IsAnswer
			{
				get
				{
					return mPrefix.Equals("AN");
				}
			}

			public bool IsBackground
			{
				get
				{
					return mPrefix.Equals("BG");
				}
			}

			/// <summary>
			/// BG maps to staticFalseItem, AN to answer, and any other prefix to falseItem.
			/// </summary>
			public ItemSteal.Type getType()
			{
				switch(mPrefix)
				{
					case "BG":
						return ItemSteal.Type.staticFalseItem;
					case "AN":
						return ItemSteal.Type.answer;
					default:
						return ItemSteal.Type.falseItem;
				}
			}
		}
		#endregion
	}
}
