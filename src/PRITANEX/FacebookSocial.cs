/*
 * Wraps the Facebook SDK for login, permission checks and posting to the user's feed or photos,
 * all through static methods that report back via callbacks. Each public entry point first checks
 * for the Windows standalone player. There it calls its callback at once with success and never
 * touches the SDK. The posting methods build their Graph request inside a closure and hand it to
 * EnsurePermission. That method logs in or asks again for publish_actions as needed, reads
 * me/permissions, parses the answer with HasPermission, and only then runs the closure. A missing
 * permission ends the chain with false and sends no request.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Facebook;

namespace PRITANEX
{
    /// <summary>
    /// Handles Facebook login and Facebook Graph API calls.
    /// </summary>
    public class FacebookSocial
    {
        /// <summary>
        /// Read http://developers.facebook.com/docs/reference/api/permissions/ for available permissions.
        /// </summary>
        public static string defaultPermissions = "user_friends";

        /// <summary>
        /// Every method that consults this treats the desktop build as logged in. On other
        /// platforms it returns the SDK's own login state, which Login also reads after its dialog
        /// closes.
        /// </summary>
        public static bool IsLoggedIn()
        {
            // on Windows standalone, just allow so we don't need to login every time
            if (Application.platform == RuntimePlatform.WindowsPlayer)
                return true;
            return FB.IsLoggedIn;
        }

        /// <summary>
        /// Instantiates the facebook SDK plugin.
        /// </summary>
        public static void Init(Action callback)
        {
            // skip on Windows standalone so we will not be asked to login every time.
            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                if (callback != null)
                    callback();
                return;
            }

            // The callback is passed to FB.Init, so code placed in it runs only after the SDK
            // reports that initialisation has finished.
            FB.Init(delegate ()
            {
                if (callback != null)
                    callback();
            });
        }

        /// <summary>
        /// Logs in the specified user using the default permissions.
        /// </summary>
        public static void Login(Action<bool> callback)
        {
            // skip on Windows standalone so we will not be asked to login every time.
            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                if (callback != null)
                    callback(true);
                return;
            }

            // The FBResult is ignored and success is judged by IsLoggedIn once the dialog closes,
            // so a cancelled or failed login yields false.
            FB.Login(defaultPermissions, delegate (FBResult result)
            {
                if (callback != null)
                    callback(IsLoggedIn());
            });
        }

        /// <summary>
        /// Posts a feed. Optional. Checks publish_actions permission.
        /// </summary>
        public static void PostFeed(string message, string description, FacebookConfig.FeedPost feedPost, Action<bool> callback)
        {
            // skip on Windows standalone so we don't actually post
            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                if (callback != null)
                    callback(true);
                return;
            }

            // Deferred until EnsurePermission has resolved. Without the permission, the callback
            // gets false and no Graph request is made.
            Action<bool> callAPI = delegate (bool hasPermission)
            {
                if (!hasPermission)
                {
                    if (callback != null)
                        callback(false);
                    return;
                }

                // A post counts as successful when the response has no error text; a null Error
                // and an empty Error both count.
                FacebookDelegate post = delegate (FBResult result)
                {
                    if (callback != null)
                        callback(result.Error == null || result.Error.Length == 0);
                };

                // The Graph feed fields come from the caller's message and description plus the
                // link, name, caption and picture of the FeedPost config entry.
                Dictionary<string, string> param = new Dictionary<string, string>() {
                { "message", message },
                { "link", feedPost.link },
                { "name", feedPost.name },
                { "caption", feedPost.caption },
                { "picture", feedPost.picture},
                { "description", description }
            };
                FB.API("me/feed", HttpMethod.POST, post, param);
            };

            // Starts the chain: a permission check, with a login if needed, then callAPI.
            EnsurePermission("publish_actions", callAPI);
        }

        /// <summary>
        /// Posts a photo. Optional. Checks publish_actions permission.
        /// </summary>
        public static void PostPhoto(byte[] imageData, string message, Action<bool> callback)
        {
            // skip on Windows standalone so we don't actually post
            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                if (callback != null)
                    callback(true);
                return;
            }

            Action<bool> callAPI = delegate (bool hasPermission)
            {
                if (!hasPermission)
                {
                    if (callback != null)
                        callback(false);
                    return;
                }

                // The image bytes go in a multipart field named image with a fixed file name, next
                // to the message text.
                WWWForm wwwForm = new WWWForm();
                wwwForm.AddBinaryData("image", imageData, "doll.png");
                wwwForm.AddField("message", message);

                FacebookDelegate post = delegate (FBResult result)
                {
                    if (callback != null)
                        callback(result.Error == null || result.Error.Length == 0);
                };

                // Uploads to the user's photos edge. The result is judged the same way as in
                // PostFeed.
                FB.API("me/photos", HttpMethod.POST, post, wwwForm);
            };

            EnsurePermission("publish_actions", callAPI);
        }

        /// <summary>
        /// Resolves to true only when me/permissions lists the requested permission as granted. It
        /// takes one of two paths depending on whether the user is already logged in.
        /// </summary>
        public static void EnsurePermission(string permission, Action<bool> callback)
        {   
            // skip on Windows standalone so we don't actually post
            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                if (callback != null)
                    callback(true);
                return;
            }

            // Logged in: the current permissions are read first. Only if the permission is absent
            // is it requested through a new login, after which the permissions are read again to
            // see whether the user granted it.
            if (IsLoggedIn())
            {
                FacebookDelegate onPermissionAfterLogin = delegate (FBResult result)
                {
                    if (callback != null)
                        callback(HasPermission(result, permission));
                };

                FacebookDelegate onLogin = delegate (FBResult result)
                {
                    FB.API("me/permissions", HttpMethod.GET, onPermissionAfterLogin);
                };

                FacebookDelegate onPermission = delegate (FBResult result)
                {
                    if (HasPermission(result, permission))
                    {
                        if (callback != null)
                            callback(true);
                    }
                    else
                    {
                        // Asks only for the missing permission. onLogin ignores the login result
                        // and re-reads permissions, so a declined request ends in false.
                        FB.Login(permission, onLogin);
                    }
                };

                FB.API("me/permissions", HttpMethod.GET, onPermission);
            }
            else
            {
                // Not logged in: a single login asks for the default permissions and the target
                // together, so one dialog covers both.
                FacebookDelegate onPermission = delegate (FBResult result)
                {
                    if (callback != null)
                        callback(HasPermission(result, permission));
                };

                FacebookDelegate onLogin = delegate (FBResult result)
                {
                    // If the user is still logged out after the login, the callback gets false
                    // without querying permissions.
                    if (!IsLoggedIn())
                    {
                        if (callback != null)
                            callback(false);
                    }
                    else
                    {
                        FB.API("me/permissions", HttpMethod.GET, onPermission);
                    }
                };

                FB.Login(defaultPermissions + "," + permission, onLogin);
            }
        }

        /// <summary>
        /// Looks for a data row whose permission equals the one passed in and whose status is granted.
        /// </summary>
        private static bool HasPermission(FBResult fbResult, string targetName)
        {
            // Any error on the permissions request counts as not granted.
            string error = fbResult.Error;

            if (error != null && error.Length > 0)
                return false;

            // Expects a JSON object whose data array holds rows such as
            // {"permission":"publish_actions","status":"granted"}. A row that is not an object, or
            // lacks either key, is skipped.
            Dictionary<string, object> json = Facebook.MiniJSON.Json.Deserialize(fbResult.Text) as Dictionary<string, object>;
            string KEY_DATA = "data";

            if (json == null || !json.ContainsKey(KEY_DATA))
                return false;

            string KEY_PERMISSION = "permission";
            string KEY_STATUS = "status";
            string valGRANTED = "granted";

            List<object> permissions = json[KEY_DATA] as List<object>;

            foreach (var p in permissions)
            {
                Dictionary<string, object> row = p as Dictionary<string, object>;
                if (row == null || !row.ContainsKey(KEY_PERMISSION) || !row.ContainsKey(KEY_STATUS))
                    continue;

                string permissionName = row[KEY_PERMISSION] as string;
                string status = row[KEY_STATUS] as string;

                // The comparison is case-sensitive. A non-string value becomes null through as,
                // and Equals(null) is false, so such rows never match.
                if (targetName.Equals(permissionName) && valGRANTED.Equals(status))
                    return true;
            }
            return false;
        }
    }
}
