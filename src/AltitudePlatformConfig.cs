/*
 * Holds platform connection settings in a ScriptableObject asset that Instance loads from
 * Resources on first use and then caches. The server choice selects which Details block
 * ActiveDetails returns. The URL, username, password, client ID and client secret properties all
 * read through ActiveDetails, so changing server switches all five together. The redeem, telco
 * check and in-app subscription URLs and the last three string fields sit outside that switch.
 */
using UnityEngine;

public class AltitudePlatformConfig : ScriptableObject
{
    // singleton class
    private static AltitudePlatformConfig instance = null;
    public static AltitudePlatformConfig Instance
    {
        get
        {

            // The load runs only while the cache is null, so if no matching asset exists in a
            // Resources folder, each access tries again and returns null.
            if (null == instance)
            {
                instance = Resources.Load<AltitudePlatformConfig>("AltitudePlatformConfig");
            }

            return instance;
        }
    }


    #region config fields

    [System.Serializable]
    public class Details
    {
        public string altitudeURL;

        public string username;
        public string password;
        public string clientID;
        public string clientSecret;
    }

    public enum Server { Staging, Production };
    public Server server;


    // in seconds
    public float timeoutInSeconds;


    public Details stagingDetails;
    public Details productionDetails;

    public string redeemCodeUrl = "http://203.0.113.10/services/game/GameController";
    public string telcoCheckUrl = "http://203.0.113.11/services/app01/telcocheck/input";
    public string inAppSubUrl = "http://203.0.113.11/services/api/input.jsp";

    #endregion 

    public Details ActiveDetails
    {
        get {
            return server == Server.Staging ? stagingDetails : productionDetails;
        }
    }

    public string AltitudeURL
    {
        get { return ActiveDetails.altitudeURL; }
    }

    public string Username
    {
        get { return ActiveDetails.username; }
    }

    public string Password
    {
        get { return ActiveDetails.password; }
    }

    public string ClientID
    {
        get { return ActiveDetails.clientID; }
    }

    public string ClientSecret
    {
        get { return ActiveDetails.clientSecret; }
    }

    public string clientPromoCodeID = "YOUR_CLIENT_PROMO_CODE_ID";
    public string telcoCheckUsername = "YOUR_TELCO_CHECK_USERNAME";
    public string telcoCheckPassword = "YOUR_TELCO_CHECK_PASSWORD";
}
