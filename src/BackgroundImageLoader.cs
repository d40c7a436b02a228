/*
 * Shows the background for GameSceneController.SelectedLevel by decoding the bytes of the matching
 * Backgrounds/Level resource into a texture and setting it as this object's sprite.
 */
using UnityEngine;

public class BackgroundImageLoader : MonoBehaviour {
	private SpriteRenderer spriteRenderer;

	void Start () {
		spriteRenderer = GetComponent<SpriteRenderer> ();
		var sprite = GetSprite(GameSceneController.SelectedLevel);
		spriteRenderer.sprite = sprite;
	}
	
	private Sprite GetSprite(int levelNumber) {
		const int width = 2048;					// Size in pixels
		const int height = 1536;
		var tex = new Texture2D(width,height, TextureFormat.RGB24, false);
		var asset = Resources.Load<TextAsset>("Backgrounds/Level" + levelNumber);
		tex.LoadImage(asset.bytes);
		// A pivot of (0.5, 0.5) centers the sprite, and at 100 pixels per unit a 2048-pixel-wide
		// image spans 20.48 world units.
		return Sprite.Create (tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f,0.5f), 100.0f);
	}
}
