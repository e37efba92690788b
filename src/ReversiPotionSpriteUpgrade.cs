using UnityEngine;

/// <summary>
/// The sprite of the Reversi special potion won from a balloon (0 freeze, 1 recover, 2 splash). It
/// rises over the tile and is removed after a short while.
/// </summary>
public class ReversiPotionSpriteUpgrade : MonoBehaviour {

	public Sprite[] potionSprites = new Sprite[3];
	float lifeTime = 2f;
	float riseSpeed = 10f;

	void Start () {
		Destroy(gameObject, lifeTime);
	}

	void Update () {
		transform.position += Vector3.up * riseSpeed * Time.deltaTime;
	}

	public void changeSprite (int id) {
		SpriteRenderer sr = (SpriteRenderer)GetComponent("SpriteRenderer");
		sr.sprite = potionSprites[id];
	}
}
