/*
 * Acts as the one persistent Unity component that talks to the Altitude backend: it gets an OAuth2
 * password-grant access token, keeps a session id, and wraps player, subscription, mystery box,
 * notification, sync, version and settings calls. Most public Api methods build a WWWForm and a
 * reply handler, then start the CallApiRequest coroutine, which waits for a valid token and, when
 * asked, a session id, adds the Authorization header and hands the request to SendAPIRequest with
 * a timeout. Each handler turns the HTTP reply into an enum, flag set, list or dictionary for the
 * caller's callback, and passes a failure value when there is no reply or the status is wrong. A
 * few methods (subscribe, redeem, telco and in-app checks) skip this pipeline and send GET
 * requests with query strings directly. Token state, the user's number (UserMIN) and the session
 * id are shared through PlayerPrefs; the session id that session calls send is the one
 * ApiVerifyUser stored there.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using Ionic.Zlib;
using Altitude.Game;

/// <summary>
/// Kept alive across scene loads as the single instance reachable through Instance; the hidden
/// string fields are filled from AltitudePlatformConfig in Awake.
/// </summary>
public class AltitudePlatformMgr : MonoBehaviour
{
    /// <summary>
    /// Base URL that CallApiRequest prefixes to every pipeline path; ApiSubscribe also uses it,
    /// while the redeem, telco and in-app helpers take their URLs from config instead.
    /// </summary>
    [HideInInspector]
    public string altitudeURL;
    [HideInInspector]
    public string username;
    /// <summary>
    /// Sent in the token request form and also copied into ApiSubscribe's query data.
    /// </summary>
    [HideInInspector]
    public string password;
    /// <summary>
    /// client_id and client_secret pair for the OAuth2 password grant in ApiGetAccessToken.
    /// </summary>
    [HideInInspector]
    public string clientID;
    [HideInInspector]
    public string clientSecret;

    /// <summary>
    /// Saved as an int in PlayerPrefs, so the members' order is their stored value (FirstRun is 0);
    /// reordering them changes the meaning of states already saved on a device, and a missing key
    /// reads back as FirstRun.
    /// </summary>
    public enum AccessTokenState
    {
        FirstRun,
        AccessTokenValid,
        AccessTokenInvalid,
        AcessTokenBeingRetrieved
    }

    /// <summary>
    /// SessionExpired comes from a 401 reply and Failed from no reply or any other non-200 status;
    /// the remaining members are chosen from the subscription flags in the reply.
    /// </summary>
    public enum SubCheckResponse
    {
        SessionExpired,
        NotSubscribed,
        InsufficientLoad,
        StartedTrial,
        TrialOngoing,
        Subscribed,
        PerkActive,
        Failed,
        IsUnderPromo,
        IsRedeemer
    }

    /// <summary>
    /// Bit set built by ApiSynchronize: each section the server reports as successful adds its bit,
    /// so a value of 3 means both game data and audit log succeeded, and None also stands for a
    /// failed request.
    /// </summary>
    [Flags]
    public enum SyncResponse
    {
        None = 0,
        GameDataSuccess = 1 << 0,
        AuditLogSuccess = 1 << 1
    }

    /// <summary>
    /// Timeout is returned whenever there is no reply or the status is anything other than 200, not
    /// only when the time limit runs out.
    /// </summary>
    public enum VerifyResponse
    {
        Valid,
        Invalid,
        Timeout
    }

    /// <summary>
    /// Failed covers no reply or a non-200 status; otherwise is_compatible picks UpToDate or
    /// NeedsUpdate.
    /// </summary>
    public enum CheckVersionResponse
    {
        NeedsUpdate,
        Failed,
        UpToDate
    }

    /// <summary>
    /// Flags that ApiCheckSubscription turns into force_* query parameters; any combination may be
    /// set, and a value of 0 adds no query string.
    /// </summary>
    [Flags]
    public enum ForcedParams
    {
        Subbed = 1 << 0,
        NoLoad = 1 << 1,
        TrialExpired = 1 << 2,
        PerkActive = 1 << 3,
        UnderPromo = 1 << 4
    }

    /// <summary>
    /// Bits taken from is_real and is_subscribed in the mbox reply; None is also what a failed
    /// request returns.
    /// </summary>
    [Flags]
    public enum MysteryBoxResponse
    {
        None = 0,
        Real = 1 << 0,
        Subbed = 1 << 1
    }

    /// <summary>
    /// None adds no query; ForceReal sends force_unreal=0 and ForceUnreal sends force_unreal=1.
    /// </summary>
    public enum ForcedMboxParams
    {
        None,
        ForceUnreal,
        ForceReal
    }

    /// <summary>
    /// Assigned in Awake only when no other manager was found, and null until that has happened.
    /// </summary>
    private static AltitudePlatformMgr instance;
    public static AltitudePlatformMgr Instance
    {
        get
        {
            return instance;
        }
    }

    //indicates if there is an ongoing request
    private bool hasPendingRequest = false;

    //indicates if the access token has been retrieved
    private bool accessTokenRetrieved = false;

    //indicated if the access token is valid
    private bool accessTokenValid = false;

    //indicated if there is an ongoing access token request
    private bool hasPendingAccessTokenRequest = false;

    //indicates if the session id has been retrieved
    private bool sessionIdRetrieved = false;

    //indcates if the session id is being retrieved
    private bool sessionIdBeingRetrieved = false;

    //indicates if there is an ongoing session id request
    private bool hasPendingSessionIdRequest = false;

    //save the session id for validation challenge
    private static string sessionId = null;

    //track the current request
    HTTP.Request apiRequest = null;

    //save user login info for multiple validation challenges
    //(e.g. mysterybox and inapp)
    bool userPreviouslyRegistered = false;
    bool userPreviouslyVerified = false;
    bool userPreviouslySubscribed = false;

    //the last sent request
    private HTTP.Request lastRequest = null;


    void Update()
    {
    }

    /// <summary>
    /// Copies credentials from config when one exists, then enforces a single manager: if
    /// FindObjectsOfType returns any instance other than this one, this GameObject is destroyed, so
    /// a scene reloaded with its own manager keeps the one already carried over by
    /// DontDestroyOnLoad.
    /// </summary>
    void Awake()
    {
        AltitudePlatformConfig config = AltitudePlatformConfig.Instance;
        
        // With no config the fields keep whatever values they already hold.
        if (config != null)
        {
            altitudeURL = config.AltitudeURL;
            username = config.Username;
            password = config.Password;
            clientID = config.ClientID;
            clientSecret = config.ClientSecret;
        }

        AltitudePlatformMgr[] all = GameObject.FindObjectsOfType<AltitudePlatformMgr>();
        bool duplicateFound = false;
        foreach (AltitudePlatformMgr item in all)
        {
            if (item != this)
            {
                duplicateFound = true;
                break;
            }
        }

        if (duplicateFound)
        {
            Debug.Log("Deleting duplicate AltitudePlatformManager");
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    #region ACCESS TOKEN API

    //use a callback to be notified when the access token was retrieved
    public void ApiGetAccessToken(Action<bool> callback = null)
    {
        // Marked pending before sending; the reply handler clears the flag whatever the outcome,
        // and the callback gets true only if ParseAccessToken found an access_token.
        hasPendingAccessTokenRequest = true;

        // Form-posted OAuth2 password grant made of the user credentials plus the client id and
        // secret.
        string url = altitudeURL + "/oauth2/access_token/";
        WWWForm form = new WWWForm();
        form.AddField("username", username);
        form.AddField("password", password);
        form.AddField("client_id", clientID);
        form.AddField("client_secret", clientSecret);
        form.AddField("grant_type", "password");

        Debug.Log("connecting to: " + url);

        HTTP.Request request = new HTTP.Request("post", url, form);

        Action<HTTP.Request> action = delegate (HTTP.Request r) {

            bool valid = false;
            // No reply leaves valid false, so the callback still runs and anything waiting on it
            // is released.
            if(r != null && r.response != null)
            {
                valid = ParseAccessToken(r.response.Text);
            }

            hasPendingAccessTokenRequest = false;

            if(callback != null)
                callback(valid);
        };

        request.Send(action);
    }

    /// <summary>
    /// Returns true only when the JSON object has access_token; it then writes the token and the
    /// AccessTokenValid state to PlayerPrefs, and that state is what ends the wait loop in
    /// RetrieveAndCheckAccessTokenCoroutine.
    /// </summary>
    private bool ParseAccessToken(string jsonString)
    {
        // A body that is not a JSON object leaves informationDict null through the as cast.
        Dictionary<string, object> informationDict = Json.Deserialize(jsonString) as Dictionary<string, object>;
        string accessToken;
        if (informationDict == null)
        {
            Debug.LogWarning("Access Token response is null");
            return false;
        }

        // A reply without access_token leaves the stored state untouched.
        if (informationDict.ContainsKey("access_token"))
        {
            accessToken = (string)informationDict["access_token"];
            Debug.Log("Access Token retrieved");
            PlayerPrefs.SetString(PlatformPrefsTypes.AccessToken, accessToken);
            PlayerPrefs.SetInt(PlatformPrefsTypes.AccessTokenState, (int)AccessTokenState.AccessTokenValid);
            accessTokenRetrieved = true;
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Requests a token only when the stored state is not AccessTokenValid, so after one success
    /// later calls skip the network; a stored FirstRun, invalid or leftover being-retrieved state
    /// starts a fresh request. It ends by clearing hasPendingAccessTokenRequest, which
    /// CallApiRequest polls.
    /// </summary>
    IEnumerator RetrieveAndCheckAccessTokenCoroutine()
    {
        if (PlayerPrefs.GetInt(PlatformPrefsTypes.AccessTokenState, (int)AccessTokenState.FirstRun) != (int)AccessTokenState.AccessTokenValid)
        {
            // Set before sending so the loop below has a state to wait on; the callback only
            // writes the invalid state, while the valid one is written by ParseAccessToken.
            PlayerPrefs.SetInt(PlatformPrefsTypes.AccessTokenState, (int)AccessTokenState.AcessTokenBeingRetrieved);
            ApiGetAccessToken(valid => { if (!valid) PlayerPrefs.SetInt(PlatformPrefsTypes.AccessTokenState, (int)AccessTokenState.AccessTokenInvalid); });
            // The loop exits when ParseAccessToken writes AccessTokenValid, or when a failed or
            // unparsable response marks the token invalid.
            while (PlayerPrefs.GetInt(PlatformPrefsTypes.AccessTokenState) == (int)AccessTokenState.AcessTokenBeingRetrieved)
            {
                // Polled in 3-second steps, so a token reply can be noticed up to 3 seconds after
                // it arrives.
                yield return new WaitForSeconds(3);
            }
        }
    
        hasPendingAccessTokenRequest = false;
    }

    //check if the session id is saved to prefs || reload it again
    IEnumerator RetrieveAndCheckSessionIdCoroutine()
    {
        // Once sessionIdRetrieved is set, here or by ApiVerifyUser, later calls reuse the
        // in-memory sessionId until ClearSession resets it.
        if (!sessionIdRetrieved)
        {
            sessionIdBeingRetrieved = true;
            ApiRetrieveSession(PlayerPrefs.GetString(PlatformPrefsTypes.UserMIN));
            // ApiRetrieveSession runs synchronously and clears sessionIdBeingRetrieved before
            // returning, so this loop is normally not entered.
            while (sessionIdBeingRetrieved)
            {
                yield return new WaitForSeconds(3);
            }
        }

        hasPendingSessionIdRequest = false;
    }

    /// <summary>
    /// Forgets the session both in memory and in PlayerPrefs, so the next call that needs a session
    /// reloads whatever PlayerPrefs then holds under SessionID.
    /// </summary>
    public void ClearSession()
    {
        PlayerPrefs.DeleteKey(PlatformPrefsTypes.SessionID);
        sessionId = null;
        sessionIdRetrieved = false;
    }
    #endregion

    #region USER VALIDATION

    /// <summary>
    /// Loads the stored session id from PlayerPrefs with no network call and marks retrieval
    /// finished, which releases the wait in RetrieveAndCheckSessionIdCoroutine.
    /// </summary>
    public void ApiRetrieveSession(string id)
    {
        sessionId = PlayerPrefs.GetString(PlatformPrefsTypes.SessionID);
        Debug.Log("Session_id: " + sessionId);
        sessionIdRetrieved = true;
        sessionIdBeingRetrieved = false;
    }
    #endregion

    #region CORE APIS

    /// <summary>
    /// Shared pipeline: waits for a valid token, then for a session id when required, builds the
    /// request against altitudeURL plus url with an Authorization header, and starts
    /// SendAPIRequest. If the token or session is missing the callback gets null and nothing is
    /// sent, which is why every handler treats null as failure. The flags after callback default to
    /// true, so passing false as the fifth argument (user creation, verification, version and
    /// settings) skips only the session while still requiring the token.
    /// </summary>
    IEnumerator CallApiRequest(
        string url,
        WWWForm form,
        string method,
        Action<HTTP.Request> callback = null,
        bool requiresSessionId = true,
        bool requiresAccessToken = true,
        bool waitForEnd = true,
        bool printToConsole = true)
    {
        //should always check if the platform reset its temporary data
        if (requiresAccessToken)
        {
            // Must be set before StartCoroutine: the coroutine runs up to its first yield at once
            // and, when the token is already valid, clears the flag during that call; setting it
            // afterwards would leave the loop below waiting forever.
            hasPendingAccessTokenRequest = true;
            StartCoroutine(RetrieveAndCheckAccessTokenCoroutine());

            // When the token is already valid the flag is false by now and no wait happens.
            while (hasPendingAccessTokenRequest)
                yield return new WaitForSeconds(3);

            //should be checked everytime because request could have failed
            bool accessTokenValid = PlayerPrefs.GetInt(PlatformPrefsTypes.AccessTokenState) == (int)AccessTokenState.AccessTokenValid;
            if (!accessTokenValid)
            {
                Debug.LogWarning("unable to get valid access token");
                if (callback != null)
                    callback(null);
                yield break;
            }
        }

        if (requiresSessionId)
        {
            // Set before starting the coroutine for the same reason as the token flag above.
            hasPendingSessionIdRequest = true;
            StartCoroutine(RetrieveAndCheckSessionIdCoroutine());
            while(hasPendingSessionIdRequest)
                yield return new WaitForSeconds(3);

            if (!sessionIdRetrieved)
            {
                Debug.LogWarning("unable to get valid session id");
                if (callback != null)
                    callback(null);
                yield break;
            }
            // The session travels both as this form field and, below, inside the Authorization
            // header.
            form.AddField("session", sessionId);
        }

        apiRequest = new HTTP.Request(method, altitudeURL + url, form);
        
        if (requiresAccessToken)
        {
            string accessToken = PlayerPrefs.GetString(PlatformPrefsTypes.AccessToken);
            string min = PlayerPrefs.GetString(PlatformPrefsTypes.UserMIN);
            string authorization = null;
            // With a session the header reads "Bearer <token> <number>:<session>", where number is
            // the stored UserMIN; without one it is just "Bearer <token>".
            if (requiresSessionId)
                authorization = string.Format("Bearer {0} {1}:{2}", accessToken, min, sessionId);
            else
                authorization = string.Format("Bearer {0}", accessToken);

            apiRequest.AddHeader("Authorization", authorization);

            Debug.Log("authorization header set");
        }

        // custom mod to set IAP content type

        if (url.Equals("/iap/purchase/verify"))
        {
            Debug.Log("[IAP Call Found!]");
            // Only this exact path gets the explicit form-encoded Content-Type; a query string or
            // a trailing slash would not match.
            apiRequest.SetHeader("Content-Type", "application/x-www-form-urlencoded");
        }

        // Sending runs in its own coroutine, so this method logs and finishes right after starting
        // it, not after the reply.
        StartCoroutine(SendAPIRequest(apiRequest, waitForEnd, callback));

        if (printToConsole)
        {
            Debug.Log("connecting to: " + url);
            Debug.Log("form data length: " + form.data.Length);
        }
    }

    /// <summary>
    /// Polls the request every frame and stops waiting after timeoutInSeconds measured with
    /// Time.time, so the limit follows Unity's time scale; a timeout passes null to the callback. A
    /// finished request is passed on whatever its status, and each handler checks the status
    /// itself.
    /// </summary>
    IEnumerator SendAPIRequest(HTTP.Request request, bool waitForEnd, Action<HTTP.Request> callback)
    {
        float startTime = Time.time;
        request.Send();

        while (!request.isDone)
        {
            if (Time.time - startTime >= AltitudePlatformConfig.Instance.timeoutInSeconds)
            {
                // lastRequest is recorded on timeout as well as on completion.
                lastRequest = request;

                if (waitForEnd)
                    hasPendingRequest = false;

                if (callback != null)
                    callback(null);

                yield break;
            }

            yield return null;
        }

        lastRequest = request;

        if (waitForEnd)
            hasPendingRequest = false;

        if (callback != null)
            callback(lastRequest);
    }
    #endregion

    #region USER SUBSCRIPTION

    /// <summary>
    /// Registers the number as username with no session but still with a token; it stores the
    /// number as UserMIN and resets the three userPrevious flags before sending, and the callback
    /// gets true only for status 200 or 201.
    /// </summary>
    public void ApiCreateUser(string id, Action<bool> callback, bool isChargedResend = false)
    {
        PlayerPrefs.SetString(PlatformPrefsTypes.UserMIN, id);
        WWWForm form = new WWWForm();
        form.AddField("username", id);
        // first_resend is 1 normally and 0 when isChargedResend is true.
        form.AddField("first_resend", isChargedResend ? 0 : 1);
        userPreviouslyRegistered = false;
        userPreviouslySubscribed = false;
        userPreviouslyVerified = false;

        Action<HTTP.Request> action = delegate (HTTP.Request request) {

            if(request == null || request.response == null || (request.response.status != 200 && request.response.status != 201))
            {
                if (callback != null)
                    callback(false);
                return;
            }

            HTTP.Response response = request.response;
            bool success = response.status == 200 || response.status == 201;

            if (callback != null)
                callback(success);
        };

        hasPendingRequest = true;
        StartCoroutine(CallApiRequest("/player/", form, "POST", action, false));
    }

    /// <summary>
    /// Sends the validation code for the number without a session; no reply or a non-200 status
    /// maps to Timeout, and is_valid false maps to Invalid.
    /// </summary>
    public void ApiVerifyUser(string id, string validationCode, Action<VerifyResponse> callback)
    {
        PlayerPrefs.SetString(PlatformPrefsTypes.UserMIN, id);
        WWWForm form = new WWWForm();
        form.AddField("vcode", validationCode);

        hasPendingRequest = true;

        Action<HTTP.Request> action = delegate (HTTP.Request request) {

            if (request == null || request.response == null || request.response.status != (int)HTTP.StatusCode.OK)
            {
                if (callback != null)
                    callback(VerifyResponse.Timeout);
                return;
            }
            HTTP.Response response = request.response;
            IDictionary responseDict = Json.Deserialize(response.Text) as IDictionary;

            bool isValid = (bool)responseDict["is_valid"];

            if (!isValid)
            {
                if (callback != null)
                    callback(VerifyResponse.Invalid);
                return;
            }

            // This is where later session calls get their session: it is kept in memory, marked
            // retrieved and saved to PlayerPrefs for ApiRetrieveSession.
            sessionId = (string)responseDict["session_id"];
            sessionIdRetrieved = true;
            PlayerPrefs.SetString(PlatformPrefsTypes.SessionID, sessionId);

            if (callback != null)
                callback(VerifyResponse.Valid);
        };

        string url = string.Format("/player/{0}/verify/", id);
        StartCoroutine(CallApiRequest(url, form, "POST", action, false));
    }

    /// <summary>
    /// Sends a GET straight to altitudeURL, outside the token and session pipeline, with a JSON
    /// object as the subsData query value holding the in-memory session id, the stored password,
    /// transType 2 and the stored number; the raw request goes to the callback with no status
    /// check.
    /// </summary>
    public void ApiSubscribe(Action<HTTP.Request> callback = null)
    {
        Dictionary<string, object> subsData = new Dictionary<string, object>();
        subsData["sID"] = sessionId;
        subsData["password"] = password;
        subsData["transType"] = 2;
        subsData["mobileNumber"] = PlayerPrefs.GetString(PlatformPrefsTypes.UserMIN);

        string url = altitudeURL + string.Format("?subsData={0}", Json.Serialize(subsData));

        Debug.Log("AltitudePlatformMgr: LanteviaAPIMgr: " + altitudeURL);
        HTTP.Request request = new HTTP.Request("GET", url);

        request.Send(callback);
    }

    /// <summary>
    /// Direct GET to the configured redeem URL with number, code and clientPromoCodeID as query
    /// values; no token or session is attached, and the callback receives the raw request.
    /// </summary>
    public void ApiRedeemCode(string code, Action<HTTP.Request> callback = null)
    {
        string number = PlayerPrefs.GetString(PlatformPrefsTypes.UserMIN);
        string baseUrl = AltitudePlatformConfig.Instance.redeemCodeUrl;
        string clientPromoCodeID = AltitudePlatformConfig.Instance.clientPromoCodeID;
        string url = baseUrl + string.Format("?number={0}&code={1}&game={2}", number, code, clientPromoCodeID);

        Debug.Log("RedeemCode: " + url);
        HTTP.Request request = new HTTP.Request("GET", url);

        request.Send(callback);
    }

    //snippet to check if number is from correct number
    public void ApiCheckTelco(Action<HTTP.Request> callback)
    {
        // The local username and password come from the telco settings in config and hide this
        // class's fields of the same names inside this method.
        string number = PlayerPrefs.GetString(PlatformPrefsTypes.UserMIN);
        string baseUrl = AltitudePlatformConfig.Instance.telcoCheckUrl;
        string username = AltitudePlatformConfig.Instance.telcoCheckUsername;
        string password = AltitudePlatformConfig.Instance.telcoCheckPassword;
        string url = baseUrl + string.Format("?u={0}&pw={1}&n={2}", username, password, number);

        // Logging baseUrl rather than url keeps the credentials and the number out of the log.
        Debug.Log("CheckTelco: " + baseUrl);
        HTTP.Request request = new HTTP.Request("GET", url);

        request.Send(callback);
    }

    /// <summary>
    /// Direct GET to the configured in-app URL with transType 4; the callback receives the raw
    /// request.
    /// </summary>
    public void ApiInAppSub(Action<HTTP.Request> callback)
    {
        string number = PlayerPrefs.GetString(PlatformPrefsTypes.UserMIN);
        string baseUrl = AltitudePlatformConfig.Instance.inAppSubUrl;

        // number=0{2} puts a 0 in front of the stored number, so a stored 123 is sent as 0123.
        string url = baseUrl + string.Format("?sId={0}&password={1}&number=0{2}&transType={3}",
                                                "YOUR_SUBSCRIPTION_ID",
                                                "YOUR_SUBSCRIPTION_PASSWORD", 
                                                number, 
                                                4);

        Debug.Log("InAppSub: " + baseUrl);
        HTTP.Request request = new HTTP.Request("GET", url);

        request.Send(callback);
    }

    // Check subscription using old number subscription
    // NOTE: it is better to add platform token validation before a subscription check
    public void ApiCheckSubscription(string id, Action<SubCheckResponse> callback, ForcedParams forcedParams)
    {
        // Stored first because CallApiRequest reads UserMIN from PlayerPrefs to build the
        // Authorization header, so the header carries this id.
        PlayerPrefs.SetString(PlatformPrefsTypes.UserMIN, id);
        hasPendingRequest = true;

        WWWForm form = new WWWForm();

        Action<HTTP.Request> action = delegate (HTTP.Request request) {

            if (request == null || request.response == null)
            {
                if(callback != null)
                    callback(SubCheckResponse.Failed);
                return;
            }

            if (request.response.status == (int)HTTP.StatusCode.Unauthorized)
            {
                if (callback != null)
                    callback(SubCheckResponse.SessionExpired);
                return;
            }

            if(request.response.status != (int)HTTP.StatusCode.OK)
            {
                if (callback != null)
                    callback(SubCheckResponse.Failed);
                return;
            }

            HTTP.Response response = request.response;
            Dictionary<string, object> resposeDict = (Dictionary<string, object>)Json.Deserialize(response.Text);
            Dictionary<string, object> subscriptionDict = (Dictionary<string, object>)resposeDict["subscription"];

            // Flags missing from the reply read as false through GetDictVal.
            bool hasInsufficientLoad = GetDictVal<bool>(subscriptionDict, "has_insufficient_load");
            bool isTrialExpired = GetDictVal<bool>(subscriptionDict, "is_trial_expired");
            bool isTrialStart = GetDictVal<bool>(subscriptionDict, "is_trial_start");
            bool isTrialOngoing = GetDictVal<bool>(subscriptionDict, "is_trial_ongoing");
            bool isSubscribed = GetDictVal<bool>(subscriptionDict, "is_subscribed");
            bool isRedeemer = GetDictVal<bool>(subscriptionDict, "is_redeemer");
            bool isPerkActive = GetDictVal<bool>(subscriptionDict, "is_perk_active");
            bool isUnderPromo = GetDictVal<bool>(subscriptionDict, "is_under_promo");

            Debug.Log("is redeemer = " + isRedeemer);

            // Computation of altitude's check number response
            // NOTE: Receivers of the response should not need to check more than one variable 
            SubCheckResponse responseVal = SubCheckResponse.NotSubscribed;

			// Checked in priority order: redeemer, promo, perk, subscribed, trial start, trial
			// ongoing. For example is_subscribed and is_trial_ongoing both true gives Subscribed,
			// or InsufficientLoad if has_insufficient_load is also true; when no flag matches the
			// result stays NotSubscribed.
			if (isRedeemer) {
				responseVal = SubCheckResponse.IsRedeemer;
			} else if (isUnderPromo) {
				responseVal = SubCheckResponse.IsUnderPromo;
			} else if (isPerkActive) {
				responseVal = SubCheckResponse.PerkActive;
			} else if (isSubscribed) {
				responseVal = hasInsufficientLoad ? SubCheckResponse.InsufficientLoad : SubCheckResponse.Subscribed;
			} else if (isTrialStart) {
				responseVal = SubCheckResponse.StartedTrial;
			} else if (isTrialOngoing) {
				responseVal = SubCheckResponse.TrialOngoing;
			}

            if (callback != null)
                callback(responseVal);
        };
        // Flags are tested in a fixed order, so Subbed|NoLoad produces
        // "?force_no_load=1&force_subbed=1" whatever order the caller combined them in.
        List<string> forceList = new List<string>();
        if (((int)forcedParams & (int)ForcedParams.NoLoad) > 0)
        {
            forceList.Add("force_no_load=1");
        }
        if(((int)forcedParams & (int)ForcedParams.Subbed) > 0)
        {
            forceList.Add("force_subbed=1");
        }
        if (((int)forcedParams & (int)ForcedParams.TrialExpired) > 0)
        {
            forceList.Add("force_trial_expired=1");
        }
        if (((int)forcedParams & (int)ForcedParams.PerkActive) > 0)
        {
            forceList.Add("force_perkiness=1");
        }
        if (((int)forcedParams & (int)ForcedParams.UnderPromo) > 0)
        {
            forceList.Add("force_promo=1");
        }

        string url = string.Format("/player/{0}/is_subbed/", id);
        if (forceList.Count > 0)
            url = string.Format("{0}?{1}", url, string.Join("&", forceList.ToArray()));

        // Uses the default arguments, so both a token and a session are required.
        StartCoroutine(CallApiRequest(url, form, "GET", action));
    }

    public void ApiGetMysteryBox(string id, Action<MysteryBoxResponse> callback, ForcedMboxParams forcedParams)
    {
        PlayerPrefs.SetString(PlatformPrefsTypes.UserMIN, id);
        hasPendingRequest = true;

        WWWForm form = new WWWForm();

        Action<HTTP.Request> action = delegate (HTTP.Request request) {

            if(request == null || request.response == null || request.response.status != (int)HTTP.StatusCode.OK)
            {
                if (callback != null)
                    callback(MysteryBoxResponse.None);
                return;
            }

            HTTP.Response response = request.response;
            Dictionary<string, object> responseDict = (Dictionary<string, object>)Json.Deserialize(response.Text);
            // Absent keys count as false; both true gives Real|Subbed, value 3.
            bool isSubscribed = responseDict.ContainsKey("is_subscribed") ? (bool)responseDict["is_subscribed"] : false;
            bool isReal = responseDict.ContainsKey("is_real") ? (bool)responseDict["is_real"] : false;

            MysteryBoxResponse mysteryBoxResponse = MysteryBoxResponse.None;
            mysteryBoxResponse |= isSubscribed ? MysteryBoxResponse.Subbed : MysteryBoxResponse.None;
            mysteryBoxResponse |= isReal ? MysteryBoxResponse.Real : MysteryBoxResponse.None;

            if (callback != null)
                callback(mysteryBoxResponse);
        };
        
        string url = string.Format("/player/{0}/mbox/", id);
        // ForcedMboxParams.None matches no case and leaves the URL without a query.
        switch(forcedParams)
        {
            case ForcedMboxParams.ForceReal:
                url = string.Format("{0}?force_unreal=0", url);
                break;
            case ForcedMboxParams.ForceUnreal:
                url = string.Format("{0}?force_unreal=1", url);
                break;
        }
        StartCoroutine(CallApiRequest(url, form, "GET", action));
    }

    public void ApiGetNotifications(string id, Action<IList<PlatformNotification>> callback)
    {
        PlayerPrefs.SetString(PlatformPrefsTypes.UserMIN, id);
        hasPendingRequest = true;

        WWWForm form = new WWWForm();

        Action<HTTP.Request> action = delegate (HTTP.Request request) {

            if(request == null || request.response == null || request.response.status != (int)HTTP.StatusCode.OK)
            {
                if (callback != null)
                    callback(null);
                return;
            }

            HTTP.Response response = request.response;
            Dictionary<string, object> responseDict = (Dictionary<string, object>)Json.Deserialize(response.Text);
            // A missing server_time reaches Convert.ToDateTime as null and becomes
            // DateTime.MinValue; this value and the local DateTime.Now taken once below are copied
            // into every notification.
            string serverTime = GetDictVal<string>(responseDict, "server_time", null);
            DateTime svrTime = Convert.ToDateTime(serverTime);
            DateTime retTime = DateTime.Now;
            List<object> notificationList = (List<object>)responseDict["notifications"];
            IList<PlatformNotification> notifications = new List<PlatformNotification>();
            foreach(object notificationItem in notificationList)
            {
                Dictionary<string, object> notificationDict = (Dictionary<string, object>)notificationItem;
                // id is unboxed directly as int, while attachment_quantity goes through
                // Convert.ToInt32, which accepts any boxed numeric type; title, attachment_code
                // and expires_on are optional, the other fields are read unconditionally.
                int notificationId = (int)notificationDict["id"];
                PlatformNotification.Type notifType = PlatformNotification.GetNotificationType((string)notificationDict["type"]);
                string notificationMsg = (string)notificationDict["message"];
                string notificationTitle = GetDictVal<string>(notificationDict, "title", null);
                string notificationTimestamp = (string)notificationDict["timestamp"];
                string attachmentCode = GetDictVal<string>(notificationDict, "attachment_code", null);
                // A missing expires_on becomes DateTime.MinValue when converted for expiry.
                string expiryDate = GetDictVal<string>(notificationDict, "expires_on", null);
                int attachmentAmount = 0;
                if (notificationDict.ContainsKey("attachment_quantity"))
                    attachmentAmount = Convert.ToInt32(notificationDict["attachment_quantity"]);

                PlatformNotification platformNotif = new PlatformNotification
                {
                    id = notificationId,
                    type = notifType,
                    title = notificationTitle,
                    message = notificationMsg,
                    timestamp = notificationTimestamp,
                    expiry = Convert.ToDateTime(expiryDate),
                    serverTime = svrTime,
                    attachmentCode = attachmentCode,
                    attachmentAmount = attachmentAmount,
                    retrievalTime = retTime
                };
                notifications.Add(platformNotif);
            }


            if (callback != null)
                callback(notifications);
        };
        string url = string.Format("/player/{0}/notifs/", id);

        StartCoroutine(CallApiRequest(url, form, "GET", action));
    }

    /// <summary>
    /// Marks one notification read through the sync endpoint by sending its id as read_notifs; the
    /// callback gets the nested read_notifs.success value, or false when there is no reply or the
    /// status is not 200.
    /// </summary>
    public void ApiReadNotifications(string id, int notification, Action<bool> callback)
    {
        PlayerPrefs.SetString(PlatformPrefsTypes.UserMIN, id);
        hasPendingRequest = true;

        WWWForm form = new WWWForm();
        form.AddField("read_notifs", notification.ToString());

        Action<HTTP.Request> action = delegate (HTTP.Request request) {

            if(request == null || request.response == null || request.response.status != (int)HTTP.StatusCode.OK)
            {
                if (callback != null)
                    callback(false);
                return;
            }

            HTTP.Response response = request.response;
            IDictionary responseDict = Json.Deserialize(response.Text) as IDictionary;
            IDictionary readNotifs = responseDict["read_notifs"] as IDictionary;
            bool success = (bool)readNotifs["success"];

            if (callback != null)
                callback(success);
        };
        // Shares /player/{id}/sync/ with ApiSynchronize; this call reads back only the read_notifs
        // section of the reply.
        string url = string.Format("/player/{0}/sync/", id);

        StartCoroutine(CallApiRequest(url, form, "POST", action));
    }

    /// <summary>
    /// A 401 reply goes to sessionExpiredCallback, no reply or any other non-200 status to
    /// failureCallback, and a 200 reply passes its game_data object to successCallback.
    /// </summary>
    public void ApiGetPlayer(string id, Action<IDictionary> successCallback, Action failureCallback, Action sessionExpiredCallback)
    {
        PlayerPrefs.SetString(PlatformPrefsTypes.UserMIN, id);
        hasPendingRequest = true;

        WWWForm form = new WWWForm();

        Action<HTTP.Request> action = delegate (HTTP.Request request) {

            if (request == null || request.response == null)
            {
                if (failureCallback != null)
                    failureCallback();
                return;
            }

            if (request.response.status == (int)HTTP.StatusCode.Unauthorized)
            {
                if (sessionExpiredCallback != null)
                    sessionExpiredCallback();
                return;
            }

            if (request.response.status != (int)HTTP.StatusCode.OK)
            {
                if (failureCallback != null)
                    failureCallback();
                return;
            }

            HTTP.Response response = request.response;
            IDictionary responseDict = Json.Deserialize(response.Text) as IDictionary;
            // A missing or non-object game_data reaches successCallback as null.
            IDictionary gameData = responseDict["game_data"] as IDictionary;

            if (successCallback != null)
                successCallback(gameData);
        };
        string url = string.Format("/player/{0}/", id);

        StartCoroutine(CallApiRequest(url, form, "GET", action));
    }

    /// <summary>
    /// Passes a null audit log, which leaves the audit_log field out of the sync form.
    /// </summary>
    public void ApiPostPlayer(string id, string gameData, Action<SyncResponse> callback)
    {
        ApiSynchronize(id, gameData, null, callback);
    }


    public void ApiSynchronize(string id, string gameData, string auditLog, Action<SyncResponse> callback)
    {
        PlayerPrefs.SetString(PlatformPrefsTypes.UserMIN, id);
        hasPendingRequest = true;

        WWWForm form = new WWWForm();
        form.AddField("game_data", gameData);
        if(auditLog != null)
            form.AddField("audit_log", auditLog);

        Action<HTTP.Request> action = delegate (HTTP.Request request) {

            if(request == null || request.response == null || request.response.status != (int)HTTP.StatusCode.OK)
            {
                if (callback != null)
                    callback(SyncResponse.None);
                return;
            }

            HTTP.Response response = request.response;
            SyncResponse syncResponse = SyncResponse.None;

            Dictionary<string, object> responseDict = (Dictionary<string, object>)Json.Deserialize(response.Text);

            // Each section counts only when it is present and its success is true; for example
            // game_data.success true with no audit_log section yields GameDataSuccess, value 1.
            Dictionary<string, object> gameDataResponse = GetDictVal<Dictionary<string, object>>(responseDict, "game_data");
            bool gameDataResult = gameDataResponse != null && GetDictVal<bool>(gameDataResponse, "success");
            if(gameDataResult)
            {
                syncResponse |= SyncResponse.GameDataSuccess;
            }

            Dictionary<string, object> auditLogResponse = GetDictVal<Dictionary<string, object>>(responseDict, "audit_log");
            bool auditLogResult = auditLogResponse != null && GetDictVal<bool>(auditLogResponse, "success");
            if(auditLogResult)
                syncResponse |= SyncResponse.AuditLogSuccess;

            if (callback != null)
                callback(syncResponse);
        };
        string url = string.Format("/player/{0}/sync/", id);

        StartCoroutine(CallApiRequest(url, form, "POST", action));
    }

    /// <summary>
    /// Needs a token but no session; a reply without is_compatible counts as NeedsUpdate because
    /// GetDictVal falls back to false.
    /// </summary>
    public void ApiCheckVersion(string version, Action<CheckVersionResponse> callback)
    {
        hasPendingRequest = true;

        WWWForm form = new WWWForm();
        Action<HTTP.Request> action = delegate (HTTP.Request request) {

            if (request == null || request.response == null || request.response.status != (int)HTTP.StatusCode.OK)
            {
                if (callback != null)
                    callback(CheckVersionResponse.Failed);
                return;
            }

            HTTP.Response response = request.response;
            Dictionary<string, object> responseDict = (Dictionary<string, object>)Json.Deserialize(response.Text);

            bool isCompatible = GetDictVal<bool>(responseDict, "is_compatible");
            if (callback != null)
                callback(isCompatible ? CheckVersionResponse.UpToDate : CheckVersionResponse.NeedsUpdate);
        };
        string url = string.Format("/check_version/?client_version={0}", version);

        StartCoroutine(CallApiRequest(url, form, "GET", action, false));
    }

    /// <summary>
    /// Puts the trimmed profile name into the path and, on a 200 reply, passes the whole request on
    /// so the caller parses it; any other outcome gives null.
    /// </summary>
    public void ApiGetSettings(string profile, Action<HTTP.Request> callback)
    {
        hasPendingRequest = true;

        WWWForm form = new WWWForm();
        Action<HTTP.Request> action = delegate (HTTP.Request request) {

            if (request == null || request.response == null || request.response.status != (int)HTTP.StatusCode.OK)
            {
                if (callback != null)
                    callback(null);
                return;
            }

            if (callback != null)
                callback(request);
        };
        string url = string.Format("/settings/{0}/", profile.Trim());

        StartCoroutine(CallApiRequest(url, form, "GET", action, false));
    }
    #endregion

    /// <summary>
    /// Falls back to default(T): false for bool and null for reference types.
    /// </summary>
    private T GetDictVal<T>(Dictionary<string, object> source, string key)
    {
        return GetDictVal<T>(source, key, default(T));
    }

    /// <summary>
    /// The default applies only when the key is absent; a present key is cast straight to T, so a
    /// stored JSON null comes back as null for reference types rather than as defaultValue.
    /// </summary>
    private T GetDictVal<T>(Dictionary<string, object> source, string key, T defaultValue)
    {
        if (!source.ContainsKey(key))
        {
            return defaultValue;
        }

        return (T)source[key];
    }

}
