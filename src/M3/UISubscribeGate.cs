/*
 * Drives the subscription gate screen, where the player can check an existing subscription, start
 * an in-app subscription or redeem a code. Each action goes through AltitudePlatformMgr, with the
 * loading screen shown before the request and hidden in its callback. Results from the check, and
 * a successful in-app call, both go to GameFlow.ProcessSubCheckResponse. Redeem results map a
 * numeric code from the JSON reply to a success screen or to an error message in errorText. Update
 * keeps the redeem button enabled only while the code field has text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Altitude;

namespace M3
{
    public class UISubscribeGate : UIM3
    {

        public InputField redeemCodeField;
        public Button redeemButton;
        public Text errorText;

        [Space(10)]
        public string msgInvalidTelco = "Number not supported";
        public string msgInvalidCode = "Invalid code";
        public string msgInvalidParam = "Invalid parameter";

        /// <summary>
        /// Each time the gate is shown, the field and error message are cleared so text from an
        /// earlier attempt does not linger.
        /// </summary>
        private void OnEnable()
        {
            if (redeemCodeField != null)
            {
                redeemCodeField.text = string.Empty;
            }
            ShowErrorText(string.Empty);
        }

        private void Update()
        {
            if(null == redeemCodeField || null == redeemButton)
            {
                return;
            }

            redeemButton.interactable = redeemCodeField.text.Length > 0;
        }

        public void OnCheckClick()
        {
            Game.GetUIMgr().Show("UILoading");
            AltitudePlatformMgr.Instance.ApiCheckSubscription(Player.GetInstance().GetMIN(), OnSubscriptionCheck, PlatformConfig.ForcedParameters);
        }

        public void OnInAppSub()
        {
            Game.GetUIMgr().Show("UILoading");
            AltitudePlatformMgr.Instance.ApiInAppSub(OnFinishInAppSub);
        }

        public void OnFinishInAppSub(HTTP.Request r)
        {
            Game.GetUIMgr().Hide("UILoading");

            // Loading is hidden before these checks, so each early return still leaves the screen
            // usable.
            if (r == null)
                return;

            HTTP.Response response = r.response;
            if (response == null)
                return;

            string responseText = response.Text;

            if (string.IsNullOrEmpty(responseText))
                return;

            // Success is judged by the substring HTTP 200 anywhere in the body text, not by a
            // status code; such a reply is handled exactly like a Subscribed check result.
            if (responseText.Contains("HTTP 200"))
            {
                Debug.Log("In App Sub success = " + responseText);
                GameFlow.ProcessSubCheckResponse(AltitudePlatformMgr.SubCheckResponse.Subscribed);
            }
            else
            {
                Debug.Log("Fail = " + responseText);
                Game.GetUIMgr().Show("UIInAppSubFail");
            }

        }

        public void OnCodeRedeem()
        {

            if (redeemCodeField == null)
            {
                return;
            }

            if (redeemCodeField.text.Length <= 0)
            {
                return;
            }

            Game.GetUIMgr().Show("UILoading");

            AltitudePlatformMgr.Instance.ApiRedeemCode(redeemCodeField.text, OnCodeRedeemCallback);
        }

        private void OnCodeRedeemCallback(HTTP.Request r)
        {
            Game.GetUIMgr().Hide("UILoading");

            HTTP.Response response = r.response;
            if (response == null)
            {
                return;
            }

            // The reply must be a JSON object with a code member holding a boxed int, because the
            // cast below unboxes and does not convert from other numeric types.
            Dictionary<string, object> redeemResp = (Dictionary<string, object>)Altitude.Game.Json.Deserialize(response.Text);

            int redeemErrCode = int.MinValue;
            redeemErrCode = (int)redeemResp["code"];
            if (redeemErrCode == int.MinValue)
            {
                return;
            }

            // Only 0 marks the player's gates as checked and opens the success screen. The three
            // known error codes each show their own message, and any other code just clears the
            // error text.
            switch (redeemErrCode)
            {
                case 0: // success
                    Player.GetInstance().gatesChecked = true;
                    Game.GetUIMgr().Show("UIRedeemSuccess");
                    ShowErrorText(string.Empty);
                    break;
                case 812: // invalid code
                    ShowErrorText(msgInvalidCode);
                    break;
                case 811: // invalid telco
                    ShowErrorText(msgInvalidTelco);
                    break;
                case 813: // missing param
                    ShowErrorText(msgInvalidParam);
                    break;
                default:
                    ShowErrorText(string.Empty);
                    break;
            }
        }

        private void OnSubscriptionCheck(AltitudePlatformMgr.SubCheckResponse response)
        {
            Game.GetUIMgr().Hide("UILoading");

            GameFlow.ProcessSubCheckResponse(response);
        }

        private void ShowErrorText(string str)
        {
            if (errorText == null)
            {
                return;
            }

            errorText.text = str;
        }
    }
}
