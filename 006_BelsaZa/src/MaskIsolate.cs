using System;
using Minigames.IsolateSubstance;
using Minigames.Internal;
using UnityEngine;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

/// <summary>
/// Routes pointer input to the game: with a mouse the mask follows the cursor in Update, without
/// one it is driven by touch drag.
/// </summary>
public class MaskIsolate : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{

    [HideInInspector]
    public IsolateSubstanceMinigame game;
    public GameObject mask;     //la maschera che indicherà la risposta
    private float radius;       //radius della maschera


    //per usare il mouse come riferimento
    private static bool UseMouse
    {
        get
        {
            return Input.mousePresent;
        }
    }


    private void Start()
    {
        // The grab radius scales with magnifierScale, so game must be assigned before Start runs.
        radius = mask.GetComponent<RectTransform>().rect.width * game.RLDData.magnifierScale;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        //tolgo dall'arrco della telecamere
        Vector3 mousePosition = eventData.pressEventCamera.ScreenToWorldPoint(eventData.position);

        // With touch a press anywhere starts the drag-area logic; with a mouse it is skipped
        // because Update already tracks the pointer.
        if (!UseMouse)
        {
            game.OnDownMaskDragArea(mousePosition);
        }

        //se il click viene fatto sulla maschera, avvio il metodo apposito
        if (Vector2.Distance(mask.transform.position, mousePosition) < radius)    //the circular drag area
        {
            game.OnDownMask(mousePosition);

        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Vector3 mousePosition = eventData.pressEventCamera.ScreenToWorldPoint(eventData.position);
        game.OnUpMask(mousePosition);
    }

    public void OnDrag(PointerEventData eventData)
    {
        //se viene usato il mouse esco
        if (UseMouse)
        {
            return;
        }
        //tolgo distanza dall'arco telecamera
        Vector3 mousePosition = eventData.pressEventCamera.ScreenToWorldPoint(eventData.position);
		game.OnDragMask(mousePosition);
    }

    public void Update()
    {
        //se non viene chiamato il mouse esco
        if (!UseMouse)
        {

            return;
        }
        //per il mouse ottengo la telecamera
        Camera cam = GetComponentInParent<Canvas>().worldCamera ?? Camera.main;
        //della posizione in funzione del mouse
        Vector3 mousePosition = cam.ScreenToWorldPoint(Input.mousePosition);


        game.MoveMask(mousePosition);
   

    }


}
