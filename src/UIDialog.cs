using UnityEngine;

/// <summary>
/// The modal message dialog; its Yes, No and Ok buttons call back with true, false and true.
/// </summary>
public class UIDialog : MonoBehaviour {

	public static UIDialog instance { get { return NavigationManager.instance.GetObject<UIDialog>(); } }

	public UILabel titleLabel;
	public UILabel textLabel;
	public UILabel yesLabel;
	public UILabel noLabel;
	public UILabel okLabel;

	System.Action<bool> onDone;

	public void ShowOk(string title, string text, string okText, System.Action<bool> onDone) {
		Show(title, text, onDone, false);
		UITools.ChangeText(okLabel, okText);
	}

	public void ShowYesNo(string title, string text, string yesText, string noText, System.Action<bool> onDone) {
		Show(title, text, onDone, true);
		UITools.ChangeText(yesLabel, yesText);
		UITools.ChangeText(noLabel, noText);
	}

	void Show(string title, string text, System.Action<bool> onDone, bool yesNo) {
		this.onDone = onDone;
		UITools.ChangeText(titleLabel, title);
		UITools.ChangeText(textLabel, text);
		UITools.SetActive(yesLabel, yesNo);
		UITools.SetActive(noLabel, yesNo);
		UITools.SetActive(okLabel, !yesNo);
		NavigationManager.instance.PushModal(gameObject);
	}

	public void OnYes() { Done(true); }
	public void OnNo() { Done(false); }
	public void OnOk() { Done(true); }

	void Done(bool result) {
		// A callback closes the dialog itself; without one the button does.
		if (onDone == null) NavigationManager.instance.Pop(false);
		else onDone(result);
	}
}
