/*
 * Builds and runs a minigame in which the player drags a magnifier mask over a field of moving
 * items and taps the hidden answers through it. At Start, a System.Random seeded from RLDData lays
 * out two layers: a dimmed, blurred background layer of decoys, and a sharp main layer where a
 * grid of decoys is partly turned into answers and gathered into clumps around them. Clump state
 * lives in the static ClumpData list, which is cleared before each layout; every item joins its
 * nearest clump and is pulled toward its center by a cohesion factor. After layout, the answers
 * under itemsContainer are counted into a found/total counter. Mask input arrives through the
 * OnDown/OnDrag/OnUp handlers, is ignored until StartGameplay sets mStartedGameplay, and the last
 * find plays the closing effects and calls Completed after a delay.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using CoreEngine;
using DarkTonic.MasterAudio;
using Taldavex;
using Random = UnityEngine.Random;

namespace Minigames.IsolateSubstance
{
    public partial class IsolateSubstanceMinigame : BaseMinigame<IsolateSubstanceMinigame.RLD>
    {
        /// <summary>
        /// Per-run settings that extend the preset with the decoy sprites, a color per decoy sprite
        /// index, the answer sprite and the seed that drives every myRandom draw in the layout.
        /// </summary>
        [Serializable]
        public class RLD : IsolateSubstancePresets.Preset
        {
            public Sprite[] decoyAssets;
            /// <summary>
            /// Indexed with the same index as decoyAssets; a decoy whose sprite index is past the
            /// end of this array is colored white.
            /// </summary>
            public Color[] colors;
            public Sprite answerAsset;
            /// <summary>
            /// Feeds myRandom in Start, so the same seed with the same settings and field size
            /// repeats the same layout.
            /// </summary>
            public int seed;
        }

        [ToolTip("General parameter. Movement in pixels based on a 1024x768 screen on the foreground.")]
        public float movementRange;

        [ToolTip("General parameter. The time it takes to do a full cycle of the movement.")]
        public float movementCycleDuration;

        /// <summary>
        /// Zero makes instantiateObjects return at once, so no background is built; otherwise
        /// ClearanceCurve turns it into the spacing between background decoys.
        /// </summary>
        [ToolTip("General parameter. The surface of the background covered by elements. 100% means there is no empty space.")]
        public float backgroundCoveragePercent = 50f;

        [ToolTip("General parameter. Brightness of the farthest background decoys.")]
        [Range(0f, 1f)]
        public float backgroundMinBrightness;

        [ToolTip("General parameter. Brightness of the closest background decoys.")]
        [Range(0f, 1f)]
        public float backgroundMaxBrightness;

        /// <summary>
        /// Evaluated at each background decoy's fartherCof to place its alpha between
        /// backgroundMinBrightness and backgroundMaxBrightness.
        /// </summary>
        [ToolTip("General parameter. Emulated fog factor.")]
        public AnimationCurve backgroundBrightnessFactor = new AnimationCurve();

        /// <summary>
        /// Bounds of the random percentage drawn in generateBackgroundObj; min may be larger than
        /// max, as the defaults show.
        /// </summary>
        [ToolTip("General parameter. Size of the farthest background decoys.")]
        [Range(0f, 100f)]
        public int backgroundMinDecoyScale = 90;

        [Range(0f, 100f)]
        [ToolTip("General parameter. Size of the closest background decoys.")]
        public int backgroundMaxDecoyScale = 50;

        /// <summary>
        /// Lower end of the blur values spread across blurMaterials; initializeMaterilas divides
        /// each value by 10 before passing it to the shader.
        /// </summary>
        [ToolTip("General parameter")]
        [Range(0f, 35f)]
        public float minBlurStrength = 1f;

        [ToolTip("General parameter")]
        [Range(0f, 35f)]
        public float maxBlurStrength = 1f;

        public IsolateSubstanceMinigame.MovementType movementType;

        public Text itemsCounter;
        /// <summary>
        /// Its rect is the play field for the main layout, the background scan and the mask
        /// clamping in MoveMask.
        /// </summary>
        public GameObject overlapImage;
        /// <summary>
        /// Every item is a clone of this prefab; its Image color is overwritten before each clone
        /// so the clone starts with that color, and its rect size is the base size for background
        /// decoys.
        /// </summary>
        public GameObject itemPrefab;
        public GameObject layer_1;
        public GameObject layer_2;
        public GameObject layer_3;
        public Animator introAnimator;
        public Animator maskAnimator;
        public ParticleSystem foundObjParticle;
        public ParticleSystem maskParticle;
        public ParticleSystem maskParticleFinish;
        /// <summary>
        /// calculateItems looks for answers among the direct children of this object.
        /// </summary>
        public GameObject itemsContainer;
        public GameObject MaskContainer;
        /// <summary>
        /// Its rect size sets both the answer inset in instantiateObjectsMainLayer and maskRadius;
        /// its position is sampled on each press.
        /// </summary>
        public GameObject uiMask;
        public MaskIsolate maskDraggableArea;
        /// <summary>
        /// MoveMask moves this object, not uiMask itself.
        /// </summary>
        public GameObject maskWrapper;
        /// <summary>
        /// Their start sizes are multiplied by magnifierScale once in Start.
        /// </summary>
        public ParticleSystem[] mParticlesSystems;

        /// <summary>
        /// Mask position at the start of a drag-area press; its z is reused for every MoveMask
        /// target.
        /// </summary>
        private Vector3 startWorldPoint;
        private Vector3 offsetForDragMask;
        /// <summary>
        /// foundItems over intruderCount is what updateItemsCounter shows; reaching equality ends
        /// the game.
        /// </summary>
        private int foundItems = 0;
        private int intruderCount;
        /// <summary>
        /// Answers not yet found; clickedItem removes entries, so checkVirus can only hit unfound
        /// answers.
        /// </summary>
        private List<GameObject> intruderItems;
        /// <summary>
        /// Set when a press on the mask lands on an unfound answer and cleared by any drag;
        /// OnUpMask only scores a find while it is still set.
        /// </summary>
        private bool isTuchedVirus = false;
        /// <summary>
        /// Answer hit by the last press; the release has to hit this same object.
        /// </summary>
        private GameObject targetObj;
        private bool mStartedGameplay = false;
        private float fieldWith;  // ширина поля, в котором можно перемещать маску
        private float fieldHeight; // высота поля, в котором можно перемещать маску
        private float maskRadius;  // радиус маски
        /// <summary>
        /// Refreshed from overlapImage on every MoveMask call before clamping.
        /// </summary>
        private float xPos;
        private float yPos;
        private Vector3 clickPos; // координаты клика на UI маски
        private Vector3 maskOffset; // сдвиг маске во всех направлениях

        // ---------------------- Generator

        private System.Random myRandom;
        
        /// <summary>
        /// Unblurred material for main-layer items.
        /// </summary>
        Material mainMaterial;

        /// <summary>
        /// Ordered from the least to the most blur; background decoys pick an entry by their depth.
        /// </summary>
        List<Material> blurMaterials = new List<Material>();

        /// <summary>
        /// Divisor for the red, green and blue of background colors, so white becomes about 0.48
        /// and background decoys read darker than main ones.
        /// </summary>
        float mBackgroundGrayFactor = 2.1f;

        /// <summary>
        /// Average decoy size from the last DistributeItems call, used to decide and perform tight
        /// packing.
        /// </summary>
        private float AvgWidth;
        private float AvgHeight;
        private bool FitRect;

        ClumpData Clumps;

        [SerializeField]
        Shader mShaderIsolate;

        /// <summary>
        /// Answer area and whole field from the last layout, kept for OnDrawGizmos.
        /// </summary>
        Rect mAnswersBorder;
        Rect mMainBorders;

        /// <summary>
        /// Layout record for one item, before and after its GameObject exists: size, center, depth
        /// factor, sprite, item type and color index.
        /// </summary>
        class InstantiateObj
        {
            /// <summary>
            /// Grid row from DistributeItems; CheckDistance compares it to find neighbors in the
            /// same row.
            /// </summary>
            public int row;
            public float width;
            public float height;
            public Vector3 pos;
            /// <summary>
            /// Depth between 0 and 1 for background decoys; main items keep the default 1.
            /// </summary>
            public float fartherCof;
            /// <summary>
            /// Point an answer was walked from in createAnswers; instantiateObjAroundPoint matches
            /// on it to find those answers.
            /// </summary>
            public Vector3 clampPos;

            public Sprite mAsset;
            public GameObject mObject;
            public ItemToIsolate.ItemType mType;
            public int mColorIndex;

            public InstantiateObj(float w, float h, Vector3 p, float c = 1f)
            {
                width = w;
                height = h;
                pos = p;
                fartherCof = c;
            }

            /// <summary>
            /// Box centered on pos with both sides scaled by tolerance; below 1 the boxes shrink,
            /// so items may overlap a little before counting as overlapping, and at 0 both collapse
            /// to points that intersect only at the same position.
            /// </summary>
            private Bounds Bounds(float tolerance)
            {
                return new Bounds(pos, new Vector3(width * tolerance, height * tolerance));
            }

            /// <summary>
            /// A null neighbor counts as no overlap, which lets callers pass the missing neighbor
            /// of a first row or column.
            /// </summary>
            public bool OverlapWith(InstantiateObj b, float tolerance)
            {
                if (b == null)
                    return false;
                return Bounds(tolerance).Intersects(b.Bounds(tolerance));
            }
        }

        private partial class ClumpInfo
        {
            // a constant that tells how much a clump influnces nearby "particles"
            private const float mass = 10f;


            /// <summary>
            /// Set once from an answer's position or a random point; items are pulled toward it.
            /// </summary>
            public Vector3 ClumpCenter;
            /// <summary>
            /// Filled by ClumpData.CalculateClumps with the same objects as the main layout list,
            /// so moving them here moves the items that InstantiateItems later creates.
            /// </summary>
            public List<InstantiateObj> mItems;
            public float StepRadius = 50f;
            /// <summary>
            /// Guards ApplyClumpForce so each clump is pulled in at most once; nothing shown sets
            /// it back to false.
            /// </summary>
            bool Formed;

            /// <summary>
            /// Passed in as 1 - overlapTolerance/100; it scales the minimum gap kept between
            /// neighbors in a clump.
            /// </summary>
            float mTolerance;

            Rect mDecoyBorders;
            Rect mAnswerBorders;

            public ClumpInfo(Vector3 pos, float tolerance, Rect answerBorders, Rect decoyBorders)
            {
                mItems = new List<InstantiateObj>();
                ClumpCenter = pos;
                Formed = false;
                mTolerance = tolerance;
                mAnswerBorders = answerBorders;
                mDecoyBorders = decoyBorders;
            }

            /// <summary>
            /// Perpendicular distance from p to the infinite line through p0 and p1: the absolute
            /// value of the line equation over the length of p0p1. With p0 (0,0), p1 (10,0) and p
            /// (3,4) it gives |10·4|/10 = 4; equal p0 and p1 make the divisor zero.
            /// </summary>
            public static float DistanceToRay(Vector2 p0, Vector2 p1, Vector2 p)
            {
                return Mathf.Abs((p0.y - p1.y) * p.x + (p1.x - p0.x) * p.y + (p0.x * p1.y - p1.x * p0.y)) /
                    Mathf.Sqrt(Mathf.Pow(p1.x - p0.x, 2f) + Mathf.Pow(p1.y - p0.y, 2));
            }

            /// <summary>
            /// Inverse-square pull with mass 10: an item 5 units away gets 10/25 = 0.4 and one 10
            /// away gets 0.1, so the strongest pull is from the nearest center. An item exactly on
            /// the center gets an infinite force.
            /// </summary>
            public float ClumpForce(InstantiateObj obj)
            {
                return mass / Mathf.Pow(Vector3.Distance(obj.pos, ClumpCenter), 2);
            }

            /// <summary>
            /// Linear scan; returns null for an empty list and, because the comparison is strict,
            /// keeps the earlier item on a tie.
            /// </summary>
            private InstantiateObj Closest(List<InstantiateObj> list, Vector3 pos)
            {
                InstantiateObj closest = null;
                float distance = float.MaxValue;
                foreach (var item in list)
                {
                    var dist = Vector3.Distance(pos, item.pos);
                    if (dist < distance)
                    {
                        distance = dist;
                        closest = item;
                    }
                }
                return closest;
            }

            /// <summary>
            /// Selection sort by distance to ClumpCenter: it takes the closest remaining item from
            /// a copy each round, so the cost grows with the square of the item count.
            /// </summary>
            public void SortByDistance()
            {
                var SortedList = new List<InstantiateObj>();
                var ListCopy = new List<InstantiateObj>(mItems);
                while (SortedList.Count < mItems.Count)
                {
                    var obj = Closest(ListCopy, ClumpCenter);
                    SortedList.Add(obj);
                    ListCopy.Remove(obj);
                }
                mItems = SortedList;
            }

            /// <summary>
            /// Pulls items inward nearest first, so each item is checked against items already
            /// settled closer to the center. Each item moves cohesion times its distance toward the
            /// center: at 100 units with cohesion 0.3 it moves 30 and ends at 70.
            /// </summary>
            public void ApplyClumpForce(float cohesion)
            {
                if (Formed)
                    return;
                SortByDistance();
                // Working copy in sorted order; ItemFormed collects the items already moved and
                // serves as obstacles.
                var ItemsToForm = new List<InstantiateObj>(mItems);
                var ItemFormed = new List<InstantiateObj>();
                while (ItemsToForm.Count > 0)
                {
                    var item = ItemsToForm[0];
                    ItemsToForm.Remove(item);
                    float distance = Vector3.Distance(ClumpCenter, item.pos);
                    float dis = distance * cohesion;
                    Vector3 newPos = Vector3.MoveTowards(item.pos, ClumpCenter, dis);
                    float newDist = Vector3.Distance(ClumpCenter, newPos);
                    // Nearest settled item to the item's old position; the first item has none, so
                    // it moves freely.
                    var closest = Closest(ItemFormed, item.pos);
                    if (closest != null)
                    {
                        float closestDist = Vector3.Distance(ClumpCenter, closest.pos);
                        // Half the diagonal, so this radius covers the whole rectangle at any
                        // rotation.
                        float itemRadius = Mathf.Sqrt(item.width * item.width + item.height * item.height) / 2;
                        float closestRadius = Mathf.Sqrt(closest.width * closest.width + closest.height * closest.height) / 2;
                        // Minimum gap, the tolerance times the average of the two radii: a 30x40
                        // item (radius 25) next to a 60x80 one (radius 50) with tolerance 0.8 must
                        // stay 0.8 × 37.5 = 30 away.
                        float dist = mTolerance * ((itemRadius + closestRadius) / 2);
                        // Triggers when the move would end no farther out than that neighbor, or
                        // within the minimum gap of it. newPos is then offered by ref to
                        // FindEmptySpaceOnOrbit with 32; only when that returns false is the item
                        // placed the minimum gap from the neighbor, along the line back toward its
                        // old position.
                        if ((newDist <= closestDist || Vector3.Distance(newPos, closest.pos) <= dist) &&
                            !FindEmptySpaceOnOrbit(item, closest.pos, ref newPos, ItemFormed, 32))
                        {
                            newPos = Vector3.MoveTowards(closest.pos, item.pos, dist);
                        }
                    }
                    item.pos = newPos;
                    ItemFormed.Add(item);
                }
                Formed = true;
            }

            /// <summary>
            /// True when the item's unrotated rectangle lies fully inside the answer or decoy
            /// border; an edge that only touches the border still counts as inside.
            /// </summary>
            private bool ObjectInBorders(InstantiateObj obj, bool isAnswer)
            {
                float w = obj.width / 2;
                float h = obj.height / 2;
                float l = obj.pos.x - w;
                float r = obj.pos.x + w;
                float b = obj.pos.y - h;
                float t = obj.pos.y + h;

                if (isAnswer)
                {
                    if (l < mAnswerBorders.xMin || r > mAnswerBorders.xMax ||
                        b < mAnswerBorders.yMin || t > mAnswerBorders.yMax)
                        return false;
                }
                else
                {
                    if (l < mDecoyBorders.xMin || r > mDecoyBorders.xMax ||
                        b < mDecoyBorders.yMin || t > mDecoyBorders.yMax)
                        return false;
                }
                return true;
            }

            /// <summary>
            /// First item in list whose box overlaps obj at mTolerance, or null when none does or
            /// the list is empty.
            /// </summary>
            private InstantiateObj overlapped(InstantiateObj obj, List<InstantiateObj> list)
            {
                InstantiateObj anOverlappedObj = null;
                if (list.Count > 0)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i].OverlapWith(obj, mTolerance))
                        {
                            anOverlappedObj = list[i];
                            break;
                        }
                    }
                }
                return anOverlappedObj;
            }
        }

        /// <summary>
        /// Assigns layout items to clumps and pulls them in. All state is static, so it works on
        /// whatever clumps have been added since the last Clear.
        /// </summary>
        private class ClumpData
        {
            // constant that tells how strong the clumps are attracting particles
            private const float GConst = 1f;

            /// <summary>
            /// Static, so clumps persist for the whole domain and are never cleared here. The
            /// minigame clears them before adding the clumps for a new run.
            /// </summary>
            static List<ClumpInfo> mClumps = new List<ClumpInfo>();

            public static List<ClumpInfo> Clumps { get { return mClumps; } }

            /// <summary>
            /// Recreates the list if it is null, then appends a new clump with the given tolerance
            /// and borders.
            /// </summary>
            public static void AddClump(Vector3 pos, float tolerance, Rect aBorders, Rect dBorders)
            {
                if (mClumps == null)
                    mClumps = new List<ClumpInfo>();
                ClumpInfo clump = new ClumpInfo(pos, tolerance, aBorders, dBorders);
                mClumps.Add(clump);
            }

            /// <summary>
            /// Each item joins the clump that pulls it hardest, which is the nearest clump center.
            /// If mClumps is empty, or every force is zero, bestInfo stays null and the item joins
            /// no clump.
            /// </summary>
            public static void CalculateClumps(List<InstantiateObj> data)
            {
                foreach (var obj in data)
                {
                    ClumpInfo bestInfo = null;
                    float bestForce = 0f;
                    foreach (var info in mClumps)
                    {
                        var force = info.ClumpForce(obj);
                        if (force > bestForce)
                        {
                            bestForce = force;
                            bestInfo = info;
                        }
                    }
                    if (bestInfo != null)
                        bestInfo.mItems.Add(obj);
                }
            }

            /// <summary>
            /// Zero cohesion leaves every item where DistributeItems put it; otherwise each clump
            /// pulls its own items in once.
            /// </summary>
            public static void FormClumps(float cohesion)
            {
                if (cohesion == 0f)
                    return;
                foreach (var info in mClumps)
                {
                    info.ApplyClumpForce(cohesion);
                }
            }
        }

        /// <summary>
        /// Eight step directions for the walking placement loops; resetDirections depends on their
        /// values being 0 to 7 in declaration order.
        /// </summary>
        private enum Direction
        {
            top,
            bottom, 
            left,
            right,
            left_top,
            right_bottom,
            left_bottom,
            right_top
        }

        
        /// <summary>
        /// Maps background coverage from 0 to 1 onto a fraction of field height used as spacing
        /// between background decoys; it starts at 1 and falls to 0, so higher coverage packs them
        /// tighter.
        /// </summary>
        public AnimationCurve ClearanceCurve = new AnimationCurve(new Keyframe(0f, 1f, -5.662971f, -5.662971f), new Keyframe(0.297456f, 0.259322f, -0.8425347f, -0.8425347f), new Keyframe(1f, 0f, -0.2405839f, -0.2405839f));
        /// <summary>
        /// Maps cohesionPercent/100 to the factor given to FormClumps; the default keys and
        /// tangents form a straight line, so by default the factor equals the percentage divided by
        /// 100.
        /// </summary>
        public AnimationCurve CohesionCurve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));

        /// <summary>
        /// Order matters: the seeded generator first, then materials, the background and the main
        /// layer, the mask sizing, and finally the answer count, which needs the created items.
        /// </summary>
        public override void Start()
        {

            // Created before any layout call, so every random draw below follows the seed.
            myRandom = new System.Random(RLDData.seed);
            // Gives the draggable mask area a reference back to this minigame.
            maskDraggableArea.game = this;

            // Materials must exist before either layer is built: background decoys pick from
            // blurMaterials and main-layer items use mainMaterial.
            initializeMaterilas();
            // maxClearence 50 lets the background scan run up to 50 units past the right and top
            // edges; virusInsert keeps its false default, so no answers are added to this layer.
            instantiateObjects(layer_2, 0.7f, 0f, 0f, 20, 50, Color.gray);  //задний фон
            instantiateObjectsMainLayer(layer_3);

            foundItems = 0;
            // Has to exist before calculateItems fills it.
            intruderItems = new List<GameObject>();
            // Center and size of the field that MoveMask uses to keep the mask inside.
            xPos = overlapImage.transform.position.x;
            yPos = overlapImage.transform.position.y;
            RectTransform overlapImageComponent = overlapImage.GetComponent<RectTransform>();
            fieldWith = overlapImageComponent.rect.width;
            fieldHeight = overlapImageComponent.rect.height;

            // Enlarges the mask container by the preset's magnifier scale, with z left at 1.
            MaskContainer.transform.localScale = new Vector3(RLDData.magnifierScale, RLDData.magnifierScale, 1f);
            Rect rectUIParentMask = uiMask.GetComponent<RectTransform>().rect;
            // Each listed particle system's start size is scaled by the same factor, so the
            // effects match the enlarged mask.
            foreach (var particle in mParticlesSystems)
            {
                particle.startSize *= RLDData.magnifierScale;
            }
            uiMask.GetComponent<RectTransform>().rect.Set(rectUIParentMask.xMin, rectUIParentMask.yMin, rectUIParentMask.width * RLDData.magnifierScale, rectUIParentMask.height * RLDData.magnifierScale);
            // Used by MoveMask as the inset from each field edge: a 100-wide mask rect at scale
            // 1.5 gives 150.
            maskRadius = uiMask.GetComponent<RectTransform>().rect.width * RLDData.magnifierScale;

            // Runs after both layers are built, because it counts the answers already placed under
            // itemsContainer.
            calculateItems();
            base.Start();

            MinigameController.Ready();
        }

        /// <summary>
        /// Builds up to 5 blur materials from minBlurStrength to maxBlurStrength. If the span is
        /// under 5, it builds span + 1: min 1 and max 3 give 3 materials with step round(2/3) = 1
        /// and values 1, 2, 3. With min 0 and max 20, the step is round(20/5) = 4, so the values
        /// are 0, 4, 8, 12 and a last one forced to 20. The defaults, min = max = 1, yield a single
        /// material at 1.
        /// </summary>
        private void initializeMaterilas()
        {
            int count = 5;
            float countMaxBlur;
            Material baseMaterial = itemPrefab.GetComponent<Image>().material;
            if ((maxBlurStrength - minBlurStrength) < count)
            {
                countMaxBlur = (maxBlurStrength - minBlurStrength) + 1;
            } else
            {
                countMaxBlur = count;
            }
  
            for (int i = 0; i < countMaxBlur; i++)
            {
                float blurValue;
                // The last material always takes the exact maximum, whatever the rounded step
                // would give.
                if ((i + 1) == countMaxBlur)
                {
                    blurValue = maxBlurStrength;
                } else
                {
                    blurValue = ((Mathf.RoundToInt((maxBlurStrength - minBlurStrength) / countMaxBlur) * i) + minBlurStrength);
                }

                // Each copy takes the prefab material's properties and changes only the blur size,
                // so every item shares the other shader settings.
                Material createdMaterial = new Material(mShaderIsolate);
                createdMaterial.CopyPropertiesFromMaterial(baseMaterial);
                createdMaterial.SetFloat("_blurSizeXY", blurValue / 10);
                blurMaterials.Add(createdMaterial);
            }

            mainMaterial = new Material(mShaderIsolate);
            mainMaterial.CopyPropertiesFromMaterial(baseMaterial);
            mainMaterial.SetFloat("_blurSizeXY", 0);
        }

        /// <summary>
        /// Lays out the main layer: a grid of decoyCount + answerCount items over the whole field,
        /// answerCount of them turned into answers inside the inset answer area, clumps centered on
        /// the answers and then on random points, and finally a GameObject for each item.
        /// </summary>
        private void instantiateObjectsMainLayer(GameObject layer)
        {
            var field = overlapImage.GetComponent<RectTransform>().rect;
            Rect maskRect = ((RectTransform)uiMask.transform).rect;
            // The answer area is the field inset on each side by two thirds of the mask rect's
            // size: a 600-wide field with a 150-wide mask leaves 600 - 2·100 = 400.
            Rect answersRect = new Rect(field);
            answersRect.xMin += maskRect.width / 1.5f;
            answersRect.xMax -= maskRect.width / 1.5f;
            answersRect.yMin += maskRect.height / 1.5f;
            answersRect.yMax -= maskRect.height / 1.5f;

            
            mMainBorders = field;
            mAnswersBorder = answersRect;


            int flWidth = Mathf.RoundToInt(field.width);
            int flHeight = Mathf.RoundToInt(field.height);
            // DistributeItems can return fewer than the requested count, because its grid rounds
            // down and drops items that spill past the field.
            var allDecoys = DistributeItems(field, RLDData.decoyCount + RLDData.answerCount);

            Sprite answerSprite = RLDData.answerAsset;
            var distributed = InjectAnswers(allDecoys, RLDData.answerCount,
                maskRadius + Mathf.Max(answerSprite.texture.width, answerSprite.texture.height),
                RLDData.answerRepulsion, answersRect);


            // The first clumps take the answers' positions in order; once answers run out, the
            // rest use random centers in a box centered on the layer origin. A random point is
            // drawn for every clump even when it is replaced, so each clump uses the same number
            // of draws.
            int answerIndex = 0;
            // The clump list is static, so it has to be emptied before this run's clumps are
            // added.
            ClumpData.Clumps.Clear();
            for (int i = 0; i < RLDData.clumpCount; i++)
            {
                Vector3 pos = new Vector3(myRandom.Next(-flWidth / 2, flWidth / 2), myRandom.Next(-flHeight / 2, flHeight / 2));
                if (answerIndex < distributed.Count)
                    pos = distributed[answerIndex++].pos;
                // A tolerance of 1 - overlapTolerance/100 means 20% gives 0.8, so neighbors may
                // sit 20% closer than their average radius.
                ClumpData.AddClump(pos, 1f - RLDData.overlapTolerance / 100f, answersRect, field);
            }

            // Answers are members of allDecoys, so they join clumps too; an answer exactly on its
            // own clump's center gets an infinite pull, sorts first at distance 0 and stays put.
            ClumpData.CalculateClumps(allDecoys);
            ClumpData.FormClumps(CohesionCurve.Evaluate(RLDData.cohesionPercent / 100f));


            // The list still holds the answers, so they are created in the same pass as the
            // decoys.
            InstantiateItems(field, layer, allDecoys);
        }

        /// <summary>
        /// Picks count distinct items at random by drawing from a shrinking index list, then moves
        /// any pick whose center lies outside field. For each such answer it clamps the position to
        /// the border plus half the answer's size, finds the other item nearest that point and
        /// swaps positions with it. If count exceeds the list, the index lookup throws.
        /// </summary>
        private List<InstantiateObj> InjectAnswers(List<InstantiateObj> distributed, int count, float minDistance, float repulsion, Rect field)
        {
            List<InstantiateObj> answers = new List<InstantiateObj>();
            List<int> indexes = new List<int>();
            for (int i = 0; i < distributed.Count; i++)
            {
                indexes.Add(i);
            }
            for (int i = 0; i < count; i++)
            {
                var n = myRandom.Next(0, indexes.Count);
                answers.Add(distributed[indexes[n]]);
                indexes.RemoveAt(n);
            }

            foreach (var answer in answers)
            {
                if (!field.Contains(answer.pos))
                {
                    var newPos = answer.pos;
                    // Clamping on x with a border from 100 to 500 turns an answer at x 40 into 100
                    // + width/2; the y line works the same way.
                    newPos.x = newPos.x < field.xMin ? field.xMin + answer.width / 2 : newPos.x > field.xMax ? field.xMax - answer.width / 2 : newPos.x;
                    newPos.y = newPos.y < field.yMin ? field.yMin + answer.height / 2 : newPos.y > field.yMax ? field.yMax - answer.height / 2 : newPos.y;
                    // Excluding the answer itself keeps it from swapping with itself; the nearest
                    // item may be another answer.
                    var closest = GetClosestTo(newPos, distributed, new List<InstantiateObj>() { answer });
                    var closestPos = closest.pos;
                    closest.pos = answer.pos;
                    answer.pos = closestPos;
                }
            }

            // Only after the positions are settled are the picked items resized and retyped as
            // answers.
            InitiateAnswers(answers);

            return answers;
        }

        /// <summary>
        /// Rotates target around center by the given degrees, counterclockwise with y up: (1,0)
        /// around the origin by 90 gives about (0,1).
        /// </summary>
        public static Vector2 AngledPoint(Vector2 target, Vector2 center, float degrees)
        {
            float radians = degrees * Mathf.Deg2Rad;
            float px = Mathf.Cos(radians) * (target.x - center.x) - Mathf.Sin(radians) * (target.y - center.y) + center.x;
            float py = Mathf.Sin(radians) * (target.x - center.x) + Mathf.Cos(radians) * (target.y - center.y) + center.y;
            return new Vector2(px, py);
        }

        /// <summary>
        /// Nearest item to pos that is not in excludes; returns null if the list is empty or every
        /// item is excluded.
        /// </summary>
        private InstantiateObj GetClosestTo(Vector3 pos, List<InstantiateObj> items, List<InstantiateObj> excludes = null)
        {
            InstantiateObj closest = null;
            float distance = float.MaxValue;
            foreach (var item in items)
            {
                var include = excludes == null ? true : !excludes.Contains(item);
                if (include && Vector3.Distance(pos, item.pos) < distance)
                {
                    distance = Vector3.Distance(pos, item.pos);
                    closest = item;
                }
            }
            return closest;
        }

        /// <summary>
        /// Returns every item at least minDistance from pos, in list order, not just the single
        /// farthest one.
        /// </summary>
        private List<InstantiateObj> GetFarthestFrom(Vector3 pos, List<InstantiateObj> items, float minDistance)
        {
            List<InstantiateObj> result = new List<InstantiateObj>();
            foreach (var item in items)
            {
                if (Vector3.Distance(pos, item.pos) >= minDistance)
                    result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Overwrites size, sprite and type in place and keeps the position: answerSizePercent 50
        /// on a 128x64 texture gives 64x32. The color index stays, but InstantiateItems colors
        /// answers white.
        /// </summary>
        private void InitiateAnswers(List<InstantiateObj> answers)
        {
            foreach (var answer in answers)
            {
                var asset = RLDData.answerAsset;
                float scaling = RLDData.answerSizePercent / 100f;
                answer.height = asset.texture.height * scaling;
                answer.width = asset.texture.width * scaling;
                answer.mAsset = asset;
                answer.mType = ItemToIsolate.ItemType.virus;
            }
        }

        /// <summary>
        /// Finds the last placed item in obj's row, since later matches overwrite earlier ones. If
        /// that item's x minus obj's x is under allowed.x, it returns that item's x plus allowed.x;
        /// y is never changed.
        /// </summary>
        private Vector3 CheckDistance(InstantiateObj obj, List<InstantiateObj> placed, Vector2 allowed)
        {
            var itemPos = obj.pos;
            InstantiateObj nearClosest = null;
            for (int i = 0; i < placed.Count; i++)
            {
                var item = placed[i];
                if (obj.row == item.row)
                    nearClosest = item;
            }
            if (nearClosest != null)
                itemPos.x = (nearClosest.pos.x - obj.pos.x < allowed.x) ? (nearClosest.pos.x + allowed.x) : obj.pos.x;
            return itemPos;
        }

        /// <summary>
        /// Builds a near-square grid for count items: rows = round(sqrt(count)), columns = count /
        /// rows in integer division, and the smaller of the two becomes rows. Count 30 gives 5 × 6
        /// = 30, while count 10 gives 3 × 3 = 9, so the grid can hold fewer than count. Count 0
        /// makes rows 0 and the integer division throws.
        /// </summary>
        private List<InstantiateObj> DistributeItems(Rect field, int count, float Overlap = 0)
        {
            int rows = Mathf.RoundToInt(Mathf.Sqrt(count));    // - num of rows    
            int fcolumns = Mathf.RoundToInt(count / rows);    // - num of columns

            // rows is always smaller number than columns
            int columns = Mathf.Min(fcolumns, rows);
            fcolumns = Mathf.Max(fcolumns, rows);
            rows = columns;

            // Cell size when items fit; the ints round the field size, so the cells can cover
            // slightly more or less than the field.
            int cell_height = Mathf.RoundToInt(field.height / rows);
            int cell_width = Mathf.RoundToInt(field.width / fcolumns);

            
            List<List<InstantiateObj>> ObjectData = new List<List<InstantiateObj>>();

            // First pass: creates each record with a random sprite and size but no position,
            // summing sizes for the averages used below.
            float scaling = RLDData.decoySizePercent / 100f;
            AvgWidth = 0;
            AvgHeight = 0;
            int c = 0;
            for (int row = 0; row < rows; row++)
            {
                List<InstantiateObj> line = new List<InstantiateObj>();
                for (int column = 0; column < fcolumns; column++)
                {
                    // The sprite index is kept as mColorIndex, so the decoy later takes colors at
                    // the same index.
                    int assetIndex = myRandom.Next(0, RLDData.decoyAssets.Length);
                    var asset = RLDData.decoyAssets[assetIndex];
                    var data = generateData(asset.texture.width * scaling, asset.texture.height * scaling, RLDData.decoySizeVariationPercent);
                    // Decoys take whatever type the prefab's ItemToIsolate carries;
                    // InitiateAnswers later retypes the picked answers.
                    data.mType = itemPrefab.GetComponent<ItemToIsolate>().type;
                    data.mAsset = asset;
                    data.row = row;
                    data.mColorIndex = assetIndex;
                    line.Add(data);
                    AvgWidth += data.width;
                    AvgHeight += data.height;
                    c++;
                }
                ObjectData.Add(line);
            }
            AvgWidth = AvgWidth / c;
            AvgHeight = AvgHeight / c;
            
            // True when average-sized items cannot sit side by side in the grid; then items are
            // packed edge to edge from the field's minimum corner instead of centered in cells.
            FitRect = AvgHeight * rows > field.height || AvgWidth * fcolumns > field.width;
            for (int row = 0; row < ObjectData.Count; row++)
            {
                for (int column = 0; column < ObjectData[row].Count; column++)
                {
                    InstantiateObj data = ObjectData[row][column];
                    if (FitRect)
                    {
                        // Start at the average-size slot, then push right or up against the
                        // previous neighbor when overlapping or behind it. With Overlap 0, a left
                        // neighbor at x 100 and 40 wide and a 30-wide item land at 100 + 20 + 15 =
                        // 135; Overlap 0.2 gives 100 + 16 + 12 = 128.
                        data.pos = new Vector3(field.x + column * AvgWidth + AvgWidth / 2, field.y + row * AvgHeight + AvgHeight / 2, 0);
                        InstantiateObj backItem = column > 0 ? ObjectData[row][column - 1] : null;
                        InstantiateObj topItem = row > 0 ? ObjectData[row - 1][column] : null;
                        bool overlappedHor = data.OverlapWith(backItem, Overlap);
                        if (backItem != null)
                        {
                            if (overlappedHor || data.pos.x < backItem.pos.x)
                            {
                                var newPos = data.pos;
                                newPos.x = backItem.pos.x + (backItem.width / 2 - Overlap * backItem.width / 2) + (data.width / 2 - Overlap * data.width / 2);
                                data.pos = newPos;
                            }
                        }
                        bool overlappedVer = data.OverlapWith(topItem, Overlap);
                        if (topItem != null)
                        {
                            if (overlappedVer || data.pos.y < topItem.pos.y)
                            {
                                var newPos = data.pos;
                                newPos.y = topItem.pos.y + (topItem.height / 2 - Overlap * topItem.height / 2) + (data.height / 2 - Overlap * data.height / 2);
                                data.pos = newPos;
                            }
                        }
                    }
                    else
                    {
                        // Free space inside the cell, clamped to 0 to the cell size, bounds the
                        // random offset: a 100-wide cell with a 60-wide item gives 40 and an
                        // offset from -20 to 19.
                        int plusWidth = Mathf.Clamp(Mathf.RoundToInt(cell_width - data.width), 0, cell_width);
                        int plusHeight = Mathf.Clamp(Mathf.RoundToInt(cell_height - data.height), 0, cell_height);

                        data.pos = new Vector3(field.x + column * cell_width + cell_width / 2f + myRandom.Next(-plusWidth / 2, plusWidth / 2), field.y + row * cell_height + cell_height / 2f + myRandom.Next(-plusHeight / 2, plusHeight / 2), 0);
                    }
                }
            }

            for (int row = 0; row < ObjectData.Count; row++)
            {
                for (int column = 0; column < ObjectData[row].Count; column++)
                {
                    InstantiateObj data = ObjectData[row][column];
                    // deletion of a portion which did not fit the field
                    if (data.pos.x + data.width / 2 > field.x + field.width || data.pos.y + data.height / 2 > field.y + field.height)
                    {
                        // Stepping back keeps the index on the element that slides into the
                        // removed slot; only the right and top edges are checked.
                        column--;
                        ObjectData[row].Remove(data);
                    }
                }
            }

            // Flattens row by row, so the output order is by row and then by column.
            List<InstantiateObj> fOut = new List<InstantiateObj>();
            foreach (var l in ObjectData)
            {
                fOut.AddRange(l);
            }

            return fOut;
        }

        /// <summary>
        /// For each record, sets the prefab's Image color before cloning so the clone inherits it.
        /// Answers, and decoys whose index is past the color array, get white, and alpha is forced
        /// to 1. Records that already have a GameObject are skipped.
        /// </summary>
        private void InstantiateItems(Rect field, GameObject layer, List<InstantiateObj> data)
        {
            for (int i = 0; i < data.Count; i++)
            {
                var obj = data[i];
                Color c;
                if (obj.mType != ItemToIsolate.ItemType.virus && data[i].mColorIndex < RLDData.colors.Length)
                {
                    c = RLDData.colors[data[i].mColorIndex];
                }
                else
                {
                    c = Color.white;
                }

                c.a = 1f;
                itemPrefab.GetComponent<Image>().color = c;

                if (obj.mObject == null)
                {
                    InstantiateItem((RectTransform)layer.transform, ref obj);
                }
            }
        }

        /// <summary>
        /// Creates one clone under parent, sized to the record, turned by a random whole degree
        /// from 0 to 359, with the unblurred material and the record's local position. Its
        /// ItemToIsolate gets the type and a random movement phase.
        /// </summary>
        private void InstantiateItem(RectTransform parent, ref InstantiateObj data)
        {
            GameObject itemObj = Instantiate(itemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            data.mObject = itemObj;
            itemObj.GetComponent<RectTransform>().sizeDelta = new Vector2(data.width, data.height);
            itemObj.transform.SetParent(parent);
            itemObj.GetComponent<RectTransform>().Rotate(new Vector3(0, 0, myRandom.Next(0, 360)));
            var imageComponent = itemObj.GetComponent<Image>();
            imageComponent.sprite = data.mAsset;
            imageComponent.material = mainMaterial;
            // Phase drawn in hundredths of a second: with a 2 s cycle it is one of 0.00 to 1.99.
            float cycleOffset = (myRandom.Next(0, (int)(movementCycleDuration * 100))) / 100f;
            float cycleRotation = myRandom.Next(0, 360);
            itemObj.transform.localPosition = data.pos;
            itemObj.GetComponent<ItemToIsolate>().type = data.mType;
            itemObj.GetComponent<ItemToIsolate>().setParameters(movementRange, movementCycleDuration, movementType, cycleOffset, cycleRotation);
        }

        /// <summary>
        /// Steps the item's position by dir as many whole times as fit before its edge meets the
        /// field edge, with the field centered on the origin; with both axes nonzero, the smaller
        /// step count wins. In an 800-wide field a 40-wide item at x 0 with dir (10,0) may reach
        /// 380, which is floor(380/10) = 38 steps.
        /// </summary>
        private Vector3 getLastPosByDirection(InstantiateObj instantiateObj, Vector3 dir)
        {

            Vector3 instantiateObjPos = instantiateObj.pos;

            RectTransform overlapImageComponent = overlapImage.GetComponent<RectTransform>();
            float fw = overlapImageComponent.rect.width;
            float fh = overlapImageComponent.rect.height;

            float xLastPos = 0f;
            float yLastPos = 0f;

            if (dir.x < 0)
            {
                xLastPos = (-fw / 2) + (instantiateObj.width / 2);
            }
            else if (dir.x > 0)
            {
                xLastPos = (fw / 2) - (instantiateObj.width / 2);
            }
            if (dir.y < 0)
            {
                yLastPos = (-fh / 2) + (instantiateObj.height / 2);
            }
            else if (dir.y > 0)
            {
                yLastPos = (fh / 2) - (instantiateObj.height / 2);
            }

            int countXLastMove = 0;
            int countYLastMove = 0;

            if (dir.x != 0)
            {
                countXLastMove = Mathf.FloorToInt(((xLastPos - instantiateObjPos.x) / dir.x));
            }
            if (dir.y != 0)
            {
                countYLastMove = Mathf.FloorToInt(((yLastPos - instantiateObjPos.y) / dir.y));
            }

            int countLastMove = 0;

            if (dir.x == 0 || dir.y == 0)
            {
                if (dir.x == 0)
                {
                    countLastMove = countYLastMove;
                }
                if (dir.y == 0)
                {
                    countLastMove = countXLastMove;
                }
            }
            else
            {
                countLastMove = Math.Min(countXLastMove, countYLastMove);
            }

            Vector3 pos = instantiateObjPos + (dir * countLastMove);

            return pos;
        }

        /// <summary>
        /// Creates an answer GameObject on layer_3 for each record, with the answer sprite, virus
        /// type, unblurred material, random rotation and movement phase, keeping each record's size
        /// and position.
        /// </summary>
        private void instantiateAnswers(List<InstantiateObj> instObj)
        {
            for (var i = 0; i < instObj.Count; i++)
            {

                GameObject itemObj = Instantiate(itemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                itemObj.GetComponent<RectTransform>().sizeDelta = new Vector2(instObj[i].width, instObj[i].height);
                itemObj.transform.SetParent(layer_3.transform);
                itemObj.transform.localPosition = instObj[i].pos;
                Sprite sp = RLDData.answerAsset;
                itemObj.GetComponent<Image>().sprite = sp;
                itemObj.GetComponent<RectTransform>().Rotate(new Vector3(0, 0, myRandom.Next(0, 360)));
                itemObj.GetComponent<ItemToIsolate>().type = ItemToIsolate.ItemType.virus;
                itemObj.GetComponent<Image>().material = mainMaterial;


                float cycleOffset = (myRandom.Next(0, (int)(movementCycleDuration * 100))) / 100f;
                float cycleRotation = myRandom.Next(0, 360);
                itemObj.GetComponent<ItemToIsolate>().setParameters(movementRange, movementCycleDuration, movementType, cycleOffset, cycleRotation);
            }
        }

        /// <summary>
        /// Walks from pos plus a random offset of -50 to 49 per axis in 5-unit steps, adding an
        /// answer wherever its center is at least 50 from every listed item. A walk ends when it
        /// finds a spot, leaves the field, or strays more than the answer width + 5 beyond that
        /// radius from its start. It then tries an unused direction from the same start; after all
        /// eight, it restarts from the next listed item's position. It stops after countAnswers
        /// placements or when no start remains.
        /// </summary>
        private List<InstantiateObj> createAnswers(Vector3 pos, int countAnswers, List<InstantiateObj> instObj)
        {

            if (countAnswers <= 0)
            {
                return instObj;
            }

            RectTransform overlapImageComponent = overlapImage.GetComponent<RectTransform>();
            float fw = overlapImageComponent.rect.width;
            float fh = overlapImageComponent.rect.height;

            // Answer size here comes from the prefab rect, not from the answer texture.
            float width = itemPrefab.GetComponent<RectTransform>().rect.width * (RLDData.answerSizePercent / 100f);
            float height = itemPrefab.GetComponent<RectTransform>().rect.height * (RLDData.answerSizePercent / 100f);

            int staticStep = 5;
            int instCount = 0;
            Vector3 randomVector = Vector3.zero;
            randomVector.x = myRandom.Next(-50, 50);
            randomVector.y = myRandom.Next(-50, 50);
            Vector3 psN = pos + randomVector;
            Vector3 ps2 = pos + randomVector;
            bool isCreate = true;
            Direction dir;
            List<Direction> directions = new List<Direction>();
            directions = resetDirections(directions);
            dir = directions[myRandom.Next(directions.Count)];
            directions.Remove(dir);

            InstantiateObj instObjAns = new InstantiateObj(width, height, psN);

            List<InstantiateObj> listBreakPoint = new List<InstantiateObj>();

            float radius = 50;
            int idxBp = 0;

            while (isCreate)
            {

                instObjAns.pos = psN;
                bool isAllowInstert = allowDistance(instObj, instObjAns, radius);

                if (isAllowInstert)
                {
                    // Tagging the answer with its walk origin lets instantiateObjAroundPoint find
                    // the answers that belong to this point.
                    instObjAns.clampPos = pos;
                    instObj.Add(instObjAns);
                    instCount++;
                    instObjAns = new InstantiateObj(width, height, Vector3.zero);
                }

                if (Vector3.Distance(psN, ps2) - radius <= (width + staticStep) && psN.x + staticStep < fw / 2 && psN.x - staticStep > -fw / 2 && psN.y + staticStep < fh / 2 && psN.y - staticStep > -fh / 2 && !isAllowInstert)
                {
                    switch (dir)
                    {
                        case Direction.top:
                            psN.y += staticStep;
                            break;

                        case Direction.bottom:
                            psN.y -= staticStep;
                            break;

                        case Direction.left:
                            psN.x -= staticStep;
                            break;

                        case Direction.right:
                            psN.x += staticStep;
                            break;

                        case Direction.left_bottom:
                            // Diagonal steps use integer division, so they move 2 on each axis
                            // rather than 2.5.
                            psN.x -= staticStep / 2;
                            psN.y -= staticStep / 2;
                            break;

                        case Direction.left_top:
                            psN.x -= staticStep / 2;
                            psN.y += staticStep / 2;
                            break;

                        case Direction.right_bottom:
                            psN.x += staticStep / 2;
                            psN.y -= staticStep / 2;
                            break;

                        case Direction.right_top:
                            psN.x += staticStep / 2;
                            psN.y += staticStep / 2;
                            break;

                        default:
                            break;
                    }
                }
                else
                {
                    if (directions.Count != 0)
                    {
                        dir = directions[myRandom.Next(directions.Count)];
                        directions.Remove(dir);
                        psN = ps2;
                    }
                    else
                    {
                        if (listBreakPoint.Count > 0)
                        {
                            listBreakPoint.RemoveAt(0);
                        }
                        if (listBreakPoint.Count != 0)
                        {
                            ps2 = listBreakPoint[0].pos;
                        }
                        else
                        {
                            if (idxBp < instObj.Count)
                            {
                                ps2 = instObj[idxBp].pos;
                                idxBp++;
                            } else
                            {
                                isCreate = false;
                            }
                        }
                        psN = ps2;
                        directions = resetDirections(directions);
                        dir = directions[myRandom.Next(directions.Count)];
                        directions.Remove(dir);
                    }
                }

                if (instCount >= countAnswers)
                {
                    isCreate = false;
                }
            }
            return instObj;
        }

        /// <summary>
        /// True when obj's center is at least dist from every center in list; an empty list gives
        /// true.
        /// </summary>
        private bool allowDistance(List<InstantiateObj> list, InstantiateObj obj, float dist)
        {
            bool allow = true;
            for (int i = 0; i < list.Count; i++)
            {

                if (Vector3.Distance(list[i].pos, obj.pos) < dist)
                {
                    allow = false;
                    break;
                }
            }
            return allow;
        }

        /// <summary>
        /// Grows decoys around point in 10-unit walks, creating each GameObject on layer_3 as soon
        /// as it fits. Walks start from the first item whose clampPos equals point, then from each
        /// decoy placed, in placement order. When those run out, they start from the listed items
        /// in order. The loop stops after count placements or when no start remains.
        /// </summary>
        private List<InstantiateObj> instantiateObjAroundPoint(Vector3 point, int count, List<InstantiateObj> instObj)
        {

            RectTransform overlapImageComponent = overlapImage.GetComponent<RectTransform>();
            float fw = overlapImageComponent.rect.width;
            float fh = overlapImageComponent.rect.height;

            float width = itemPrefab.GetComponent<RectTransform>().rect.width * (RLDData.decoySizePercent / 100f);
            float height = itemPrefab.GetComponent<RectTransform>().rect.height * (RLDData.decoySizePercent / 100f);
            // Cohesion scales the spacing down: at cohesion 100 the clearance is zero, and each
            // try draws a random clearance from 0 up to this value, which is 0 when it is under 1.
            float clearance = getClearance(fw, width) * ((100f - RLDData.cohesionPercent) / 100f);
            int staticStep = 10;
            // Sideways drift per straight step, from -2 to 1 at first and -5 to 4 after each
            // direction change.
            int psRandomX = myRandom.Next(-2, 2);
            int instCount = 0;
            int idxBp = 0;

            bool isCreate = true;
            Vector3 psItem = point;
            Vector3 ps2 = point;

            Direction dir;
            List<InstantiateObj> listBreakPoint = new List<InstantiateObj>();
            List<Direction> directions = new List<Direction>();
            directions = resetDirections(directions);
            dir = directions[myRandom.Next(directions.Count)];
            directions.Remove(dir);

            InstantiateObj instObjBg = generateData(width, height, RLDData.decoySizeVariationPercent);


            for (int i = 0; i < instObj.Count; i++)
            {
                if (instObj[i].clampPos == point)
                {
                    listBreakPoint.Add(instObj[i]);
                }
            }

            if (listBreakPoint.Count > 0)
            {
                psItem = listBreakPoint[0].pos;
                ps2 = psItem;
            }

            while (isCreate)
            {
                Sprite sp = RLDData.decoyAssets[myRandom.Next(RLDData.decoyAssets.Length)];

                instObjBg.pos = psItem;
                bool isAllowInstert = allowInstert(instObj, instObjBg, false, myRandom.Next(0, (int)clearance));
                if (isAllowInstert)
                {

                    GameObject itemObj = Instantiate(itemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                    itemObj.GetComponent<RectTransform>().sizeDelta = new Vector2(instObjBg.width, instObjBg.height);
                    itemObj.transform.SetParent(layer_3.transform);
                    itemObj.transform.localPosition = instObjBg.pos;
                    itemObj.GetComponent<Image>().sprite = sp;
                    itemObj.GetComponent<RectTransform>().Rotate(new Vector3(0, 0, myRandom.Next(0, 360)));
                    itemObj.GetComponent<Image>().material = mainMaterial;

                    float cycleOffset = (myRandom.Next(0, (int)(movementCycleDuration * 100))) / 100f;
                    float cycleRotation = myRandom.Next(0, 360);
                    itemObj.GetComponent<ItemToIsolate>().setParameters(movementRange, movementCycleDuration, movementType, cycleOffset, cycleRotation);

                    instObj.Add(instObjBg);
                    // Each placed decoy becomes a later walk start, so the cluster grows outward
                    // from what is already placed.
                    listBreakPoint.Add(instObjBg);
                    instCount++;
                    instObjBg = generateData(width, height, RLDData.decoySizeVariationPercent);
                    // A placement at the walk's own start keeps the walk stepping from there
                    // instead of switching direction.
                    if (psItem == ps2)
                    {
                        isAllowInstert = false;
                    }
                }

                // A walk continues while it has not found a spot, stays within three widths + 10
                // beyond the clearance of its start, and the next item would stay inside the
                // field.
                if (Vector3.Distance(psItem, ps2) - clearance <= ((width * 3) + staticStep) && (psItem.x + staticStep + instObjBg.width / 2) < fw / 2 && (psItem.x - staticStep - instObjBg.width / 2) > -fw / 2
                    && (psItem.y + staticStep + instObjBg.height / 2) < fh / 2 && (psItem.y - staticStep - instObjBg.height / 2) > -fh / 2 && !isAllowInstert)
                {
                    switch (dir)
                    {
                        case Direction.top:
                            psItem.x += psRandomX;
                            psItem.y += staticStep;
                            break;

                        case Direction.bottom:
                            psItem.x += psRandomX;
                            psItem.y -= staticStep;
                            break;

                        case Direction.left:
                            psItem.x -= staticStep;
                            psItem.y += psRandomX;
                            break;

                        case Direction.right:
                            psItem.x += staticStep;
                            psItem.y += psRandomX;
                            break;

                        case Direction.left_bottom:
                            psItem.x -= staticStep / 2;
                            psItem.y -= staticStep / 2;
                            break;

                        case Direction.left_top:
                            psItem.x -= staticStep / 2;
                            psItem.y += staticStep / 2;
                            break;

                        case Direction.right_bottom:
                            psItem.x += staticStep / 2;
                            psItem.y -= staticStep / 2;
                            break;

                        case Direction.right_top:
                            psItem.x += staticStep / 2;
                            psItem.y += staticStep / 2;
                            break;

                        default:
                            break;
                    }
                }
                else
                {
                    if (directions.Count != 0)
                    {
                        psRandomX = myRandom.Next(-5, 5);
                        dir = directions[myRandom.Next(directions.Count)];
                        directions.Remove(dir);
                        psItem = ps2;
                    }
                    else
                    {
                        if (listBreakPoint.Count > 0)
                        {
                            listBreakPoint.RemoveAt(0);
                        }
                        if (listBreakPoint.Count != 0 )
                        {
                            ps2 = listBreakPoint[0].pos;
                        }
                        else
                        {
                            if (idxBp < instObj.Count)
                            {
                                ps2 = instObj[idxBp].pos;
                                idxBp++;
                            } else
                            {
                                isCreate = false;
                            }
                        }

                        psItem = ps2;
                        directions = resetDirections(directions);
                        dir = directions[myRandom.Next(directions.Count)];
                        directions.Remove(dir);
                    }
                }

                if (instCount >= count)
                {
                    isCreate = false;
                }
            }
            return instObj;
        }

        /// <summary>
        /// Empties the list in place and refills all eight directions; it returns the same list
        /// object.
        /// </summary>
        private List<Direction> resetDirections(List<Direction> list)
        {
            list.RemoveRange(0, list.Count);
            for (int i = 0; i < Enum.GetNames(typeof(Direction)).Length; i++)
            {
                list.Add((Direction)i);
            }
            return list;
        }

        /// <summary>
        /// Spreads the width left after one row of decoys over decoyCount + 1 gaps, clamped at 0.
        /// With 100 decoys in 10 columns of 50-wide items in a 1000-wide field, (1000 - 500)/101 ≈
        /// 4.95. A decoy count of 0 logs an error and returns 0.
        /// </summary>
        private float getClearance(float fieldWith, float txWith)
        {
            int rows = Mathf.FloorToInt(Mathf.Sqrt(RLDData.decoyCount)); //- num of rows    
            if (rows != 0)
            {
                int columns = Mathf.RoundToInt(RLDData.decoyCount / rows); //- num of columns 
                float space = ((fieldWith - txWith * (Mathf.Ceil(columns))) / (RLDData.decoyCount + 1));
                return space < 0 ? 0 : space;
            } else
            {
                Debug.LogError("Decoy count is 0!");
                return 0f;
            }

        }

        /// <summary>
        /// One random factor scales both sides, keeping the aspect ratio: the percent is from 100 -
        /// variation to 99, so variation 20 gives 0.80 to 0.99, and variation 0 gives Next(100,100)
        /// = 100, a factor of 1.
        /// </summary>
        private InstantiateObj generateData(float txWith, float txHeight, float VariationPercent)
        {

            float seed = myRandom.Next((int)(100 - VariationPercent), 100) / 100f;

            InstantiateObj instObj = new InstantiateObj(txWith * seed, txHeight * seed, Vector3.zero);
            return instObj;
        }

        private InstantiateObj generateBackgroundObj(float txWith, float txHeight)
        {
            // The defaults have min 90 and max 50. The range is taken between the smaller and the
            // larger of the two values.
            float seed = myRandom.Next(Mathf.Min(backgroundMinDecoyScale, backgroundMaxDecoyScale), Mathf.Max(backgroundMinDecoyScale, backgroundMaxDecoyScale)) / 100f;
            // fartherCof maps the drawn percent linearly: 0 at backgroundMinDecoyScale and 1 at
            // the max. With the defaults 90 and 50, a draw of 70 gives (70 - 90)/(50 - 90) = 0.5.
            // Because the upper bound of Next is exclusive, the draws run 50 to 89, so fartherCof
            // runs from 0.025 to 1.
            var obj = new InstantiateObj(txWith * seed, txHeight * seed, Vector3.zero)
            {
                fartherCof = ((seed * 100f - backgroundMinDecoyScale) / (backgroundMaxDecoyScale - backgroundMinDecoyScale))
            };
            return obj;
        }

        /// <summary>
        /// Scans the field in 20-unit steps left to right, row by row from the minimum corner, and
        /// places a background decoy wherever allowInstert finds room at the current clearance.
        /// Each decoy gets its sprite's color darkened, an alpha from the brightness range and a
        /// blur material by depth. Every placement is added to instObj, so later candidates are
        /// checked against all earlier ones.
        /// </summary>
        private void instantiateObjects(GameObject layer, float alpha, float offsetX, float offsetY, int minClearence, int maxClearence, Color color, bool virusInsert = false)
        {

            if (backgroundCoveragePercent == 0)
            {
                return;
            }
            RectTransform overlapImageComponent = overlapImage.GetComponent<RectTransform>();
            float fw = overlapImageComponent.rect.width;
            float fh = overlapImageComponent.rect.height;

            List<InstantiateObj> instObj = new List<InstantiateObj>();

            float txWith = itemPrefab.GetComponent<RectTransform>().rect.width;
            float txHeight = itemPrefab.GetComponent<RectTransform>().rect.height;

            Sprite[] assets = RLDData.decoyAssets;
            int assetHeight = Mathf.RoundToInt(assets[0].texture.height / 2);
            // The scan starts half a prefab in from the left and bottom edges, lowered by half the
            // first decoy texture's height.
            Vector3 pos = new Vector3(-fw / 2 + txWith / 2, -fh / 2 + txHeight / 2 - assetHeight, 0);

            int step = 20;

            // Spacing as a fraction of field height: coverage 100% gives the curve's 0, so decoys
            // may sit edge to edge.
            float clearance = fh * ClearanceCurve.Evaluate(backgroundCoveragePercent / 100f);

            bool isCreate = true;
            InstantiateObj instObjBg = generateBackgroundObj(txWith, txHeight);
            while (isCreate)
            {
                instObjBg.pos = pos;

                // One random index picks both the sprite and its color, so a sprite keeps a
                // consistent tint.
                int assetIndex = myRandom.Next(RLDData.decoyAssets.Length);
                var asset = RLDData.decoyAssets[assetIndex];
                Color c = Color.white;
                if (assetIndex < RLDData.colors.Length)
                {
                    c = RLDData.colors[assetIndex];
                }

                bool isAllowInstert = allowInstert(instObj, instObjBg, true, clearance);
                if (isAllowInstert)
                {
                    Color tColor = itemPrefab.GetComponent<Image>().color;
                    tColor = c;
                    // Farther decoys, with fartherCof near 0, get alpha near
                    // backgroundMinBrightness; closer ones move toward the max along the fog
                    // curve.
                    tColor.a = backgroundMinBrightness + (backgroundMaxBrightness - backgroundMinBrightness) * backgroundBrightnessFactor.Evaluate(instObjBg.fartherCof);
                    tColor.b /= mBackgroundGrayFactor;
                    tColor.g /= mBackgroundGrayFactor;
                    tColor.r /= mBackgroundGrayFactor;

                    itemPrefab.GetComponent<Image>().color = tColor;

                    GameObject itemObj = Instantiate(itemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                    itemObj.GetComponent<RectTransform>().sizeDelta = new Vector2(instObjBg.width, instObjBg.height);
                    itemObj.GetComponent<RectTransform>().Rotate(new Vector3(0, 0, myRandom.Next(0, 360)));
                    itemObj.transform.SetParent(layer.transform);
                    itemObj.transform.localPosition = instObjBg.pos;
                    itemObj.GetComponent<Image>().sprite = asset;

                    // Depth picks the blur: fartherCof 1 takes the least blurred material and 0
                    // takes the most; with 5 materials, 0.5 gives index round(0.5·4) = 2.
                    itemObj.GetComponent<Image>().material = blurMaterials[Mathf.RoundToInt((1 - instObjBg.fartherCof) * (blurMaterials.Count - 1))];

                    float cycleOffset = (myRandom.Next(0, (int)(movementCycleDuration * 100))) / 100f;
                    float cycleRotation = myRandom.Next(0, 360);
                    itemObj.GetComponent<ItemToIsolate>().setParameters(movementRange, movementCycleDuration, movementType, cycleOffset, cycleRotation);

                    instObj.Add(instObjBg);
                    instObjBg = generateBackgroundObj(txWith, txHeight);
                }

                // x advances while the next decoy's right edge stays within maxClearence past the
                // right edge: in an 800-wide field, with maxClearence 50 and a 60-wide decoy,
                // while x + 20 + 30 ≤ 450. Then x wraps to the left edge plus offsetX and y steps
                // up, until the top is passed the same way.
                if ((pos.x + step + instObjBg.width / 2) <= fw / 2 + maxClearence)
                {
                    pos.x += step;
                }
                else if ((pos.y + step + instObjBg.height / 2) <= fh / 2 + maxClearence)
                {
                    pos.x = -fw / 2 + offsetX;
                    pos.y += step;
                }
                else
                {
                    isCreate = false;
                }
            }


            // With virusInsert set, places answerCount answer objects beside randomly chosen
            // background decoys, offset by half their size plus 25 on each axis, and draws again
            // when a position repeats or no side qualifies.
            if (virusInsert)
            {
                int countInst = 0;
                float radius = 50;
                List<Vector3> listPos = new List<Vector3>();
                for (; countInst < RLDData.answerCount; countInst++)
                {

                    
                    bool isInsert = true;
                    while (isInsert)
                    {

                        InstantiateObj instObjBgForRandom = instObj[myRandom.Next(instObj.Count)];
                        Vector3 posInstBg = new Vector3();

                        if ((instObjBgForRandom.pos.x + (instObjBgForRandom.width / 2) + (radius / 2) < fw / 2))
                        {

                            posInstBg.x = (instObjBgForRandom.pos.x + (instObjBgForRandom.width / 2) + (radius / 2));

                        }
                        else if ((instObjBgForRandom.pos.x - (instObjBgForRandom.width / 2) - (radius / 2) > fw / 2))
                        {

                            posInstBg.x = (instObjBgForRandom.pos.x - (instObjBgForRandom.width / 2) - (radius / 2));

                        }
                        else
                        {
                            continue;
                        }

                        if ((instObjBgForRandom.pos.y + (instObjBgForRandom.height / 2) + (radius / 2) < fh / 2))
                        {
                            posInstBg.y = (instObjBgForRandom.pos.y + (instObjBgForRandom.height / 2) + (radius / 2));
                        }
                        else if ((instObjBgForRandom.pos.y - (instObjBgForRandom.height / 2) - (radius / 2) > fh / 2))
                        {
                            posInstBg.y = (instObjBgForRandom.pos.y - (instObjBgForRandom.height / 2) - (radius / 2));
                        }
                        else
                        {
                            continue;
                        }

                        bool isTaken = true;

                        for (int i = 0; i < listPos.Count; i++)
                        {
                            if (posInstBg == listPos[i])
                            {
                                isTaken = false;
                                break;
                            }
                        }

                        if (isTaken)
                        {
                            listPos.Add(posInstBg);
                            isInsert = false;
                            GameObject virusObj = Instantiate(itemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                            virusObj.transform.parent = layer.transform;
                            virusObj.transform.localPosition = posInstBg;
                            virusObj.GetComponent<Image>().sprite = RLDData.answerAsset;
                            virusObj.GetComponent<ItemToIsolate>().enabled = true;
                            virusObj.GetComponent<ItemToIsolate>().type = ItemToIsolate.ItemType.virus;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rejects obj if its center lies inside any item's rectangle widened by obj's half size
        /// plus clearance on each side, then narrowed by a tolerance. The tolerance is
        /// overlapTolerance percent (or the background variant) of the smaller half size. Item 40
        /// wide at x 0, obj 20 wide, clearance 10 and 20% give tolW = min(4, 2) = 2 and a blocked x
        /// range of -38 to 38, ends included.
        /// </summary>
        private bool allowInstert(List<InstantiateObj> objList, InstantiateObj obj, bool forBg, float clearance = 0)
        {

            if (objList.Count == 0)
            {
                return true;
            }

            for (int i = 0; i < objList.Count; i++)
            {
                InstantiateObj item = objList[i];
                float tolW;
                float tolH;                   
                        
                        if (!forBg) {
                            tolW = Mathf.Min(RLDData.overlapTolerance / 100f * item.width / 2, RLDData.overlapTolerance / 100f * obj.width / 2);
                            tolH = Mathf.Min(RLDData.overlapTolerance / 100f * item.height / 2, RLDData.overlapTolerance / 100f * obj.height / 2);
                        } else {
                            tolW = Mathf.Min(RLDData.overlapToleranceBackground / 100f * item.width / 2, RLDData.overlapToleranceBackground / 100f * obj.width / 2);
                            tolH = Mathf.Min(RLDData.overlapToleranceBackground / 100f * item.height / 2, RLDData.overlapToleranceBackground / 100f * obj.height / 2);
                        }

                if ((item.pos.x - item.width / 2 - obj.width / 2 - clearance + tolW) > obj.pos.x || (item.pos.x + item.width / 2 + obj.width / 2 + clearance - tolW) < obj.pos.x ||
                    (item.pos.y - item.height / 2 - obj.height / 2 - clearance + tolH) > obj.pos.y || (item.pos.y + item.height / 2 + obj.height / 2 + clearance - tolH) < obj.pos.y)
                {
                    continue;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Counts the direct children of itemsContainer whose ItemToIsolate has type virus; those
        /// become intruderItems and their number the total in the counter. Children without the
        /// component are skipped.
        /// </summary>
        private void calculateItems()
        {
            Transform transformForCalculate = itemsContainer.transform;
            int count = transformForCalculate.childCount;
            for (int i = 0; i < count; i++)
            {
                if (transformForCalculate.GetChild(i).GetComponent<ItemToIsolate>() == null)
                {
                    continue;
                }
                ItemToIsolate scriptComponent = transformForCalculate.GetChild(i).GetComponent<ItemToIsolate>();
                if (scriptComponent.type == ItemToIsolate.ItemType.virus)
                {
                    intruderItems.Add(scriptComponent.gameObject);
                }
            }
            intruderCount = intruderItems.Count;
            updateItemsCounter();
        }

        private void updateItemsCounter()
        {
            // Shows found over total, such as 2/5.
            itemsCounter.text = string.Format("{0}/{1}", foundItems, intruderCount);
        }

        /// <summary>
        /// Ignored before StartGameplay; afterwards it plays the miss sound and hands the position
        /// to MissedFeedback.
        /// </summary>
        public void OnEmptyClick(Vector3 pos)
        {
            if (!mStartedGameplay)
            {
                return;
            }

            MasterAudio.PlaySoundAndForget("Extract_Substance_Wrong");
            MissedFeedback(pos);
        }

        /// <summary>
        /// Ignores finds before gameplay and repeats on an answer already found. Removing the
        /// answer from intruderItems stops checkVirus from hitting it again.
        /// </summary>
        public void clickedItem(ItemToIsolate it, Vector3 pos)
        {
            if (!mStartedGameplay || it.IsFound)
            {
                return;
            }

            PositiveFeedback(pos);
            MasterAudio.PlaySoundAndForget("Isolate_Sub_Pop");

            pos.z = 0f;

            intruderItems.Remove(it.gameObject);
            // The effect is moved to the found answer before the coroutine plays it.
            foundObjParticle.gameObject.transform.position = it.gameObject.transform.position;
            StartCoroutine(playItemParticle());
            it.Found();
            foundItems++;
            updateItemsCounter();

            // The last find turns gameplay off, so further input is ignored. It then schedules the
            // closing effects: finish particles at once, stopped at 0.7 s, and Completed at 1.5 s.
            if (foundItems == intruderCount)
            {
                mStartedGameplay = false;
                FoundLastElement();
                StartCoroutine(playMaskParticleFinish(0f));
                maskAnimator.Play("maskAnimation");
                StartCoroutine(stopMaskParticleFinish(0.7f));
                StartCoroutine(finishGame(1.5f));
            }
        }

        /// <summary>
        /// Delays Play by two end-of-frame waits after the particle has been moved.
        /// </summary>
        private IEnumerator playItemParticle()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            foundObjParticle.Play();
            yield return null;
        }

        /// <summary>
        /// Plays the intro particle and sound after the given delay; StartIntro passes 1 second.
        /// </summary>
        private IEnumerator playMaskParticle(float time)
        {
            yield return new WaitForSeconds(time);
            maskParticle.Play();
            MasterAudio.PlaySoundAndForget("Isolate_Sub_Intro");
            yield return null;
        }

        private IEnumerator playMaskParticleFinish(float time)
        {
            yield return new WaitForSeconds(time);
            maskParticleFinish.Play();
            MasterAudio.PlaySoundAndForget("Isolate_Sub_End_Anim");
            yield return null;
        }

        private IEnumerator stopMaskParticleFinish(float time)
        {
            yield return new WaitForSeconds(time);
            maskParticleFinish.Stop();
            yield return null;
        }

        /// <summary>
        /// Calls Completed after the delay, leaving the closing animation time to play.
        /// </summary>
        private IEnumerator finishGame(float time)
        {
            yield return new WaitForSeconds(time);
            Completed();
            yield return null;
        }

        /// <summary>
        /// Remembers the mask position at press time and whether the press landed on an unfound
        /// answer, which also stores it in targetObj; OnUpMask compares against both.
        /// </summary>
        public void OnDownMask(Vector3 pos)
        {
            clickPos = uiMask.transform.position;
            isTuchedVirus = checkVirus(pos);
        }

        /// <summary>
        /// Keeps the grab point under the pointer while dragging: a mask at (100,100) pressed at
        /// (90,110) gives offset (10,-10). It then runs OnDragMask at once, which moves maskWrapper
        /// to the clamped pos + offset and clears any pending answer press.
        /// </summary>
        public void OnDownMaskDragArea(Vector3 pos)
        {
            startWorldPoint = uiMask.transform.position;
            maskOffset = startWorldPoint - pos;
            maskOffset.z = 0f;
            OnDragMask(pos);
        }

        /// <summary>
        /// Hit-tests pos against each unfound answer's unrotated rect, using its rect size and
        /// world position, with the edges excluded. On press, it stores the first hit in targetObj.
        /// On release, it returns true only if the first hit is targetObj. With no hit, it returns
        /// false and leaves targetObj unchanged.
        /// </summary>
        private bool checkVirus(Vector3 pos, bool release = false)
        {
            for (int i = 0; i < intruderItems.Count; i++)
            {
                Rect itemComponentRect = intruderItems[i].GetComponent<RectTransform>().rect;
                var xv = itemComponentRect.width;
                var yv = itemComponentRect.height;
                var objPos = intruderItems[i].transform.position;
                if ((objPos.x - (xv / 2)) < pos.x && (objPos.x + (xv / 2)) > pos.x && (objPos.y - (yv / 2)) < pos.y && (objPos.y + (yv / 2)) > pos.y)
                {

                    if (!release)
                    {
                        targetObj = intruderItems[i];
                    } else
                    {
                        
                        if (targetObj == intruderItems[i])
                        {
                            return true;
                        }
                        return false;
                    }
                    
                    return true;
                }

            }
            return false;
        }


        /// <summary>
        /// A release scores a find only if the press hit an answer, no drag cleared the flag, and
        /// the release hits the same answer. Otherwise, if the mask moved less than 10 units since
        /// the press, it counts as a miss; larger moves were drags and do nothing.
        /// </summary>
        public void OnUpMask(Vector3 pos)
        {
            if (isTuchedVirus)
            {
                isTuchedVirus = false;
                if (checkVirus(pos, true))
                {
                    clickedItem(targetObj.GetComponent<ItemToIsolate>(), pos);
                }
            }
            else if (Vector3.Distance(clickPos, uiMask.transform.position) < 10)
            {
                OnEmptyClick(pos);
            }

        }

        public void OnDragMask(Vector3 pos)
        {
            if (!mStartedGameplay)
            {
                return;
            }
            MoveMask(pos + maskOffset);
            // Any drag cancels a pending answer press, so dragging across an answer never counts
            // as tapping it.
            isTuchedVirus = false;
            return;
        }

        /// <summary>
        /// Clamps the target so the mask center stays at least maskRadius inside each field edge
        /// around the overlap image's current center. For a field centered at x 0 and 800 wide with
        /// maskRadius 150, x is held between -250 and 250. If the mask is wider than the field
        /// allows, the upper-bound check runs last and wins.
        /// </summary>
        public void MoveMask(Vector3 pos)
        {
            if (!mStartedGameplay)
            {
                return;
            }

            Vector3 mousePosition = pos;
            // The target takes its z from the last drag-area press, so only x and y follow the
            // pointer.
            mousePosition.z = startWorldPoint.z;
            xPos = overlapImage.transform.position.x;
            yPos = overlapImage.transform.position.y;

            if (mousePosition.x < xPos - (fieldWith / 2) + (maskRadius))
                mousePosition.x = xPos - (fieldWith / 2) + (maskRadius);

            if (mousePosition.x > xPos + (fieldWith / 2) - (maskRadius))
                mousePosition.x = xPos + (fieldWith / 2) - (maskRadius);

            if (mousePosition.y < yPos - (fieldHeight / 2) + (maskRadius))
                mousePosition.y = yPos - (fieldHeight / 2) + (maskRadius);

            if (mousePosition.y > yPos + (fieldHeight / 2) - (maskRadius))
                mousePosition.y = yPos + (fieldHeight / 2) - (maskRadius);

            maskWrapper.transform.position = mousePosition;
            return;
        }

        public override void StartIntro()
        {
            // Starts the intro animation; the mask particle and intro sound follow 1 second later.
            introAnimator.Play("PrepareForGame");
            StartCoroutine(playMaskParticle(1f));
        }

        public override void StartGameplay()
        {
            // Until this runs, taps, drags and finds are ignored.
            mStartedGameplay = true;
        }

        /// <summary>
        /// In the editor, draws the answer area and the whole field as green wire boxes around
        /// layer_3's position, offset by each rect's center. Both rects stay zero-sized until the
        /// main layer is laid out.
        /// </summary>
        private void OnDrawGizmos()
        {
            Gizmos.color = Color.green;
            var tr_pos = (Vector2)layer_3.transform.position;
            Gizmos.DrawWireCube(tr_pos - mAnswersBorder.center, mAnswersBorder.size);
            Gizmos.DrawWireCube(tr_pos - mMainBorders.center, mMainBorders.size);
        }

        /// <summary>
        /// Chosen in the inspector and passed unchanged to every item's
        /// ItemToIsolate.setParameters.
        /// </summary>
        public enum MovementType
        {
            horizontal,
            vertical,
            bothDirection
        }
    }
}
