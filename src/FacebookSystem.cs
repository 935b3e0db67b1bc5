using UnityEngine;

/// <summary>
/// Facebook sign-in through the SDK's FB: logging in from the new-player screen restores the
/// player linked to the account; connecting from settings links the current player to it.
/// </summary>
public class FacebookSystem : MonoBehaviour
{
	private const string PERMISSIONS = "public_profile";

	void Awake()
	{
		// Nothing waits for the SDK to finish starting.
		FB.Init(null);
	}

	public static bool isFBConnected()
	{
		return FB.IsLoggedIn;
	}

	public void login()
	{
		FB.Login(PERMISSIONS, result => {
			if (FB.IsLoggedIn) {
				LoginSystem.instance.fbLogin(FB.UserId);
			}
		});
	}

	public void connect()
	{
		FB.Login(PERMISSIONS, result => {
			if (FB.IsLoggedIn) {
				SceneSystem.DATA.fbConnected(FB.UserId, false);
			}
		});
	}

	public void logout()
	{
		FB.Logout();
	}

	/// <summary>
	/// Writes the settings button's caption for the current sign-in state.
	/// </summary>
	public void floodSetting(UILabel label)
	{
		label.text = Localizable.parse(isFBConnected() ? "SETTINGS_BUTTON_FACEBOOK_CONNECTED" : "SETTINGS_BUTTON_FACEBOOK_CONNECT");
	}
}
