/*
 * Mock model for the last-case world map popup: OpenFacebookPage only logs a message, and Dispose
 * has nothing to release.
 */
using System;

using UnityEngine;

namespace BelsaZa
{
    public sealed class MockWorldmapLastCaseModel : IDisposable, IGUIModel, IWorldmapLastCaseModel
    {
        public void Dispose()
        {
        }

        public void OpenFacebookPage()
        {
            Debug.Log("Open Facebook Page");
        }
    }
}
