/*
 * Registration gate for the player's number. Update enables the register button only when the text
 * length equals the field's characterLimit, and OnRegisterClick checks the same rule again. The
 * number is stored as the player's MIN and a user is created from it. Success moves to the verify
 * gate, and failure shows the timeout window.
 */
using UnityEngine;
using UnityEngine.UI;

namespace M3
{
/// <summary>
/// The user registration gate.
/// </summary>
public class UIRegisterGate : UIM3
{
    public InputField numberInputField;

    public Button registerButton;

    public void OnRegisterClick()
    {
        if ( null == numberInputField || numberInputField.text.Length != numberInputField.characterLimit )
        {
            return;
        }

        Player player = Player.GetInstance();
        // Leading zeros are stripped after the length check, e.g. "0012" is stored as "12".
        player.SetMIN( numberInputField.text.TrimStart(new char[]{'0'}) );

        Game.GetUIMgr().Show("UILoading");
        AltitudePlatformMgr.Instance.ApiCreateUser(player.GetMIN(), OnCreateUser, false);
    }

    void Update()
    {
        if ( null == numberInputField || null == registerButton )
        {
            return;
        }

        int limit = numberInputField.characterLimit;
        // With a characterLimit of 0 the button is enabled only while the field is empty.
        registerButton.interactable = (numberInputField.text.Length == limit);
    }

    void OnCreateUser( bool isSuccess )
    {
        if ( !isSuccess )
        {
            Game.GetUIMgr().Hide("UILoading");
            Game.GetUIMgr().Show("UIVcodeTimeout");
            return;
        }

        Game.GetUIMgr().Hide("UIRegisterGate");
        Game.GetUIMgr().Show("UIVerifyGate");
    }
}
} /* namespace M3 */
