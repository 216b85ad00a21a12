using UnityEngine;

/// <summary>
/// Removes the given objects from the scene when the current task is not on the black side.
/// </summary>
public class PopupWhitener : MonoBehaviour
{
    [SerializeField]
    private GameObject[] mToRemove;

    private void Start()
    {
        // Removal needs a navigation instance and a current task; otherwise the objects are kept.
        if (mToRemove.Length > 0 && NavigationController.HasInstance
            && NavigationController.CurrentTaskData != null
            && NavigationController.CurrentTaskData.TaskSide != TaskData.Side.Black)
        {
            foreach (GameObject item in mToRemove)
            {
                Destroy(item);
            }
        }
    }
}
