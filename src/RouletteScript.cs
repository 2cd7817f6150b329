/*
 * Runs a reward wheel that allows one spin per eight hours, measured against server time from
 * ExcelParser. startSpin stores the spin time in PlayerPrefs and starts the wheel. Update
 * refreshes the button every frame and slows the wheel. Once the wheel stops, Update raycasts
 * under the centre arrow to find the winning segment. dropitem_id maps that segment's object name
 * to a reward in Globals.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

public class RouletteScript : MonoBehaviour {
	
	public Button spin_btn;
	public Button back_btn;

	public Text spin_waitTime;

	public RectTransform wheel_tr;

	public GameObject center_arrow;

	private float rotationSpeed;
	private bool isRotate;

	public shopManager shop_manager;

	private ExcelParser EP;

	private void Start () {
		EP = FindObjectOfType<ExcelParser>();
	}

	public void startSpin() {
		// Speed falls by a random 2 to 19 per frame, so from 3333 the wheel slows over roughly 300
		// frames.
		rotationSpeed = 3333f;
		isRotate = true;
		if (EP.GetServTime () != "error") {
			PlayerPrefs.SetString("PlayTime", Convert.ToString(Convert.ToDateTime(EP.GetServTime())));
			PlayerPrefs.Save();
		}
	}

	public void closeSpin() {
		Destroy(gameObject);
	}

	void timeCheck() {
		if (EP.GetServTime () != "error") {
			if (PlayerPrefs.HasKey ("PlayTime")) {
				string getplaytime = PlayerPrefs.GetString ("PlayTime");
				DateTime playtime = Convert.ToDateTime (getplaytime);
				DateTime servtime = Convert.ToDateTime (EP.GetServTime ());

				if ((servtime.Subtract (playtime).TotalHours) >= 8) {
					spin_btn.interactable = true;
					spin_waitTime.text = "Spin";
				} else {
					spin_btn.interactable = false;
					// Shows the time left until eight hours after the stored spin; e.g. a spin at
					// 10:00 with server time 13:30 shows 04:30:00.
					spin_waitTime.text = Convert.ToString (playtime.AddHours (8).Subtract (servtime));
				}
			} else {
				spin_btn.interactable = true;
				spin_waitTime.text = "Spin";
			}
		} else {
			spin_btn.interactable = false;
			spin_waitTime.text = "No connection";
		}
	}

	private void Update () {
		timeCheck ();
		
		if (isRotate) {
			if (rotationSpeed > 0f) {
				rotationSpeed -= UnityEngine.Random.Range (2, 20);
				wheel_tr.Rotate(0f, 0f, rotationSpeed * Time.deltaTime);
			} else {
				RaycastHit2D hit = Physics2D.Raycast(center_arrow.transform.position, Vector2.zero);
				if (hit.collider != null) {
					isRotate = false;
					dropitem_id(hit.collider.gameObject.name);
					timeCheck();
					shop_manager.Start();
					back_btn.interactable = true;
				} else {
					// If the arrow is over no segment, the wheel gets 40 more speed and keeps
					// turning until a collider is hit.
					rotationSpeed += 40f;
				}
			}
		}
	}

	private void dropitem_id (string item_name) {
		switch (item_name) {
		case "roulette (1)":
			if (EP.GetServTime () != "error") {
				spin_btn.interactable = true;
				spin_waitTime.text = "Spin";
				// Storing server time minus eight hours makes timeCheck see exactly eight elapsed
				// hours, so this segment grants an immediate extra spin.
				PlayerPrefs.SetString("PlayTime", Convert.ToString(Convert.ToDateTime(EP.GetServTime()).AddHours(-8)));
				PlayerPrefs.Save();
			} else {
				spin_btn.interactable = false;
				spin_waitTime.text = "No connection";
			}
			break;
		case "roulette (2)":
			Globals.receivePoints(100);
			break;
		case "roulette (3)":
			Globals.receiveCasesI(1);
			break;
		case "roulette (4)":
			Globals.receiveCasesIII(1);
			break;
		case "roulette (5)":
			Globals.receivePoints(250);
			break;
		case "roulette (6)":
			Globals.receiveCasesI(2);
			break;
		case "roulette (7)":
			Globals.receiveCasesIII(2);
			break;
		case "roulette (8)":
			Globals.receivePoints(500);
			break;
		case "roulette (9)":
			Globals.receiveCasesI(3);
			break;
		case "roulette (10)":
			Globals.receiveCasesIII(3);
			break;
		default:
			break;
		}
	}
}
