/*
 * Touch builds an array of Type objects for a fixed set of engine, UI and EventSystems component
 * types, using typeof for each. It does not read the array and returns nothing, so calling it has
 * no effect on state. The list covers rendering, physics joints and colliders, audio, particles,
 * layout groups, input modules and event triggers. It holds each type as a compile-time reference
 * rather than a string name.
 */
using UnityEngine;

public class EngineStrip
{
	public void Touch()
	{
		System.Type[] types = new System.Type[]
        {
            typeof(Animator),
            typeof(AudioListener),
            typeof(AudioSource),
            typeof(Avatar),
            typeof(Behaviour),
            typeof(BoxCollider2D),
            typeof(UnityEngine.UI.Button),
            typeof(Camera),
            typeof(Canvas),
            typeof(CanvasGroup),
            typeof(CanvasRenderer),
            typeof(UnityEngine.UI.CanvasScaler),
            typeof(UnityEngine.UI.ContentSizeFitter),
            typeof(DistanceJoint2D),
            typeof(UnityEngine.EventSystems.EventSystem),
            typeof(UnityEngine.EventSystems.EventTrigger),
            typeof(UnityEngine.EventSystems.ExtendedEventTrigger),
            typeof(FlareLayer),
            typeof(GUILayer),
            typeof(UnityEngine.UI.GraphicRaycaster),
            typeof(UnityEngine.UI.GridLayoutGroup),
            typeof(HingeJoint2D),
            typeof(UnityEngine.UI.HorizontalLayoutGroup),
            typeof(UnityEngine.UI.Image),
            typeof(UnityEngine.UI.LayoutElement),
            typeof(Light),
            typeof(LineRenderer),
            typeof(UnityEngine.UI.Mask),
            typeof(MeshFilter),
            typeof(MeshRenderer),
            typeof(MonoBehaviour),
            typeof(UnityEngine.UI.Outline),
            typeof(ParticleSystem),
            typeof(ParticleSystemRenderer),
            typeof(UnityEngine.EventSystems.PinchInputModule),
            typeof(PolygonCollider2D),
            typeof(UnityEngine.UI.RawImage),
            typeof(RectTransform),
            typeof(Rigidbody2D),
            typeof(UnityEngine.UI.ScrollRect),
            typeof(UnityEngine.UI.Scrollbar),
            typeof(UnityEngine.UI.Shadow),
            typeof(UnityEngine.UI.Slider),
            typeof(SliderJoint2D),
            typeof(SpringJoint2D),
            typeof(SpriteRenderer),
            typeof(UnityEngine.EventSystems.StandaloneInputModule),
            typeof(UnityEngine.UI.Text),
            typeof(UnityEngine.UI.Toggle),
            typeof(UnityEngine.EventSystems.TouchInputModule),
            typeof(TrailRenderer),
            typeof(Transform),
            typeof(UnityEngine.UI.VerticalLayoutGroup)
        };
	}
}
