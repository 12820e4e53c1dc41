/*
 * Shows a preset message with a favourite sprite that is opaque when favourited and half
 * transparent otherwise; clicking sends the text through the match and closes the messages UI.
 */
using UnityEngine;

public class MessageButton : MonoBehaviour {
	
	public UILabel message;
	public UISprite fav;
	public MatchUI ui;
	
	private MatchController match;
	
	public void Init( string msg, bool favourite ){
		message.text = msg;
		Color c = fav.color;
		if( favourite ){
			c.a = 1;
		}
		else{
			c.a = 0.5f;
		}
		fav.color = c;
		// OnClick uses this cached match, so Init must run first.
		match = MatchController.Instance();
	}
	
	public void OnClick(){
		Debug.Log("Sending message");
		match.SendPresetMessage(message.text);
		ui.OnMessagesClosed();
	}

	public void OnFavourite(){
		Debug.LogError("Favouriting message");
		Color c = fav.color;
		// Toggles the stored favourite, keyed by the label text.
		if( GGPlayerSettings.instance.isMessageFavourite(message.text)  ){
			GGPlayerSettings.instance.removeMultiplayerMessage(message.text);
			c.a = 0.5f;
		}
		else{
			GGPlayerSettings.instance.addMultiplayerMessage( message.text );
			c.a = 1;
		}
		fav.color = c;
		ui.MessageWasFavourited();
	}
}
