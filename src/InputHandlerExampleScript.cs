/*
 * Example component that registers a player by posting a username straight to the /player/
 * endpoint with the stored bearer token, then shows the raw reply body in a UI Text.
 */
using UnityEngine;
using Altitude.Game;
using UnityEngine.UI;

public class InputHandlerExampleScript : MonoBehaviour 
{
	public Text txtResult;

    void Start() {
    }

    void Update() {
    }

    public void registerPlayer(string username) {
        WWWForm form = new WWWForm();
        form.AddField("username", username);
        form.AddField("first_resend", 1);
        HTTP.Request request = new HTTP.Request("POST", AltitudePlatformConfig.Instance.AltitudeURL + "/player/", form);
        // Uses whatever token PlayerPrefs holds, skipping the manager's token checks.
        request.AddHeader("Authorization", "Bearer " + PlayerPrefs.GetString(PlatformPrefsTypes.AccessToken));
        request.Send(CreateUserCallback);
    }

    void CreateUserCallback(HTTP.Request request) {
        txtResult.text = "Response Body\n(Check Debug Log for more Info):\n\n" + request.response.Text;
    }
}
