/*
 * Cleans the player-name input on every change, moves the panel up while the field is being
 * edited, and starts a Facebook login on request.
 */
using UnityEngine;
using System.Globalization;

public class UICreatePlayer : MonoBehaviour {
    [SerializeField] UIInput input;

    public void OnChange()
    {
		// Steps in order: discard input containing multi-char text elements, strip line breaks,
		// cut to characterLimit with SubstringInByte, strip NGUI symbols, and empty the value if
		// only spaces or U+3000 remain. Example: three spaces become an empty string.
		StringInfo str = new StringInfo(input.value);
		if(str.LengthInTextElements < input.value.Length)
		{
			input.value = string.Empty;
		}
		input.value = input.value.Replace("\n", string.Empty).Replace("\r", string.Empty);
		input.value = StringExtensions.SubstringInByte(input.value, input.characterLimit);
		input.value = NGUIText.StripSymbols(input.value);
		
		if (input.value.Replace(" ", string.Empty).Replace("\u3000", string.Empty).Length == 0) {
			input.value = input.value.Replace(" ", string.Empty).Replace("\u3000", string.Empty);
        }
		
        input.label.text = input.value;
    }

    public void OnSelect() {
        // Raises the panel 128 units while the field is selected; OnDeselect puts it back at the
        // origin.
        transform.localPosition = new Vector3(0f, 128f, 0f);
	}

    public void OnDeselect() {
        transform.localPosition = new Vector3(0f, 0f, 0f);
    }

    public void OnFBLogin() {
        SceneSystem.facebookSystem.login();
    }

}
