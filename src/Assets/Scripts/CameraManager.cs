/*
 * Moves this object between menu camera points and handles the Escape key. Awake registers the
 * static instance and sorts the camera points by id. The setup methods snap to a point with
 * QuickCamera, hide every menu id and show one. From then on, Update eases toward currentCamera
 * each frame while mainMenuOn is set. QuickCamera and ChangeCamera index the list by position,
 * while OnHide and OnShow use ids, so the two match only when the ids run 0, 1, 2 and so on.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CameraManager : MonoBehaviour {
    private static CameraManager _instance;

    public static CameraManager instance {
        get {
            return _instance;
        }
    }

    public GameObject gamePlayControl;
    public GameObject allerts;
    public List<CameraMenuParametrs> cameras = new List<CameraMenuParametrs>();

    public Transform currentCamera;

    public float speed = 1;
    public bool mainMenuOn = false;

    public int summaryScreenId;


    void Awake() {
        _instance = this;
        // Sorting uses CameraMenuParametrs.CompareTo, so after this the list is in ascending id
        // order.
        cameras.Sort();
    }

    public void ChangeCamera(int id) {
        speed = cameras[id].GetComponent<CameraMenuParametrs>().speed;
        currentCamera = cameras[id].transform;
    }

    public void TurnOffOnGui(bool active) {
    }

    public void TurnOffOnHud(bool active) {
    }

    /// <summary>
    /// This does not clear mainMenuOn, so once a menu setup has run, Update keeps easing the camera
    /// even during a level.
    /// </summary>
    public void SetupForLevel() {
        TurnOffOnHud(true);
        TurnOffOnGui(true);
    }

    void MenuSetup() {
        TurnOffOnHud(false);
        TurnOffOnGui(false);
        mainMenuOn = true;
    }

    public void SetupForMainMenu() {
        MenuSetup();
        QuickCamera(0);
        cameras.ForEach(obj => EventDispatcherMainMenu.OnHide(obj.id));
        EventDispatcherMainMenu.OnShow(0);
    }

    /// <summary>
    /// Copies the pose instantly, then sets the eased target to the same point so Update has no gap
    /// to close.
    /// </summary>
    public void QuickCamera(int i) {
        transform.position = cameras[i].transform.position;
        transform.rotation = cameras[i].transform.rotation;
        ChangeCamera(i);

    }

    public void SetupForSummaryScreen() {
        MenuSetup();
        QuickCamera(summaryScreenId);
        cameras.ForEach(obj => EventDispatcherMainMenu.OnHide(obj.id));
        EventDispatcherMainMenu.OnShow(summaryScreenId);
    }

    void Start() {
       
    }
    
    void Update() {
        // Uses a frame-rate-scaled lerp factor. At speed 1 and about 60 fps, position closes about
        // 13% of the remaining gap per frame and rotation about 2.5%.
        if(mainMenuOn) {
                transform.position = Vector3.Lerp(transform.position,
                        currentCamera.position, speed * 8 * Time.deltaTime);
                transform.rotation = Quaternion.Slerp(transform.rotation, 
                        currentCamera.rotation, speed * 3 * 0.5f * Time.deltaTime);
        }

		if (Input.GetKeyDown (KeyCode.Escape)) {
			if(MainMenuManager.instance != null) {
				// Escape on the menu with id 0 quits the application; on any other menu it steps
				// back.
				if(MainMenuManager.instance.currentId == 0) {
					Application.Quit();
				} else {
					Debug.Log("ID" + MainMenuManager.instance.currentId);
					MainMenuManager.instance.Back();
				}
			}
		}


    }
}
