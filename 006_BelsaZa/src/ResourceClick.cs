using UnityEngine;

/// <summary>
/// The button's click behaviour. It contains the resource type that is assigned
/// to each resource and propagagets the click
/// <seealso cref="BelsaZa.ResourcesView"/>
/// </summary>
public class ResourceClick : MonoBehaviour
{
    [SerializeField]
    private ResourceType mType;
    [SerializeField]
    private BelsaZa.ResourcesView mView;

    private const string WidgetEditorName = "WidgetEditor";

    /// <summary>
    /// Callback called to propagate the click to the view responsable for the callbacks
    /// <seealso cref="BelsaZa.ResourcesView"/>
    /// </summary>
    public void OnClick()
    {
        // In the widget editor scene clicks are only logged, so the view is not called.
        if (Application.loadedLevelName != WidgetEditorName)
        {
            mView.CallOnResourceClick(mType);
        }
        else
        {
            Debug.LogWarning("Just clicked on " + mType.ToString());
        }
    }
}
