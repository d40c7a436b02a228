/*
 * Shows a fuel label that a caller places at the player's screen position and then sets moving.
 * Each frame it glides toward a fixed fuel-counter spot and fades as it gets close. On arrival it
 * tells the score manager to refresh and destroys itself. Call SetHighScoreManagerAndPlayer before
 * MoveToPlayerPosition, because without a player that method does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreBehaviorForGasDecrease : MonoBehaviour {
	private Vector2 fuelLabelLocationInUI = new Vector2 (114f, -137f);  //fuel counter location in UI

	private float smoothTimeX = 0.6f;
	private float smoothTimeY = 0.6f;
	private float smoothTimeA = 0.2f;

	private float xVelocity;
	private float yVelocity;
	private float aVelocity;

	private bool moveAnimationDone;
	private bool movmentAnimation;


	public Text TextObject;
	public Image BackgroundImage;
	private RectTransform gameObjectRectTransform;

	private HighScoreManager highScoreManager; //to update score
	private GameObject player;

	void Start(){
		gameObjectRectTransform = GetComponent<RectTransform> ();
	}

	void Update(){
		if(!moveAnimationDone && movmentAnimation){
		// Each axis eases separately over about 0.6 seconds, and SmoothDamp keeps its velocity in
		// the fields between frames.
		float newX = Mathf.SmoothDamp (gameObjectRectTransform.anchoredPosition.x, fuelLabelLocationInUI.x, ref xVelocity, smoothTimeX);
		float newY = Mathf.SmoothDamp (gameObjectRectTransform.anchoredPosition.y, fuelLabelLocationInUI.y, ref yVelocity, smoothTimeY);

		gameObjectRectTransform.anchoredPosition = new Vector2 (newX, newY);
		float distance = Vector2.Distance (fuelLabelLocationInUI, gameObjectRectTransform.anchoredPosition);

		// Within 30 UI units the label counts as arrived, so the score display refreshes only at
		// this point.
		if (distance < 30){
				moveAnimationDone = true;

				if (highScoreManager != null) {
					highScoreManager.UpdateUI ();
				}
				Destroy (this.gameObject);
			} else if (distance < 100) {
				
			// Between 30 and 100 units the alpha eases to zero over 0.2 seconds, so the fade
			// finishes faster than the move.
			float newA = Mathf.SmoothDamp (TextObject.color.a, 0, ref aVelocity, smoothTimeA);
				Color newColor = TextObject.color;
				newColor.a = newA;
				TextObject.color = newColor;

				Color panelColor = BackgroundImage.color;
				panelColor.a = newA;
				BackgroundImage.color = panelColor;
		}
		}
	}

	public void TurnOnMovementAnimation (){
		movmentAnimation = true;
	}

	/// <summary>
	/// A null manager only skips the refresh on arrival.
	/// </summary>
	public void SetHighScoreManagerAndPlayer(HighScoreManager highScoreManager, GameObject player){
		this.highScoreManager = highScoreManager;
		this.player = player;
	}

	public void MoveToPlayerPosition(){
		if (player != null) {
			RectTransform thisRectTransform = this.gameObject.GetComponent<RectTransform> ();
			Vector2 gameWorldPosition = player.transform.position;

			Vector2 playerPositionInUI = Vector2Utility.ToUIWorld (gameWorldPosition);
			// For example, a converted point of (0, 0) lands at (width/2, -height/2).
			thisRectTransform.anchoredPosition = playerPositionInUI + new Vector2 (Constants.GameScene.CURRENT_UI_GAME_WIDTH/2f, -Constants.GameScene.CURRENT_UI_GAME_HEIGHT/2f);
		}
	}
}
