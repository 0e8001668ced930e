/*
 * Edits the character name. On register it fills the InputField on the target Text's object with
 * curCharacterName and disables its placeholder. ProcessTextChangeEvent and unregistering each
 * dispatch the current text through characterNameChangeSignal.
 */
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

public class TextEditView : GameView
{
	public Text targetEditText;

	[Inject]
	public GameData gameData { get; set; }

	protected override void OnRegister()
	{
		base.OnRegister();
		
		InputField inputField = targetEditText.GetComponent<InputField>();
		
		// Without an InputField there is no prefill, and the placeholder is left as is.
		if (inputField == null)
		{
			return;
		}
		
		inputField.text = gameData.curCharacterName;

		if (inputField.placeholder != null)
		{
			inputField.placeholder.enabled = false;
			// Clearing the reference stops the InputField from showing the placeholder again when
			// the text is empty.
			inputField.placeholder = null;
		}
	}

	protected override void OnUnRegister()
	{
		// A missing Text sends an empty name.
		string value = targetEditText == null ? string.Empty : targetEditText.text;

		gameData.characterNameChangeSignal.Dispatch(value);
		
		base.OnUnRegister();
	}

	public void ProcessTextChangeEvent()
	{
		string value = targetEditText == null ? string.Empty : targetEditText.text;

		gameData.characterNameChangeSignal.Dispatch(value);
	}
}
