/*
 * On enable, refreshes localized texts on the listed objects, then pauses a running game through
 * the HUD.
 */
using UnityEngine;

public class ScreenOverlayHandler : MonoBehaviour
{
		public GameObject[] texts;
		void OnEnable ()
		{
				if (texts != null) {
						for (int i=0; i < texts.Length; i++) {
								EZGUILocalizeText[] shortTexts = texts [i].GetComponents<EZGUILocalizeText> ();
								for (int j=0; j < shortTexts.Length; j++) {
										shortTexts [j].Refresh ();
								}
						}
				}
				// Both singletons are null-checked, so an overlay shown without a HUD or game
				// controller only refreshes its texts.
				if((HUDController.GetInstance() != null) && (GameController.GetInstance() != null)
				&& (GameController.GetInstance().GameCurrentState == GameState.GameRunning)){
					HUDController.GetInstance().PauseGameByScreenOverlay();
				}
		}
}
