/*
 * Drives the verification gate: the player requests a code for their MIN, types it in, accepts the
 * terms and submits it through AltitudePlatformMgr. Update enables the verify button only when the
 * field holds exactly characterLimit characters and the terms toggle is on. A Valid reply marks
 * the player validated, closes all UI and moves on to GameFlow.FacebookCheck, while timeouts and
 * invalid codes each open their own screen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace M3
{
    public class UIVerifyGate : UIM3
    {

        public InputField verificationCodeField;
        public Button verifyButton;
        public Toggle termsToggle;
        public string termsURL;

        private int resendCount = 0;

        public void OnResendClick()
        {
            // The count is compared after incrementing, so the first resend passes false as the
            // last argument and every later one passes true; the count lasts as long as this
            // component.
            ++resendCount;
            Game.GetUIMgr().Show("UILoading");

            AltitudePlatformMgr.Instance.ApiCreateUser(Player.GetInstance().GetMIN(), OnCreateUser, (resendCount > 1));
        }

        public void OnVerifyClick()
        {
            // Repeats the length rule from Update, so a call with a short code returns before the
            // loading screen is shown.
            if (null == verificationCodeField || verificationCodeField.text.Length < verificationCodeField.characterLimit)
            {
                return;
            }

            Game.GetUIMgr().Show("UILoading");

            string code = verificationCodeField.text;
            AltitudePlatformMgr.Instance.ApiVerifyUser(Player.GetInstance().GetMIN(), code, OnVerifyUser);
        }

        public void OnTermsClicked()
        {
            Application.OpenURL(termsURL);
        }

        private void Update()
        {
            if (null == verificationCodeField || null == verifyButton || null == termsToggle)
            {
                return;
            }

            int fieldSize = verificationCodeField.characterLimit;
            bool isInputFilled = verificationCodeField.text.Length == fieldSize;
            bool isTermsAccepted = termsToggle.isOn;
            verifyButton.interactable = isInputFilled && isTermsAccepted;
        }

        private void OnVerifyUser(AltitudePlatformMgr.VerifyResponse response)
        {
            Altitude.Game.UIMgr uiMgr = Game.GetUIMgr();
            uiMgr.Hide("UILoading");

            switch (response)
            {
                case AltitudePlatformMgr.VerifyResponse.Valid:
                    Player.GetInstance().SetIsValidated(true);
                    uiMgr.HideAllUI();
                    GameFlow.FacebookCheck();
                    break;
                case AltitudePlatformMgr.VerifyResponse.Timeout:
                    uiMgr.Show("UIVcodeTimeout");
                    break;
                case AltitudePlatformMgr.VerifyResponse.Invalid:
                    uiMgr.Show("UIVcodeInvalid");
                    break;
            }
        }

        private void OnCreateUser(bool isSuccess)
        {
            Game.GetUIMgr().Hide("UILoading");
            if (!isSuccess)
            {
                Game.GetUIMgr().Show("UIVcodeTimeout");
            }
        }
    }
}
