/*
 * Reloads the current scene when this object's 2D collider is tapped, ignoring taps that land on
 * UI elements.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class RestartButton : MonoBehaviour
{
    /// <summary>
    /// True only for a single touch ending this frame, not over UI, whose world point overlaps this
    /// object's collider; multi-touch never counts.
    /// </summary>
    public bool IsTouched()
    {
        bool result = false;
         if (Input.touchCount == 1 
            && Input.touches[0].phase == TouchPhase.Ended)
         {
             if (!PointIsOverUI (Input.touches [0].position.x, Input.touches [0].position.y))
             {
                 Vector3 wp = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                 Vector2 touchPos = new Vector2( wp.x, wp.y );
                 Collider2D[]  touchedObjects = Physics2D.OverlapPointAll(touchPos);
                 foreach( Collider2D c in touchedObjects )
                 {
                     if( c == GetComponent<Collider2D>() )
                     {
                         result = true;
                     } 
                 }
             }
         }
        return result;
    }


    void Update()
    {
        if( IsTouched() )
        {
         Application.LoadLevel(Application.loadedLevel);
        }
    }



    /// <summary>
    /// One list shared by all instances and cleared before each raycast, so nothing carries over
    /// between calls.
    /// </summary>
    static List<RaycastResult> tempRaycastResults = new List<RaycastResult>();
    bool PointIsOverUI(float x, float y)
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = new Vector2(x, y);
        tempRaycastResults.Clear();
        EventSystem.current.RaycastAll(eventData, tempRaycastResults);
        // Any UI raycast hit at the point counts as over UI.
        return tempRaycastResults.Count > 0;
    }
}
