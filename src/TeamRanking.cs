/*
 * Turns this object's 2D collider into a button: a single touch that ends over it, and not over a
 * UI element, shows the loading indicator and starts LoadingController.parse_teams with the stored
 * game id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class TeamRanking : MonoBehaviour {

	public LoadingController loading;
	void Update(){
		if (IsTouched()) {
			loading.loading.SetActive (true); // MOSTRAMOS CARGANDO DATOS...
			loading.isLoading = true;	// BOOL PARA SABER SI DEBEMOS ESPERAR A QUE CARGUE LA INFO PARA MOSTRARLA
			// Falls back to the device identifier when no id_game preference has been saved.
			StartCoroutine (loading.parse_teams(PlayerPrefs.GetString("id_game",SystemInfo.deviceUniqueIdentifier)));
		}
	}
	public bool IsTouched () {
		
		bool result = false;
		// Only a lone touch in its Ended phase counts, so a tap fires once, on release.
		if(Input.touchCount==1 && Input.touches[0].phase == TouchPhase.Ended){
			if (!PointIsOverUI (Input.touches [0].position.x, Input.touches [0].position.y)) {
				
				Vector3 wp = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
				Vector2 touchPos = new Vector2(wp.x, wp.y);
				Collider2D[] touchedObjects = Physics2D.OverlapPointAll(touchPos);
				foreach (Collider2D c in touchedObjects) { 
					if (c == GetComponent<Collider2D>()) {
						result = true;
					}
				}
			}
		}
		return result;
	}




	//Returns 'true' if we touched or hovering on Unity UI element.
	private bool PointIsOverUI(float x, float y) {
		PointerEventData eventData = new PointerEventData(EventSystem.current);
		eventData.position = new Vector2(x, y);
		tempRaycastResults.Clear ();
		EventSystem.current.RaycastAll(eventData, tempRaycastResults);
		return tempRaycastResults.Count > 0;
	}
	/// <summary>
	/// Shared by all instances and cleared before each raycast so one list is reused.
	/// </summary>
	static List<RaycastResult> tempRaycastResults = new List<RaycastResult>();

}
