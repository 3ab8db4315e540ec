using UnityEngine;

/// <summary>
/// Sends the message every frame the left button is held over the texture, not once per click.
/// </summary>
public class GUITextureButton : MonoBehaviour {

    public GameObject recipient;
    public string message;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    if(Input.GetMouseButton(0) && guiTexture.HitTest(UICustomCursor.current.Position)){
            recipient.SendMessage(message);
        }
	}
}
