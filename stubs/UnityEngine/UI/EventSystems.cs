// Stand-in for UnityEngine.EventSystems: event data, handler interfaces, EventSystem, input modules, raycasters, EventTrigger (no raycasting: a host or test sends the events).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public partial class BaseEventData
	{
		/// <summary>
		/// The event system argument is dropped here, whereas Unity keeps it for the event data's
		/// module and selection properties.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public partial class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public InputButton button { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }

		// The camera of the raycaster that found the pressed object, unless a host or test names one.
		Camera mPressCamera;
		public Camera pressEventCamera
		{
			get { if (mPressCamera != null) return mPressCamera; BaseRaycaster m = pointerPressRaycast.module; return m != null ? m.eventCamera : null; }
			set { mPressCamera = value; }
		}
	}

	public partial struct RaycastResult
	{
		GameObject mGameObject;
		public GameObject gameObject { get { return mGameObject; } set { mGameObject = value; } }
		public BaseRaycaster module;
		public float distance;
		public Vector2 screenPosition;
	}

	public abstract partial class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public partial class EventSystem : UIBehaviour
	{
		static EventSystem sCurrent;

		// The engine keeps the last enabled event system; here the kept one is dropped once it is
		// disabled or destroyed and another enabled one in the scene takes its place.
		public static EventSystem current
		{
			get
			{
				if (sCurrent != null && sCurrent.isActiveAndEnabled) return sCurrent;
				sCurrent = null;
				foreach (EventSystem es in FindObjectsOfType<EventSystem>())
				{
					if (es.isActiveAndEnabled) { sCurrent = es; break; }
				}
				return sCurrent;
			}
			set { sCurrent = value; }
		}
	}

	public abstract partial class BaseInputModule : UIBehaviour
	{
		/// <summary>
		/// Does nothing here, whereas in Unity the event system calls this each frame so the module
		/// can read input and send pointer events.
		/// </summary>
		public virtual void Process() { }
	}

	public abstract partial class PointerInputModule : BaseInputModule { }

	public partial class StandaloneInputModule : PointerInputModule { }
	public partial class TouchInputModule : PointerInputModule { }

	public abstract partial class BaseRaycaster : UIBehaviour
	{
		public abstract Camera eventCamera { get; }
		public virtual int sortOrderPriority { get { return int.MinValue; } }
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
	}

	public enum EventTriggerType
	{
		PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7,
		UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14,
		Submit = 15, Cancel = 16
	}

	public partial class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
		IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable] public partial class TriggerEvent : UnityEvent<BaseEventData> { }

		[Serializable]
		public partial class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		List<Entry> mTriggers;
		public List<Entry> triggers { get { if (mTriggers == null) mTriggers = new List<Entry>(); return mTriggers; } set { mTriggers = value; } }

		void Execute(EventTriggerType id, BaseEventData eventData)
		{
			foreach (Entry e in triggers.ToArray())
			{
				if (e.eventID == id && e.callback != null) e.callback.Invoke(eventData);
			}
		}

		public virtual void OnPointerEnter(PointerEventData eventData) { Execute(EventTriggerType.PointerEnter, eventData); }
		public virtual void OnPointerExit(PointerEventData eventData) { Execute(EventTriggerType.PointerExit, eventData); }
		public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
		public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
		public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
		public virtual void OnBeginDrag(PointerEventData eventData) { Execute(EventTriggerType.BeginDrag, eventData); }
		public virtual void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
		public virtual void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }
	}
}
