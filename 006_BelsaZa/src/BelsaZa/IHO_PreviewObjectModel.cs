/*
 * Model contract for an HO preview object, holding its position and sprite along with its preview
 * length, target id and animation completion.
 */
using System;
using UnityEngine;

namespace BelsaZa
{
    public interface IHO_PreviewObjectModel : IDisposable, IGUIModel
    {
        Vector3 Position { get; set; }

        Sprite Sprite { get; set; }

		float PreviewLength { get; }

		string TargetID { get; }

		void AnimationCompleted ();
    }
}
