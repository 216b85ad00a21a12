/*
 * Extends ScrollRect to raise BeginDrag and EndDrag after the base drag handling runs; both
 * delegates start as no-ops, so they can be invoked with no subscribers.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HelperScrollRect : ScrollRect {
  private Action mBeginDrag = () => {};

  public event Action BeginDrag {
    add {
      mBeginDrag += value;
    }
    remove {
      mBeginDrag -= value;
    }
  }

  private Action mEndDrag = () => {};

  public event Action EndDrag {
    add {
      mEndDrag += value;
    }
    remove {
      mEndDrag -= value;
    }
  }

  public override void OnBeginDrag(PointerEventData eventData) {
    base.OnBeginDrag(eventData);

    mBeginDrag();
  }

  public override void OnEndDrag(PointerEventData eventData) {
    base.OnEndDrag(eventData);

    mEndDrag();
  }
}
