/*
 * Shows its GameObject in debug builds and hides it otherwise.
 */
using UnityEngine;

public class EnableOnDebugMode : MonoBehaviour
{
	private void Start ()
	{
	    if (Debug.isDebugBuild)
	    {
	        gameObject.SetActive(true);
	    }
	    else
	    {
	        gameObject.SetActive(false);
	    }
	}
}
