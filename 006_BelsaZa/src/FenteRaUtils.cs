/*
 * Static helpers for geometry (segment tests, rotations, Bézier sampling, screen and world
 * rectangles), scene-graph searches, mouse raycasting, camera clamping, particle toggling, string
 * cleanup and UI image sizing. No method keeps state between calls; each works from its arguments
 * plus Unity globals such as Camera.main and Input.mousePosition, or the clock.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using CoreEngine.BundleManager;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public static class FenteRaUtils  {
	
	/// <summary>
	/// Sorts boxed RaycastHit values by ascending distance for the non-generic IComparer sort
	/// overloads; equal distances compare as 0.
	/// </summary>
	public class RayCastHitComparer : IComparer 
	{
        int IComparer.Compare(System.Object a, System.Object b) 
		{
            if(((RaycastHit)a).distance < ((RaycastHit)b).distance)
			{ 
				return -1;
			}
            if (((RaycastHit)a).distance > ((RaycastHit)b).distance)
            {
                return 1;
            }
            return 0;
        }
		
        public static IComparer SorHit()
		{
            return new RayCastHitComparer();
        }
    }

	#region Secret Formats

	private const string MainMenuName = "MainMenu";
	private const string AppInitName = "AppInit";

	#endregion

	#region Fast Math

	/// <summary>
	/// Tests whether segment p1–p2 crosses segment p3–p4 without dividing. With A = p2 - p1, B = p3
	/// - p4 and C = p1 - p3, the crossing lies at d/a along one segment and a2/a along the other,
	/// and both must lie in 0..1. Segments that share an endpoint are decided by whether a free
	/// endpoint lies inside the other bounds, with z taken from bounds2.min.z.
	/// </summary>
	public static bool FasterAPLineSegmentIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, Bounds bounds1, Bounds bounds2)
	{
		Vector2 line1 = p2-p1;
		Vector2 line2 = p3 - p4;
		Vector2 diff = p1 -p3;

		// a1 and a are the same cross product, Ay*Bx - Ax*By, which is the shared denominator; d
		// and a2 are the numerators.
		float d = line2.y * diff.x - line2.x * diff.y;
		float a1 = line1.y * line2.x - line1.x * line2.y;
		float a2 = line1.x * diff.y - line1.y * diff.x;
		float a = line1.y * line2.x - line1.x * line2.y;


		bool intersect = true;

		if(p1 == p3)
		{
			intersect = bounds2.Contains(new Vector3(p2.x,p2.y,bounds2.min.z)) || bounds1.Contains(new Vector3(p4.x,p4.y,bounds2.min.z));
		}
		else if(p1 == p4)
		{
			intersect = bounds2.Contains(new Vector3(p2.x,p2.y,bounds2.min.z)) || bounds1.Contains(new Vector3(p3.x,p3.y,bounds2.min.z));
		}
		else if(p2 == p4)
		{
			intersect = bounds2.Contains(new Vector3(p1.x,p1.y,bounds2.min.z)) || bounds1.Contains(new Vector3(p3.x,p3.y,bounds2.min.z));
		}
		else if(p2==p3)
		{
			intersect = bounds2.Contains(new Vector3(p1.x,p1.y,bounds2.min.z)) ||bounds1.Contains(new Vector3(p4.x,p4.y,bounds2.min.z));
		}
		else if(a1 == 0 || a == 0)
		{
			// A zero denominator means parallel or collinear segments, which are reported as not
			// intersecting even when they overlap.
			intersect=false;
		}
		else
		{
			// The range checks flip with the sign of a. For p1 (0,0), p2 (2,2), p3 (0,2) and p4
			// (2,0), a = -8, d = -4 and a2 = -4; both ratios are 0.5, so the segments cross at
			// their midpoints.
			if( a>0)
			{ if(d<0 || d>a) intersect = false;}
			else
			{if(d>0 ||d<a)intersect = false;}
			
			if(intersect)
			{
				if( a>0)
				{ if(a2<0 || a2>a) intersect = false;}
				else
				{ if(a2>0 ||a2<a)intersect = false;}
			}
		}

		return  intersect ;
	}

	/// <summary>
	/// Switches the object, its direct children and their particle systems on or off together;
	/// deeper descendants only follow their parent's active state. Enabling restarts each system
	/// from its start. Disabling stops each system and clears particles already emitted, so none
	/// linger.
	/// </summary>
	public static void EnableParticleSystemHardWay(GameObject go, bool value )
	{
		ParticleSystem tParticle = go.GetComponent<ParticleSystem>();

		go.SetActive(value);

		if(tParticle != null)
		{
			tParticle.enableEmission = value;
		}

		if(value)
		{
			if(tParticle != null)
			{
				// Simulate(0) resets each system to its start, and Play then runs it from the beginning.
				tParticle.Simulate(0);
				tParticle.Play();
			}

			for(int i = 0; i< go.transform.childCount; i++)
			{
				ParticleSystem tChildParticle = go.transform.GetChild(i).GetComponent<ParticleSystem>();

				go.transform.GetChild(i).gameObject.SetActive(true);
				if(tChildParticle != null)
				{
					tChildParticle.enableEmission = true;
					tChildParticle.Simulate(0);
					tChildParticle.Play();
				}
			}
		}
		else
		{
			if(tParticle != null)
			{
				tParticle.Stop();
				tParticle.Clear();
			}

			for(int i = 0; i< go.transform.childCount; i++)
			{
				ParticleSystem tChildParticle = go.transform.GetChild(i).GetComponent<ParticleSystem>();

				go.transform.GetChild(i).gameObject.SetActive(false);

				if(tChildParticle != null)
				{
					tChildParticle.Stop();
					tChildParticle.Clear();
				}
			}
		}
	}

	#endregion

	#region Graph

	public static Transform GetTopMostParent(Transform Trans)
	{
		if( Trans.parent == null)
		{
			return Trans;
		}
		
		return GetTopMostParent(Trans.parent);
	}
	
	/// <summary>
	/// True when Parent is any ancestor, not only the direct parent. A transform is not its own
	/// child, and a null Parent or a root Child gives false.
	/// </summary>
	public static bool IsChildOf(Transform Child, Transform Parent)
	{
		if( Child.parent == null || Parent == null)
		{
			return false;
		}
		
		if(Child.parent == Parent)
		{
			return true;
		} 
		
		return IsChildOf(Child.parent,Parent);
	}

	/// <summary>
	/// Depth-first search that checks Parent itself first, then each child subtree in order, and
	/// returns the first match or null.
	/// </summary>
	public static Transform GetChildNamed(Transform Parent, string name)
	{
		if(Parent.name == name)
		{
			return Parent;
		}
		
		for(int i = 0; i <Parent.childCount; ++i)
		{
			Transform tTrans = GetChildNamed(Parent.GetChild(i),name);
			if(tTrans != null)
			{
				return tTrans;
			}
		}
		return null;
	}

	/// <summary>
	/// Leaf children are always added. Children that have children of their own are entered only
	/// while depth is not 0, with depth reduced by one each level, so a negative depth means no
	/// limit. isDescending puts a node's own components before its children's, otherwise after.
	/// With depth 0 the result holds transform's own components and those of its leaf children;
	/// non-leaf children are skipped entirely.
	/// </summary>
	public static List<T> GetAllComponentsInChildren<T> ( Transform transform, int depth = -1, bool isDescending = false ) where T : Component
	{
		var list = new List<T>();
		
		if ( isDescending )
		{
			list.AddRange( transform.GetComponents<T>() );
		}

		for ( int i = 0; i < transform.childCount; ++i )
		{
			var child = transform.GetChild( i );
			if ( child.childCount > 0 )
			{
                if (depth != 0)
                {
                    list.AddRange(GetAllComponentsInChildren<T>(child, depth - 1, isDescending));
                }
			}
			else
			{
				list.AddRange( child.GetComponents<T>() );
			}
		}

		if ( !isDescending )
		{
			list.AddRange( transform.GetComponents<T>() );
		}

		return list;
	}

	#endregion
	
	#region Vectors

	/// <summary>
	/// Projects the top-left (min.x, max.y) and bottom-right (max.x, min.y) corners at near-clip z.
	/// The rect starts at the projected left x and bottom y, so width and height are positive for
	/// an upright camera.
	/// </summary>
	public static Rect BoundsToScreenRect(this Bounds bounds, Camera cam) 
	{
		//compute local to global
		Vector3 cen = cam.WorldToScreenPoint(new Vector3(bounds.min.x,bounds.max.y,cam.nearClipPlane));
		Vector3 ext = cam.WorldToScreenPoint(new Vector3(bounds.max.x,bounds.min.y,cam.nearClipPlane));
		
		Rect result = new Rect(cen.x, ext.y, ext.x-cen.x, cen.y-ext.y);
		
		return result;
	}

	public static Bounds ScreenRectToBounds(Rect screenRect, Camera cam) 
	{
		//compute local to global
		Vector3 a = cam.ScreenToWorldPoint(new Vector3(screenRect.xMin,screenRect.yMax,cam.nearClipPlane));
		Vector3 b = cam.ScreenToWorldPoint(new Vector3(screenRect.xMax,screenRect.yMin,cam.nearClipPlane));
		
		// a is the top-left world corner, so a.y - b.y is the height; the size is a Vector2, which
		// gives the bounds a z size of 0.
		Bounds result = new Bounds(a+(b-a)/2.0f, new Vector2(b.x-a.x,a.y-b.y));
		
		return result;
	}

	/// <summary>
	/// Angle is in degrees and turns counter-clockwise; Vec.z is ignored, so (1,0,0) rotated by 90
	/// gives about (0,1,0).
	/// </summary>
	public static Vector3 RotateVector2d(Vector3 Vec, float Angle)
	{
		// x' = cos(angle)*x - sin(angle)*y
		// y' = sin(angle)*x + cos(angle)*y
		return new Vector3(Mathf.Cos(Mathf.Deg2Rad*Angle)*Vec.x-Mathf.Sin(Mathf.Deg2Rad*Angle)*Vec.y,
						   Mathf.Sin(Mathf.Deg2Rad*Angle)*Vec.x+Mathf.Cos(Mathf.Deg2Rad*Angle)*Vec.y,
						   0.0f);
	}
	
	public static Vector3 RotateVector3d(float AngleDeg, Vector3 VecToRotAbout, Vector3 VecToRotate)
	{
		// Rotation matrix form courtesy of "Efficient Rotation of 3D Vectors Between Arbitrary Axes" 
		// http://www.terathon.com/code/rotation.html
		// v= v cos + (k × v)sin + k(k · v)(1 - cos)
		Vector3 VecRotRes;
		float CosAng = Mathf.Cos(Mathf.Deg2Rad*AngleDeg);
		float SinAng = Mathf.Sin(Mathf.Deg2Rad*AngleDeg);
		
		// The perpendicular part times cos, plus the parallel part, expands to v cos + k(k·v)(1 -
		// cos), as in the formula above. This holds only for a unit-length VecToRotAbout, because
		// Parallel does not normalize.
		VecRotRes = Perpendicular(VecToRotate,VecToRotAbout)*CosAng + 
					Vector3.Cross(VecToRotAbout, VecToRotate)*SinAng +
					Parallel(VecToRotate,VecToRotAbout);
				
		return VecRotRes;
	}

	/// <summary>
	/// Projection removal for a unit axis: vec (3,4,0) with axis (1,0,0) has parallel part (3,0,0)
	/// and perpendicular part (0,4,0).
	/// </summary>
	public static Vector3 Perpendicular(Vector3 vec, Vector3 axis)
	{
		Vector3 vecPer = vec - Parallel(vec,axis);
		return vecPer;
	}

	public static Vector3 Parallel(Vector3 vec, Vector3 axis)
	{
		Vector3 vecPar = axis*Vector3.Dot(vec, axis);
		return vecPar;
	}

	public static List<Vector2> CreateBezier2DCurve( Vector2 StartPos, Vector2 ControlPos, Vector2 EndPos)
	{
		return CreateBezier2DCurve(StartPos,ControlPos,EndPos,2.0f);
	}

	/// <summary>
	/// Samples the quadratic Bézier (1-t)²S + 2t(1-t)C + t²E at t = i/n for i from 0 to n-1, where
	/// n = ceil(PtsByMeter × straight start-to-end distance), then appends EndPos. Start (0,0), end
	/// (3,0) at 2 per meter gives n = 6 and 7 points; equal start and end give only EndPos.
	/// </summary>
	public static List<Vector2> CreateBezier2DCurve( Vector2 StartPos, Vector2 ControlPos, Vector2 EndPos, float PtsByMeter)
	{
		List<Vector2> BezierPoints = new List<Vector2>();
		float PtsItterMax = Mathf.CeilToInt(PtsByMeter*(Vector3.Distance(StartPos,EndPos)));
		int PtsItter = 0;
		Vector2 BezierPt = EndPos;
		
		while(PtsItter < PtsItterMax)
		{
			BezierPt.x = (1.0f-PtsItter/PtsItterMax)*(1.0f-PtsItter/PtsItterMax)*StartPos.x + 2*PtsItter/PtsItterMax*(1.0f-PtsItter/PtsItterMax)*ControlPos.x + PtsItter/PtsItterMax*PtsItter/PtsItterMax*EndPos.x;
			BezierPt.y = (1.0f-PtsItter/PtsItterMax)*(1.0f-PtsItter/PtsItterMax)*StartPos.y + 2*PtsItter/PtsItterMax*(1.0f-PtsItter/PtsItterMax)*ControlPos.y + PtsItter/PtsItterMax*PtsItter/PtsItterMax*EndPos.y;
			
			PtsItter += 1;
			BezierPoints.Add(BezierPt);
		}
		
		BezierPoints.Add(EndPos);
		
		return BezierPoints;
	}


	public static List<Vector3> CreateBezier3DCurve( Vector3 StartPos, Vector3 ControlPos, Vector3 EndPos)
	{
		return CreateBezier3DCurve(StartPos,ControlPos,EndPos,2.0f);
	}

	public static List<Vector3> CreateBezier3DCurve( Vector3 StartPos, Vector3 ControlPos, Vector3 EndPos, float PtsByMeter)
	{
		// Same sampling in 3D; the counters are ints here, and the casts and float factors keep
		// every i/n term in float division.
		int PtsItterMax = Mathf.CeilToInt(PtsByMeter*(Vector3.Distance(StartPos,EndPos)));
		List<Vector3> BezierPoints = new List<Vector3>(PtsItterMax);
		int PtsItter = 0;
		Vector3 BezierPt = EndPos;
		
		while(PtsItter < PtsItterMax)
		{
			BezierPt.x = (1.0f-(float)PtsItter/(float)PtsItterMax)*(1.0f-(float)PtsItter/(float)PtsItterMax)*StartPos.x + 
				2.0f*PtsItter/PtsItterMax*(1.0f-(float)PtsItter/(float)PtsItterMax)*ControlPos.x + 
					((float)PtsItter/(float)PtsItterMax)*PtsItter/PtsItterMax*EndPos.x;
			BezierPt.y = (1.0f-(float)PtsItter/(float)PtsItterMax)*(1.0f-(float)PtsItter/(float)PtsItterMax)*StartPos.y + 
				2.0f*PtsItter/PtsItterMax*(1.0f-(float)PtsItter/(float)PtsItterMax)*ControlPos.y + 
					((float)PtsItter/(float)PtsItterMax)*PtsItter/PtsItterMax*EndPos.y;
			BezierPt.z = (1.0f-(float)PtsItter/(float)PtsItterMax)*(1.0f-(float)PtsItter/(float)PtsItterMax)*StartPos.z + 
				2.0f*PtsItter/PtsItterMax*(1.0f-(float)PtsItter/(float)PtsItterMax)*ControlPos.z + 
					((float)PtsItter/(float)PtsItterMax)*PtsItter/PtsItterMax*EndPos.z;
			
			PtsItter += 1;
			BezierPoints.Add(BezierPt);
		}
		
		BezierPoints.Add(EndPos);
		
		return BezierPoints;
	}

	#endregion
	
	#region Clamp

	/// <summary>
	/// layer goes to Physics.Raycast as a layer mask, so the default 2 selects only layer index 1.
	/// </summary>
	public static T DoClassicRaycasting<T> (int layer = 2) where T : Component
	{
		Vector3 tHitpoint = Vector3.zero;
		return DoClassicRaycasting<T> (out tHitpoint, layer);


	}
	public static T DoClassicRaycasting<T> (out Vector3 hitPoint, int layer = 2) where T : Component
	{
		T goComponent = null;
		
		var go = DoClassicRaycasting(out hitPoint, layer);
		
		if (go != null)
		{
			goComponent = go.GetComponent<T>();
		}
		
		return goComponent;
	}

	public static GameObject DoClassicRaycasting (Camera usedCamera, out Vector3 hitPoint, int layer = 2)
	{
		GameObject go = null;
		// Input.mousePosition has z 0, so the ray starts at the mouse point on the camera's plane.
		// It runs along world +Z, not along the camera's forward, for up to 5000 units; hits on
		// inactive objects leave null and a zero hitPoint.
		Vector3 raycastorigin = usedCamera.ScreenToWorldPoint(Input.mousePosition);
		Ray ray = new Ray(raycastorigin, Vector3.forward);
		hitPoint = Vector3.zero;
		
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit,5000f, layer) && hit.transform.gameObject.activeInHierarchy)
		{
			go = hit.transform.gameObject;
			hitPoint = hit.point;
		}
		return go;
	}


	public static GameObject DoClassicRaycasting (out Vector3 hitPoint, int layer = 2)
	{
		return DoClassicRaycasting(Camera.main,out hitPoint, layer);
	}

	//Give the new position for map camera so it's contrain in the worldRect bounding box
	public static Vector3 ClampCameraPosition(Camera cam, Rect worldBounds)
	{
		Vector3 topRightCorner = cam.ViewportToWorldPoint(new Vector3(1, 1, cam.nearClipPlane));
		Vector3 bottomLeftCorner = cam.ViewportToWorldPoint(new Vector3(0, 0, cam.nearClipPlane));
	
		bool needUpdate = false;
		
		Vector3 newPos = cam.transform.position;
		
		if( bottomLeftCorner.x < worldBounds.xMin)
		{
			float diff = worldBounds.xMin-bottomLeftCorner.x;
			newPos.x += diff;
			needUpdate = true;
		}
		// When the view is wider than the bounds, both shifts apply and cancel in part. A view x
		// of -1..11 against bounds 0..10 adds 1 and then subtracts 1, leaving the camera centred.
		if( topRightCorner.x > worldBounds.xMax)
		{
			float diff = topRightCorner.x-worldBounds.xMax;
			newPos.x -= diff;
			needUpdate = true;
		}
		
		if( bottomLeftCorner.y < worldBounds.yMin)
		{
			float diff = worldBounds.yMin-bottomLeftCorner.y;
			newPos.y += diff;
			needUpdate = true;
		}
		if( topRightCorner.y > worldBounds.yMax)
		{
			float diff = topRightCorner.y-worldBounds.yMax;
			newPos.y -= diff;
			needUpdate = true;
		}
		if (needUpdate)
		{
			return newPos;
		}
		else return cam.transform.position;
	}

	#endregion

	#region strings
		/// <summary>
		/// Builds the code from two-digit chunks of the current UTC tick count. A chunk from 0 to
		/// 64 indexes the 65-character alphabet directly. A chunk from 65 to 99 is split into its
		/// two digits, each used as an index, so "07" gives 'h' and "82" gives "ic". A trailing odd
		/// digit is dropped.
		/// </summary>
		public static string GetUniqueStringCode()
		{
			var tempString = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789!@#";
			var ticksString = (DateTime.UtcNow.Ticks).ToString();
			string code = string.Empty;
			int tempInt;
			for(int i=0; i < tempString.Length; i=i+2)
			{
				if (i+2 <= ticksString.Length)
				{
					tempInt = int.Parse(ticksString.Substring(i,2));
					if (tempInt > (tempString.Length - 1))
					{
						double c1 = double.Parse(tempInt.ToString().Substring(0,1));
						double c2 = double.Parse(tempInt.ToString().Substring(1,1));
						code += tempString[Convert.ToInt32(c1)];
						code += tempString[Convert.ToInt32(c2)];
					}
					else
					{
						code += tempString[tempInt];				
					}
				}
			}
			return code;
		}


		/// <summary>
		/// Keeps digits and every '.', so "1,234.5 kg" becomes "1234.5" and "1.2.3" stays
		/// unchanged.
		/// </summary>
		public static string ClearNonNumericInString (string s)
		{
			string rString = string.Empty;
			char current;
			foreach  ( char c in s ) 
			{
				current = c;	
				if ( ( current >= "0"[0] && current <= "9"[0] ) || (current == '.'))
				{
					rString += current;
				}
			}
			return rString;
		}

		/// <summary>
		/// Keeps digits only, so "-12.5" becomes "125".
		/// </summary>
		public static string ClearNonIntegerInString (string s)
		{
			string rString = string.Empty;
			char current;
			foreach  ( char c in s ) 
			{
				current = c;	
				if ( ( current >= "0"[0] && current <= "9"[0] ))
				{
					rString += current;
				}
			}
			return rString;
		}

		/// <summary>
		/// Add \n at the right place in a sentence to avoid a line containing more characters than lineLength
		/// </summary>
	/// <param name="input">Text to resolve</param>
	/// <param name="lineLength">Maximul length in character of a line</param>
	/// <returns>the text with insert \n</returns>
	public static string ResolveTextSize(string input,int lineLength)
	{
		// Splits on single spaces and adds words greedily, starting a new line whenever adding "
		// word" would pass lineLength; a word longer than the limit gets a line of its own.
		string[] input_array = input.Split(" "[0]);
		string return_ = string.Empty;
		string current_string = string.Empty;
		foreach(string current in input_array)
		{
			string temp = current_string+" "+current;
			if(temp.Length >lineLength)
			{
				return_ +=current_string+"\n";
				current_string = current;
			}
			else
			{
				current_string = temp;
			}
		}
		return_ +=current_string;
		// Only the first line starts with a space, and this Substring removes it; that space also
		// counts against the first line's limit. "aa bb cc" with a limit of 5 gives "aa\nbb cc".
		return return_.Substring(1,return_.Length-1);
	}

	#endregion

	#region Resizer

		public static void SetTextureAndKeepRatio(this RawImage image,Texture texture, bool resizeHeight = true)
		{
			SetTextureAndKeepRatio(image.gameObject,texture,resizeHeight);

			image.texture = texture;

		}

		public static void SetTextureAndKeepRatio(this Image image,Sprite sprite, bool resizeHeight = true)
		{
						SetTextureAndKeepRatio(image.gameObject,sprite.texture,resizeHeight);
                        image.sprite = sprite;
		}
        
        /// <summary>
        /// Fixes one side of sizeDelta and derives the other from the texture's aspect ratio. With
        /// resizeHeight, sizeDelta (200,50) and a 400×300 texture give a height of 200 × 300/400 =
        /// 150. sizeDelta equals the rect size only when the anchors don't stretch.
        /// </summary>
        private static void SetTextureAndKeepRatio(GameObject go,Texture texture,bool resizeHeight)
        {
            RectTransform tGORect = go.GetComponent<RectTransform>();
            Vector2 tNewSize = tGORect.sizeDelta;
            
            if (resizeHeight)
            {
                float tAspectRatio = (float)texture.height/(float)texture.width;
                float tNewScaling = (tNewSize.x)*tAspectRatio;
                tNewSize = new Vector2(tNewSize.x, tNewScaling);
            }
            else
            {
                float tAspectRatio = (float)texture.width/(float)texture.height;
                float tNewScaling = (tNewSize.y)*tAspectRatio;
                tNewSize = new Vector2(tNewScaling, tNewSize.y);
            }
            
            tGORect.sizeDelta = tNewSize;     
        }

    #endregion


    #region Assets

	/// <summary>
	/// A null enumerator ends at once; otherwise it is yielded and then stepped until MoveNext
	/// returns false.
	/// </summary>
	public static IEnumerator LoadAssetAsync<T>(string name) where T: UnityEngine.Object
	{
		var coroutine = AssetLoader.LoadAssetAsync<T>(name); 
	
		if(coroutine == null)
			yield break;
		
		do
		{
			yield return coroutine;
		} while (coroutine.MoveNext());
	}
	#endregion
}
