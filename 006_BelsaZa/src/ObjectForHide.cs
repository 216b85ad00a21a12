/*
 * Lets the player push covering objects around a frame to uncover hidden items. A pointer down on
 * one object claims a static single-owner lock, raycasts the 2D colliders under the cursor and
 * fills a shared list with the topmost covers. Each drag event moves those covers by a shrinking
 * share, and release hands each a slide speed that Update decays with friction. Init must run
 * first, since it caches the transform, image, camera factor and frame rects. Intro and outro
 * tweens fly the object in from below and out toward the screen edge, and a raycast filter ignores
 * clicks on transparent pixels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using CoreEngine;
using Minigames.FindObject;
using UIFX;
using DarkTonic.MasterAudio;

public class ObjectForHide : MonoBehaviour, IDragHandler, ICanvasRaycastFilter
{
    /// <summary>
    /// Static, so shared by every instance: holds the object that took the pointer down, and while
    /// it is set no other object can start a drag.
    /// </summary>
    private static ObjectForHide mControlledObject = null;
    /// <summary>
    /// Also static: the covers moved by the current drag, topmost first. Each Init call replaces it
    /// with a new empty list.
    /// </summary>
    private static List<Transform> mDraggedObjects;

    /// <summary>
    /// Returns the last z angle passed to SetNewRotation, whether random or not.
    /// </summary>
    public float RandomAngle
    {
        get { return randomAngle; }
    }

    private Transform myTransform;
    public Transform MyTransform
    {
        get { return myTransform; }
    }

    private Vector3 startWorldPoint;

    private Vector3 offsetForDragObject;

    #region
    private Rect myRect;
    public Rect MyRect
    {
        get { return myRect; }
    }

    private Rect gameFrameRect;

    private Vector3 gameFramePos;

    #endregion

    private Image myImage;

    private bool isDrag = false;
    private bool isMoveAfterDrag = false;
    private Vector3 mDragDirection;
    private float friction = 1;
    /// <summary>
    /// Slide speed in world units per frame; set by EndDrag and decayed in Update.
    /// </summary>
    private float curDragSpeed;
    private float minSpeedToStartSliding = 1;
    private float maxSpeedSliding = 1;
    /// <summary>
    /// Set in Init as pixelHeight / orthographicSize * 2; EndDrag multiplies the drag length by it.
    /// A 1080 px camera with size 5 gives 432.
    /// </summary>
    private float camHeightKoeff;
    private float randomAngle;

    /// <summary>
    /// Defaults until Init overwrites them: at most this many covers move per drag, and each one
    /// further down moves by the ratio times the one above.
    /// </summary>
    private int mMaxDraggedObjectsCount = 3;
    private float mSecondaryDragRatio = 0.5f;

    #region OBJECTS_SETTINGS
    public float Friction
    {
        get { return friction; }
        set { friction = value; }
    }

    public float MinSpeedToStartSliding
    {
        get { return minSpeedToStartSliding; }
        set { minSpeedToStartSliding = value; }
    }

    public float MaxSpeedSliding
    {
        get { return maxSpeedSliding; }
        set { maxSpeedSliding = value; }
    }
    #endregion

    /// <summary>
    /// Must run before CreateCollider, SetInFrame and the drag calls, which read the cached image,
    /// list, camera factor and rects. The frame values come from the parent's RectTransform, so the
    /// object must already sit under the game frame.
    /// </summary>
    public void Init(int maxDraggedItems, float secondaryDragRatio)
    {
        mDraggedObjects = new List<Transform>();
        myTransform = transform;
        myImage = GetComponent<Image>();
        mMaxDraggedObjectsCount = maxDraggedItems;
        mSecondaryDragRatio = secondaryDragRatio;

        isStartIntro = false;
        isStartOutro = false;

        camHeightKoeff = Camera.main.pixelHeight / Camera.main.orthographicSize * 2f;

        gameFrameRect = transform.parent.GetComponent<RectTransform>().rect;
        myRect = GetComponent<RectTransform>().rect;
        gameFramePos = transform.parent.transform.position;
    }

    /// <summary>
    /// The kinematic Rigidbody2D and the hidden sprite renderer come before the PolygonCollider2D,
    /// so the collider takes the sprite outline; SetDraggedObjects maps a hit on this child back to
    /// the object through its parent. The sprite must be set first.
    /// </summary>
    public void CreateCollider(float scale)
    {
        GameObject objCollider = new GameObject("ObjectForHide", typeof(RectTransform));
        objCollider.transform.SetParent(transform, false);
        objCollider.transform.localScale = new Vector3(scale, scale, scale);
        Rigidbody2D rigidbody = objCollider.AddComponent<Rigidbody2D>();
        rigidbody.isKinematic = true;
        SpriteRenderer spriteRenderer = objCollider.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = myImage.sprite;
        PolygonCollider2D polygonCollider = objCollider.AddComponent<PolygonCollider2D>();
        spriteRenderer.enabled = false;
        polygonCollider.isTrigger = true;
    }

    private void Update()
    {
        //move 
        if (isMoveAfterDrag)
        {
            // Checked before the move, so the frame whose speed drops below 0.1 still applies one
            // last step.
            if (curDragSpeed < 0.1f)
            {
                isMoveAfterDrag = false;
            }

            var newPos = myTransform.position + mDragDirection * curDragSpeed;
            myTransform.position = newPos;
            // Lerp toward zero keeps (1 - deltaTime * friction) of the speed each frame, so a
            // larger Friction ends the slide sooner.
            curDragSpeed = Mathf.Lerp(curDragSpeed, 0, Time.deltaTime * friction);
        }

        //Start intro
        if (isStartIntro)
        {
            UpdateIntro();
        }

        //Start Outro
        if (isStartOutro)
        {
            UpdateOutro();
        }
    }

    /// <summary>
    /// Clamps each axis so the object's half size stays inside the parent frame centred on
    /// gameFramePos. With frame width 800 at x 0 and object width 100, x -400 gives 400 + 50 &gt;
    /// 400, so x becomes -350.
    /// </summary>
    public void SetInFrame()
    {
        Vector3 currentPos = myTransform.position;
        if (currentPos.x < gameFramePos.x && gameFramePos.x - currentPos.x + myRect.width / 2 > gameFrameRect.width / 2)
        {
            currentPos.x = gameFramePos.x - gameFrameRect.width / 2 + myRect.width / 2;
        }

        if (currentPos.x > gameFramePos.x && currentPos.x - gameFramePos.x + myRect.width / 2 > gameFrameRect.width / 2)
        {
            currentPos.x = gameFramePos.x + gameFrameRect.width / 2 - myRect.width / 2;
        }

        if (currentPos.y < gameFramePos.y && gameFramePos.y - currentPos.y + myRect.height / 2 > gameFrameRect.height / 2)
        {
            currentPos.y = gameFramePos.y - gameFrameRect.height / 2 + myRect.height / 2;
        }

        if (currentPos.y > gameFramePos.y && currentPos.y - gameFramePos.y + myRect.height / 2 > gameFrameRect.height / 2)
        {
            currentPos.y = gameFramePos.y + gameFrameRect.height / 2 - myRect.height / 2;
        }

        myTransform.position = currentPos;
    }

    #region OBJECT_CONFIGURATION
    public void SetSprite(Sprite newSprite)
    {
        myImage.sprite = newSprite;
    }

    /// <summary>
    /// Replaces only the z Euler angle, keeps x and y, then stores the angle for RandomAngle.
    /// </summary>
    public void SetNewRotation(float angle)
    {
        Quaternion curRotation = transform.rotation;
        Vector3 euler = curRotation.eulerAngles;
        euler.z = angle;
        curRotation.eulerAngles = euler;
        transform.rotation = curRotation;

        randomAngle = angle;
    }

    public void SetNewRandomRotation(float maxAngle)
    {
        // The local shadows the field; SetNewRotation stores the value.
        float randomAngle = UnityEngine.Random.Range(-maxAngle, maxAngle);
        SetNewRotation(randomAngle);
    }

    /// <summary>
    /// A 256 x 128 texture at 50 gives 128 x 64. The rects are recached afterwards because
    /// SetInFrame reads them and the size has just changed.
    /// </summary>
    public void SetNewSize(float percent)
    {
        RectTransform rt = GetComponent<RectTransform>();
        float width = myImage.mainTexture.width / 100f * percent;
        float height = myImage.mainTexture.height / 100f * percent;
        rt.sizeDelta = new Vector2(width, height);

        gameFrameRect = transform.parent.GetComponent<RectTransform>().rect;
        myRect = GetComponent<RectTransform>().rect;
        gameFramePos = transform.parent.transform.position;
    }
    #endregion

    /// <summary>
    /// Rebuilds the shared list from the 2D colliders under the mouse, up to 100 units along the
    /// camera ray; hits whose parent carries ObjectToFind are skipped, so targets never move.
    /// </summary>
    private void SetDraggedObjects()
    {
        mDraggedObjects.Clear();
        RaycastHit2D[] hitsArray = Physics2D.GetRayIntersectionAll(Camera.main.ScreenPointToRay(Input.mousePosition), 100);
        for (int i = 0; i < hitsArray.Length; i++)
        {
            if (hitsArray[i].collider != null && hitsArray[i].collider.transform.parent.GetComponent<ObjectToFind>() == null)
            {
                mDraggedObjects.Add(hitsArray[i].collider.transform.parent);
            }
        }

        // Topmost first, so the trim below keeps the covers the player can see.
        mDraggedObjects.Sort(CompareBySiblingIndex);

        if (mDraggedObjects.Count > mMaxDraggedObjectsCount)
        {
            mDraggedObjects.RemoveRange(mMaxDraggedObjectsCount, mDraggedObjects.Count - mMaxDraggedObjectsCount);
        }

        // Walks from the lowest entry to the top one, moving each to the end of its siblings. For
        // a list A, B, C, the order becomes C, B, A with A drawn on top, so all rise above the
        // rest and keep their order.
        for (int i = mDraggedObjects.Count - 1; i >= 0; i--)
        {
            mDraggedObjects[i].SetAsLastSibling();
        }
    }

    /// <summary>
    /// Returns -1 when x has the higher sibling index, giving a descending sort; it never returns
    /// 0.
    /// </summary>
    private int CompareBySiblingIndex(Transform x, Transform y)
    {
        if (y.GetSiblingIndex() < x.GetSiblingIndex())
        {
            return -1;
        }
        else
        {
            return 1;
        }
    }

    /// <summary>
    /// Returns at once if any object already holds control, so a second press can't start a
    /// competing drag.
    /// </summary>
    public void OnDownObject()
    {
        if (mControlledObject != null)
            return;

        SetDraggedObjects();

        MasterAudio.PlaySoundAndForget("Find_Object_Clicked");

        //get controll on this object
        mControlledObject = this;
        isMoveAfterDrag = false;
    }

    public void OnDrag(PointerEventData data)
    {
        // Only the object holding the lock moves the covers; other instances ignore drag events.
        if (mControlledObject != this)
            return;

        isDrag = true;
        // Turns the pixel delta into world units, since an orthographic view spans 2 *
        // orthographicSize units over the screen height: 54 px on a 1080 px screen with size 5
        // gives 0.5.
        mDragDirection = data.delta / Screen.height * Camera.main.orthographicSize * 2;

        for (int i = 0; i < mDraggedObjects.Count; i++)
        {
            if (mDraggedObjects[i] != null)
            {
                // The i-th cover moves by ratio^i of the delta: with ratio 0.5 the moves are 0.5,
                // 0.25 and 0.125. The loop stops at the first null or destroyed entry.
                mDraggedObjects[i].position += mDragDirection * Mathf.Pow(mSecondaryDragRatio, i);
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Releases the lock only if this object holds it; without a drag since the press, nothing
    /// slides.
    /// </summary>
    public void OnUpObject()
    {
        //Release control
        if (mControlledObject == this)
            mControlledObject = null;

        if (isDrag)
        {
            isDrag = false;
            Vector3 dragDirection = mDragDirection;

            MasterAudio.PlaySoundAndForget("Find_Object_Moved");

            // Each cover gets the last drag delta, scaled down by the ratio once per step down the
            // list, as in OnDrag.
            for (int i = 0; i < mDraggedObjects.Count; i++)
            {
                mDraggedObjects[i].GetComponent<ObjectForHide>().EndDrag(dragDirection);
                dragDirection *= mSecondaryDragRatio;
            }
        }
    }

    /// <summary>
    /// Speed is the delta length times the camera factor and this frame's deltaTime: 0.5 * 432 *
    /// 0.016 is about 3.5. Sliding starts only at or above MinSpeedToStartSliding. The cap to
    /// MaxSpeedSliding comes after that test, so it can't block a start. The direction is
    /// normalised because Update multiplies it by the speed.
    /// </summary>
    public void EndDrag(Vector3 direction)
    {
        curDragSpeed = direction.magnitude * camHeightKoeff * Time.deltaTime;

        if (curDragSpeed >= minSpeedToStartSliding)
        {
            isMoveAfterDrag = true;
        }

        if (curDragSpeed > maxSpeedSliding)
        {
            curDragSpeed = maxSpeedSliding;
        }

        mDragDirection = direction.normalized;
    }

    #region INTRO

    private Vector3 myStartLocalPos;
    private Vector3 beforeIntroLocalPos;
    /// <summary>
    /// Saves the layout position as the intro target and drops the object one screen height below
    /// centre. x is scaled by screenHeight / abs(y) and clamped to orthographicSize * aspect either
    /// way. With size 5, aspect 1.6 and start (2, 4), the factor is 2.5, so the object starts at
    /// (5, -10). With y 0 the factor is the screen height itself.
    /// </summary>
    public void SetPosBeforeIntro()
    {
        myStartLocalPos = myTransform.localPosition;

        float screenHeight = Camera.main.orthographicSize * 2f;
        float screenWidth = (Camera.main.orthographicSize * Camera.main.aspect);

        float horizontalKoef = screenHeight;

        if (myStartLocalPos.y != 0)
        {
            horizontalKoef = screenHeight / Mathf.Abs(myStartLocalPos.y);
        }

        float horizontalPos = myStartLocalPos.x * horizontalKoef;
        if (horizontalPos < 0 && horizontalPos < -screenWidth)
        {
            horizontalPos = -screenWidth;
        }
        if (horizontalPos > 0 && horizontalPos > screenWidth)
        {
            horizontalPos = screenWidth;
        }

        Vector3 startPos = new Vector3(horizontalPos, -screenHeight, myStartLocalPos.z);
        myTransform.localPosition = startPos;
    }

    private float introTimeCounter = 0f;
    private float introSpeed = 1.5f;
    private bool isStartIntro = false;
    /// <summary>
    /// Flies from the current spot to the position saved by SetPosBeforeIntro, so that must run
    /// first.
    /// </summary>
    public void StartIntro()
    {
        beforeIntroLocalPos = myTransform.localPosition;
        introTimeCounter = 0f;
        isStartIntro = true;
    }

    private void UpdateIntro()
    {
        // At speed 1.5 the counter reaches 1 after about 0.67 s, and the final snap sets the exact
        // target.
        introTimeCounter += Time.deltaTime * introSpeed;

        var newPos = Vector3.Lerp(beforeIntroLocalPos, myStartLocalPos, introTimeCounter);
        newPos.z = myStartLocalPos.z;

        myTransform.localPosition = newPos;

        if (introTimeCounter >= 1)
        {
            myTransform.localPosition = myStartLocalPos;
            isStartIntro = false;
        }
    }


    #endregion

    #region OUTRO
    private float outroSpeed = 1.5f;
    private bool isStartOutro = false;
    private Vector3 endPos;
    private Vector3 lastMyPos;
    private float outroTimeCounter = 0;
    /// <summary>
    /// Cancels any slide and sets an end point on the line from the local origin through the
    /// current position, scaled by the smaller of screenWidth / abs(x) and screenHeight / abs(y).
    /// With size 5 and aspect 1.6 the view is 16 x 10, so from (4, 2) the factors are 4 and 5 and
    /// the end is (16, 8). Equal factors fall back to the screen height, and an object at the
    /// origin goes straight up by one screen height.
    /// </summary>
    public void StartOutro()
    {
        isMoveAfterDrag = false;
        lastMyPos = myTransform.localPosition;

        float screenWidth = Camera.main.orthographicSize * 2f * Camera.main.aspect;
        float screenHeight = Camera.main.orthographicSize * 2f;

        float horizontalKoef = screenWidth;
        float verticalKoef = screenHeight;

        if (lastMyPos.x != 0)
        {
            horizontalKoef = screenWidth / Mathf.Abs(lastMyPos.x);
        }
        if (lastMyPos.y != 0)
        {
            verticalKoef = screenHeight / Mathf.Abs(lastMyPos.y);
        }

        float multypleValue = screenHeight;
        if (horizontalKoef < verticalKoef && horizontalKoef != 0)
        {
            multypleValue = horizontalKoef;
        }
        else if (verticalKoef < horizontalKoef && verticalKoef != 0)
        {
            multypleValue = verticalKoef;
        }

        if (lastMyPos.x == 0 && lastMyPos.y == 0)
        {
            endPos = new Vector3(0, multypleValue, 0);
        }
        else
        { 
            endPos = lastMyPos * multypleValue;
        }

        endPos.z = myTransform.localPosition.z;
        outroTimeCounter = 0f;
        isStartOutro = true;
    }

    private void UpdateOutro()
    {
        // Vector3.Lerp clamps its factor to 1, so the last frame lands on endPos.
        outroTimeCounter += Time.deltaTime * outroSpeed;

        Vector3 middlePos = Vector3.Lerp(lastMyPos, endPos, outroTimeCounter);
        middlePos.z = myTransform.localPosition.z;

        myTransform.localPosition = middlePos;

        if (outroTimeCounter >= 1)
        {
            isStartOutro = false;
        }
    }

    #endregion

    #region raycast filer
    /// <summary>
    /// A pointer hit counts only over an opaque sprite pixel. The local point becomes a 0 to 1
    /// fraction of the rect, which assumes a centred pivot, and then a pixel in the sprite's
    /// textureRect. Width 200 and local x 50 give 0.75; with a textureRect at x 64 and width 128,
    /// that is pixel 160. GetPixel needs a readable texture.
    /// </summary>
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        var sprite = myImage.sprite;

        var rt = (RectTransform)myTransform;
        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, sp, eventCamera, out localPos);

        Vector2 currentPosToRect = new Vector2((rt.rect.width / 2 + localPos.x) / rt.rect.width, (rt.rect.height / 2 + localPos.y) / rt.rect.height);

        Rect spriteRect = sprite.textureRect;
        Vector2 globalPos = new Vector2(spriteRect.x + spriteRect.width * currentPosToRect.x, spriteRect.y + spriteRect.height * currentPosToRect.y);

        var alpha = sprite.texture.GetPixel(Mathf.RoundToInt(globalPos.x), Mathf.RoundToInt(globalPos.y)).a;
        return alpha > 0;
    }
    #endregion
}
