#region USING

using UnityEngine;
using System;
using AccessCSAPI;

#endregion

namespace BelsaZa
{
    /// <summary>
    /// Quest Progress model class.
    /// </summary>
    public sealed class QuestProgressModel : IDisposable, IGUIModel, IQuestProgressModel
    {
        public void Dispose()
        {
        }
    }
}
