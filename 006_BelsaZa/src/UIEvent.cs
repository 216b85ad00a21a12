using System;
using UnityEngine;
using Taldavex.Data;
using CoreEngine;
using TaldavexApi.Users;

/// <summary>
/// This class is created to represent an event passed to the singleton manager.
/// </summary>
public class UIEvent
{
    /// <summary>
    /// Values are fixed at construction and exposed only through getters.
    /// </summary>
    private GameObject mSender;
    private Camera mReferencedCamera;
    private Vector2 mMousePosition = Vector2.zero;

    /// <summary>
    /// Camera.main is read once here and is null when no camera is tagged MainCamera.
    /// </summary>
    public UIEvent(GameObject sender, Vector2 mousePosition)
    {
        mSender = sender;
        mMousePosition = mousePosition;

        //Default to Camera.main
        mReferencedCamera = Camera.main;
    }

    /// <param name="sender">The GameObject that triggered the event.</param>
    /// <param name="mousePosition">The absolute position of the mouse.</param>
    /// <param name="referenceCamera">Camera of reference to which mousePosition's point of origin.</param>
    public UIEvent(GameObject sender, Vector2 mousePosition, Camera referenceCamera)
    {
        mSender = sender;
        mMousePosition = mousePosition;
        mReferencedCamera = referenceCamera;
    }

    /// <summary>
    /// Returns Sender of Game Object.
    /// </summary>
    public GameObject Sender
    {
        get { return mSender; }
    }

    public Vector2 MousePosition
    {
        get { return mMousePosition; }
    }

    public Camera ReferencedCamera
    {
        get { return mReferencedCamera; }
    }
}
