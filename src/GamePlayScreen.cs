/*
 * HUD screen for gameplay that keeps a static instance and rewrites its two labels from
 * GameController's counters; increaseScore and increaseNegs must be called after those counters
 * change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GamePlayScreen : GUIScreen { 
    
	public static GamePlayScreen me;
	public TextMesh TrashPicked;
	public TextMesh TrashEaten;



	public override void Awake() {
		base.Awake();
		me = this; 
	}


    public override void Start() {
    base.Start();
	}

	public override IEnumerator TransitionIn() {


		return base.TransitionIn();
	}

	public override IEnumerator TransitionOut() {

		return base.TransitionOut();
	}

	public void increaseScore(){

		TrashPicked.text = "Trash Picked Up:" + GameController.me.trashCollected;

	}
	public void increaseNegs() {
		TrashEaten.text = "Trash Eaten:" + GameController.me.trashEaten;
	}



}
