using UnityEngine;
using ALTMiniJSON;
using UnityEngine.UI;

public class InputHandlerExampleScript : MonoBehaviour 
{
	public Text txtResult;

    void Start() {
    }

    void Update() {
    }

    public void registerPlayer(string username) {

    }

    /// <summary>
    /// Assumes a non-null request with a response; a timed-out or failed call would throw here.
    /// </summary>
    void CreateUserCallback(HTTP.Request request) {
        txtResult.text = "Response Body\n(Check Debug Log for more Info):\n\n" + request.response.Text;
    }
}
