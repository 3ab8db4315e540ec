using UnityEngine;

// Looks around by dragging on the touch screen, with the settings the game menu changes: NGUI hands
// the drags on the world to its fall-through object, the TouchControl beside this, whose view turns.
public class TouchLook : MonoBehaviour
{
	public bool toolsEffect;
	public int yfactor = 1;
	public LookSmoother smoother = new LookSmoother();

	// The degrees dragged and not turned yet.
	Vector3 pending;

	void OnDrag(Vector2 delta)
	{
		if (enabled)
			pending += new Vector3(delta.x * smoother.MouseSensitivity.x, delta.y * smoother.MouseSensitivity.y * yfactor, 0);
	}

	// A drag is spread over timeAverage seconds.
	void Update()
	{
		if (pending.sqrMagnitude == 0)
			return;
		Vector3 turn = smoother.timeAverage > Time.deltaTime ? pending * (Time.deltaTime / smoother.timeAverage) : pending;
		GetComponent<TouchControl>().Turn(turn.x, turn.y);
		pending -= turn;
	}
}
