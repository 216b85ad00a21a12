namespace UI 
{
  using UnityEngine;
  using UnityEngine.UI;
  using UnityEngine.EventSystems;
  using CoreEngine;

  /// Avoids extra drawcalls. Use it:
  /// 1st child of the mask object
  /// Set raycast target off
  /// Set its own colors transparent

  /// Parent's Mask component must go above this in the inspector
  [ExecuteInEditMode, AddComponentMenu("UI/Extra Bounds", 100), HelpBox("Use this script to extend parent's UI bounds. Avoids extra draw calls.")]
  public class ExtraBounds : Graphic
  {
    /// <summary>
    /// Emits an empty mesh, so the graphic extends the parent's bounds while drawing nothing.
    /// </summary>
    protected override void OnPopulateMesh(Mesh m)
    {
      m.SetIndices(new int[0], MeshTopology.Quads, 0);
    }
  }
}
