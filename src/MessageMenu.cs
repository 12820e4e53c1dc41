using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The preset messages a player can send in a network match, the favourites first. Its buttons
/// (Message1, Message2, ... with their stars Fav1, Fav2, ...) are made from buttonPrefab.
/// </summary>
public class MessageMenu : MonoBehaviour {

	static readonly string[] presetMessages = {
		"Hello!", "Good luck!", "Nice throw!", "Oops!", "So close!", "Well played!", "Thanks!", "Good game!"
	};

	public MessageButton buttonPrefab;

	public event Action onMessage;
	public event Action onResume;

	List<MessageButton> buttons = new List<MessageButton>();

	public void Open() {
		gameObject.SetActive(true);
		Refresh();
		if (onMessage != null) onMessage();
	}

	public void Close() {
		gameObject.SetActive(false);
		if (onResume != null) onResume();
	}

	public void Refresh() {
		List<string> favourites = GGPlayerSettings.instance.Model.favouriteMessages;
		List<string> messages = new List<string>(favourites);
		foreach (string msg in presetMessages) {
			if (!messages.Contains(msg)) messages.Add(msg);
		}
		for (int i = 0; i < messages.Count; i++) {
			if (i == buttons.Count) {
				buttons.Add(NGUITools.AddChild(gameObject, buttonPrefab.gameObject).GetComponent<MessageButton>());
			}
			buttons[i].gameObject.name = "Message" + (i + 1);
			buttons[i].fav.gameObject.name = "Fav" + (i + 1);
			buttons[i].Init(messages[i], favourites.Contains(messages[i]));
		}
	}
}
