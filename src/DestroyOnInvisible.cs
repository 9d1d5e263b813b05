/*
 * Destroys its GameObject once no camera renders it any more, or when the stage restart or
 * game-over continue event fires; OnDestroy unsubscribes both events.
 */
using UnityEngine;

public class DestroyOnInvisible : MonoBehaviour {

	void Awake() {
		DialogStagePanel.EventYesRestartPressed += EvRestartStage;
        DialogGameOver.EventBtnContinuePressed += EvRestartStage;
	}

    void OnDestroy() {
		DialogStagePanel.EventYesRestartPressed -= EvRestartStage;
        DialogGameOver.EventBtnContinuePressed -= EvRestartStage;
	}

	void OnBecameInvisible() {
		Destroy( gameObject );
	}
	
	void EvRestartStage() {
		Destroy( gameObject );
	}
}
