using UnityEngine;

/// <summary>
/// A world map tile ("pfbTile<N>"), added at run time by WorldManager. It receives the player's tap
/// and hands the tile to the WorldManager, works out the tile's centre and size for the camera, and
/// lifts the tile for a moment when a power wave passes over it.
/// </summary>
public class Tile : MonoBehaviour {

	public WorldManager worldManager;
	public int col = -1;
	public int row = -1;

	public Vector3 realCenter;

	CameraManager camMan;
	bool pressed = false;

	float power = 0f;
	float powerHeight = 5f;
	Vector3 restPosition;

	void Awake () {
		// An upgrade prefab may come without a collider; the tile needs one to be tapped and to
		// carry its balloons.
		if (!collider) gameObject.AddComponent("BoxCollider");
		camMan = (CameraManager)Camera.main.GetComponent("CameraManager");
		getRealCenter();
	}

	void Update () {
		// The tile settles back to where it was as the power runs out.
		if (power > 0f) {
			power -= Time.deltaTime;
			transform.position = restPosition + Vector3.up * Mathf.Max(power, 0f) * powerHeight;
		}
	}

	/// <summary>
	/// The centre of the tile's collider in world space. Worked out on demand, as it is asked for
	/// in the same frame the component is added.
	/// </summary>
	public Vector3 getRealCenter () {
		BoxCollider box = collider as BoxCollider;
		if (box) realCenter = transform.TransformPoint(box.center);
		else realCenter = transform.position;
		return realCenter;
	}

	public Vector3 GetRendererSize () {
		Renderer r = GetComponentInChildren<Renderer>();
		if (r) return r.bounds.size;
		return collider.bounds.size;
	}

	public void setPower (float p) {
		if (power <= 0f) restPosition = transform.position;
		power = p;
	}

	// A tap is a touch that starts and ends on the tile while the camera lets touches through.
	void OnMouseDown () {
		pressed = !camMan.blockTouches;
	}

	void OnMouseUp () {
		if (pressed && !camMan.blockTouches) {
			worldManager.requestTileUpgradeOrPlayReversiTap1(gameObject);
			worldManager.requestTileUpgradeOrPlayReversi(gameObject);
		}
		pressed = false;
	}
}
