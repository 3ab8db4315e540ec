/*
 * Draws the waypoint in the editor as a sphere of the chosen color. Icons above the sphere show
 * whether it has a delay, a callFunction, or both.
 */
using UnityEngine;


// This component represent a Waypoint for the AIAgent.

public class Waypoint : MonoBehaviour {
    /// <summary>
    /// Radius of the gizmo.
    /// </summary>
    public float radius = 0.25f;
	public Color color;
	public float delay = 0;
	public string callFunction;
	public float callTime = 0;
  

      
	void OnDrawGizmos() 
	{				
		Gizmos.color = color;
        Gizmos.DrawSphere(transform.position, radius);

		// Icons sit 1.5 radii above the centre; when both are set, they are shifted 0.5 apart
		// diagonally so they don't overlap.
		if (delay != 0 && callFunction == string.Empty) {
			Gizmos.DrawIcon (new Vector3(transform.position.x, transform.position.y+radius*1.5f, transform.position.z), "coffee");
		}
		else if (delay == 0 && callFunction != string.Empty) {		
			Gizmos.DrawIcon (new Vector3(transform.position.x, transform.position.y+radius*1.5f, transform.position.z), "action");
		}
		else if (delay != 0 && callFunction != string.Empty) {
			Gizmos.DrawIcon (new Vector3(transform.position.x-0.5f, transform.position.y+radius*1.5f, transform.position.z+0.5f), "coffee");		
			Gizmos.DrawIcon (new Vector3(transform.position.x+0.5f, transform.position.y+radius*1.5f, transform.position.z-0.5f), "action");
		}
	}
}
