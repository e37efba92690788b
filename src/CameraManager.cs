using UnityEngine;

/// <summary>
/// The world map camera. It starts over the whole map, flies to a tapped tile, can start the scene
/// held on a tile (coming back from a level) until unPause lets it fly back, and shakes while a
/// tile is upgraded. blockTouches tells the tiles to ignore taps.
/// </summary>
public class CameraManager : MonoBehaviour {

	public bool blockTouches = false;

	Vector3 homePosition;
	Vector3 basePosition;
	Vector3 target;
	float speed = 3f;
	float tileDistance = 60f;

	float unPauseTimer = -1f;

	float shakeTimer = 0f;
	float shakeAmount = 0.5f;

	void Awake () {
		homePosition = transform.position;
		basePosition = homePosition;
		target = homePosition;
	}

	void Update () {
		if (unPauseTimer >= 0f) {
			unPauseTimer -= Time.deltaTime;
			if (unPauseTimer < 0f) GotoReset();
		}

		basePosition = Vector3.Lerp(basePosition, target, Time.deltaTime * speed);

		Vector3 shake = Vector3.zero;
		if (shakeTimer > 0f) {
			shakeTimer -= Time.deltaTime;
			shake = new Vector3(Random.Range(-shakeAmount, shakeAmount), Random.Range(-shakeAmount, shakeAmount), 0f);
		}
		transform.position = basePosition + shake;
	}

	Vector3 viewOf (Vector3 center) {
		return center - transform.forward * tileDistance;
	}

	/// <summary>
	/// Starts the scene already over the tile. With stayOnTile the camera waits there until
	/// unPause; otherwise it flies back to the whole map at once.
	/// </summary>
	public void StartWithTarget (int tileID, Vector3 center, Vector3 size, bool stayOnTile) {
		if (size.magnitude > 0f) tileDistance = size.magnitude * 2f;
		target = viewOf(center);
		basePosition = target;
		transform.position = target;
		unPauseTimer = -1f;
		if (!stayOnTile) GotoReset();
	}

	/// <summary>Flies to a tapped tile.</summary>
	public void GoToTargetSetup (Vector3 center) {
		target = viewOf(center);
		unPauseTimer = -1f;
	}

	/// <summary>Flies back to the whole map after delay seconds.</summary>
	public void unPause (float delay) {
		unPauseTimer = delay;
	}

	/// <summary>Flies back to the whole map now.</summary>
	public void GotoReset () {
		target = homePosition;
		unPauseTimer = -1f;
	}

	public void shakeCamera () {
		shakeTimer = 0.1f;
	}
}
