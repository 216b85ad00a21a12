/*
 * Data-free model for the fullscreen popup: its interface adds nothing to IGUIModel, and Dispose
 * has nothing to release.
 */
using UnityEngine;
using System;
using Taldavex;
using Taldavex.Serializable.Shared.Enum;
using CoreEngine;
using CoreEngine.Framework;
using CoreEngine.Data;
using CoreEngine.App;

namespace BelsaZa
{
    public interface IFacebook_FullscreenPopupModel : IGUIModel
    {
    }

    public sealed class Facebook_FullscreenPopupModel : IDisposable, IFacebook_FullscreenPopupModel
    {
        public Facebook_FullscreenPopupModel()
        {
            
        }
        
        public void Dispose()
        {
        }
    }
}
