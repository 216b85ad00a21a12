using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws a frame time graph into a texture the size of the rect, one column per frame. It wraps
/// when it reaches the right edge.
/// </summary>
[RequireComponent(typeof(Image))]
public class PerformanceGraph : MonoBehaviour
{
	
	[SerializeField]
	Color32 mClearColor;
	[SerializeField]
	Color mGuideColor;
	[SerializeField]
	Color mFPSColor;
	
	[SerializeField]
	float[] mFPSGuides;
	
	[SerializeField] 
	float mVerticalScale; 

	Texture2D mTexture;

	//what pixel are we on?
	int mXPixel;
	//what is the last y pixel we were on
	int mLastYPixel;

	/// <summary>
	/// The size comes from sizeDelta, so a stretched rect with a zero or negative sizeDelta gives a
	/// texture of the wrong size.
	/// </summary>
	public void Start()
	{
		RectTransform rectTransf = (RectTransform)transform; 
		// texture matches the size of the rect
		mTexture = new Texture2D((int)rectTransf.sizeDelta.x, (int)rectTransf.sizeDelta.y);
		ClearTexture();

		GetComponent<Image>().sprite =
			Sprite.Create(mTexture, new Rect(0, 0, rectTransf.sizeDelta.x, rectTransf.sizeDelta.y), Vector2.zero);
	}

	public void Update()
	{
		//how many pixes high should this be based on the scale
		var thisYPixel = TimeToPixel(Time.unscaledDeltaTime);
		//draw a connecting line if applicable
		var min = ClampToTexture(thisYPixel < mLastYPixel ? thisYPixel : mLastYPixel);
		// Fills from the previous sample to this one, so big jumps draw as a line and not as
		// single dots.
		var max = ClampToTexture(thisYPixel < mLastYPixel ? mLastYPixel : thisYPixel);
		for (int y = min; y <= max; y++)
		{
			mTexture.SetPixel(mXPixel, y, mFPSColor);
		}
		// Apply uploads the whole texture every frame.
		mTexture.Apply();
		mXPixel++;
		mLastYPixel = thisYPixel;
		// When the last column is drawn, the graph is cleared and restarts at the left.
		if (mXPixel == mTexture.width)
		{
			ClearTexture();
			mXPixel = 0;
		}
	}


	private void ClearTexture()
	{
		// clear the texture
		Color32[] fill = new Color32[mTexture.width * mTexture.height];
		for (int i = 0; i < fill.Length; i++)
		{
			fill[i] = mClearColor;
		}
		mTexture.SetPixels32(fill);
		
		// draw the horizontal guides
		foreach (float fps in mFPSGuides)
		{
			// Guides are drawn at frame time 1/fps. Example: with a scale of 1 and a height of
			// 100, a 30 fps guide sits at pixel 3. The yPixel is not clamped, so a guide outside
			// the height is not drawn.
			int yPixel = TimeToPixel(1/fps);
			for (int x = 0; x < mTexture.width; x++)
			{
				mTexture.SetPixel(x, yPixel, mGuideColor);
			}
		}
		mTexture.Apply();
	}

	private int TimeToPixel(float elapsed)
	{
		// Pixel row = scale × height × seconds. Example: 2 × 200 × 0.016 s = 6.4, which truncates
		// to 6.
		return (int)(mVerticalScale * mTexture.height * elapsed);
	}

	/// <summary>
	/// Keeps a row index inside 0 to height − 1.
	/// </summary>
	private int ClampToTexture(int val)
	{
		if (val < 0)
		{
			return 0;
		}
		if (val >= mTexture.height)
		{
			return mTexture.height - 1;
		}
		return val;
	}
}
