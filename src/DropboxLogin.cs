/*
 * Keeps a login label and a button's text in step with whether the Dropbox client is linked, and
 * raises LoginEvent or LogoutEvent for listeners. A successful link, or a client that is already
 * linked, leads to an account-info fetch. If that fetch succeeds, the display name is shown in
 * green and LoginEvent fires. Any link or fetch failure goes through OnUnlink.
 */
using UnityEngine;
using System.Collections;
using Boxit;

public class DropboxLogin : MonoBehaviour {
	public delegate void LoginDelegate();
	public event LoginDelegate LoginEvent;
	public delegate void LogoutDelegate();
	public event LogoutDelegate LogoutEvent;

	void OnEnable() {
		// Link with Dropbox
		if( client.IsLinked ) {
			StartCoroutine( RefreshAccount() );
		} else {
			OnUnlink();
		}
	}

	void ToogleLogin() {
		if( client.IsLinked ) {
			client.Unlink();
			OnUnlink();
		} else {
			StartCoroutine(
				client.Link(LinkSuccess, LinkFailure)
			);
		}
	}

	// Link Success
	void LinkSuccess( Boxit.oAuthToken token ) {
		Debug.Log( "Successfully linked" );
		StartCoroutine( RefreshAccount() );
	}
	
	// Link Failed
	void LinkFailure( string error ) {
		OnUnlink();
	}

	/// <summary>
	/// This method has no yield, so the log runs as soon as it is called, and StartCoroutine drives
	/// the enumerator that the client returns.
	/// </summary>
	IEnumerator RefreshAccount() {
		Debug.Log( "Getting account info" );
		
		return client.GetAccountInfo(
			Success,
			Fail
		);
	}
	
	// Get Account Info Success
	void Success( AccountInfo accountInfo ) {
		Debug.Log( "Got account info" );
		loginLogout.text = T.UI("Logout");
		label.text = accountInfo.Display_Name;
		label.color = Color.green;

		if (LoginEvent != null) {
			LoginEvent();
		}
	}

	// Get Account Info Failed
	void Fail( string error ) {
		Debug.Log( error );

		OnUnlink();
	}

	void OnUnlink() {
		Debug.Log( "Unlinked app" );
		loginLogout.text = T.UI("Login");
		label.text = T.UI("Not logged in");
		label.color = Color.red;

		if (LogoutEvent != null) {
			LogoutEvent();
		}
	}
	public BoxitClient client;
	public UILabel label;
	public UILabel loginLogout;
}
