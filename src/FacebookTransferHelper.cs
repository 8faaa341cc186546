/*
 * Links the player's Facebook account: it initializes the Facebook SDK, checks or starts a login,
 * optionally refreshes the profile through the Graph API, stores the profile fields in
 * SessionData, and reports one bool outcome through a stored callback. LoginCheck and
 * LoginCheckWithSendApi record the popup flag and callback, then CallFBInit either waits for SDK
 * initialization or goes straight to FBLoggedInCheck. ButtonFacebookLogin starts an interactive
 * login that ends in the same profile fetch. The static helpers save the stored fields, copy them
 * into a request dictionary, or delete them. The callback and flag are instance fields, so a new
 * call on the same instance replaces the callback of any request still pending.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using Facebook.MiniJSON;

/// <summary>
/// Facebook transfer helper.
/// </summary>
public class FacebookTransferHelper
{
    // API
    public const string ApiGetFields = "/me?fields=id,email,name,first_name,last_name,age_range,link,gender,locale,picture,timezone,updated_time";

    /// <summary>
    /// Only FbStatusRegistComplete is written here. It is stored under FACEBOOK_LOGIN_STATE after a
    /// successful profile fetch and sent by AddFacebookInfo as login_state.
    /// </summary>
    public const int FbStatusRegistError = 0;
    public const int FbStatusRegistComplete = 1;
    public const int FbStatusRegistAlready = 2;
    public const int FbStatusRegistOtherError = 3;

    // 呼び出し先のCallback
    private Action<bool> CallbackAction;
    // 呼び出し元のメッセージ出力フラグ
    private bool OutputMessage;

    /// <summary>
    /// Logins the check.
    /// </summary>
    public void LoginCheck(bool isOutput, Action<bool> callbackAction = null)
    {
        // OutputMessage gates only ErrorMsg popups. UnlinkedErrorMsg shows its popup whatever this
        // flag is.
        OutputMessage = isOutput;
        CallbackAction = callbackAction;
        // FB初期化
        CallFBInit(false);
    }

    /// <summary>
    /// Logins the check with send api.
    /// </summary>
    public void LoginCheckWithSendApi(bool isOutput, Action<bool> callbackAction = null)
    {
        OutputMessage = isOutput;
        CallbackAction = callbackAction;
        // FB初期化
        CallFBInit(true);
    }

    /// <summary>
    /// Calls the FB init.
    /// </summary>
    /// <param name="isSendApi">If set to <c>true</c> is send API.</param>
    private void CallFBInit(bool isSendApi)
    {
        // FB.Init's completion handler takes no arguments, so isSendApi is carried by the choice
        // of handler, OnInitComplete or OnInitCompleteWithSendApi.
        Debug.Log("Facebook : CallFBInit IsInitialized:  " + FB.IsInitialized);
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            if (isSendApi)
            {
                FB.Init(OnInitCompleteWithSendApi, OnHideUnity);
            }
            else
            {
                FB.Init(OnInitComplete, OnHideUnity);
            }
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
            // When the SDK is already initialized the check runs at once, so the callback can fire
            // before LoginCheck returns.
            FBLoggedInCheck(isSendApi);
        }
    }

    /// <summary>
    /// Raises the init complete event.
    /// </summary>
    private void OnInitComplete()
    {
        // The init handler is re-checked here because reaching it does not by itself mean
        // initialization succeeded.
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
            Debug.Log("Facebook : OnInitComplete:Initialized  ");
            FBLoggedInCheck(false);
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
            // An init failure is reported as false without any popup.
            CallbackAction(false);
        }
    }

    /// <summary>
    /// Raises the init complete with send API event.
    /// </summary>
    private void OnInitCompleteWithSendApi()
    {
        // Same flow as OnInitComplete, except that it continues with a Graph API profile refresh.
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
            Debug.Log("Facebook : OnInitComplete:Initialized  ");
            FBLoggedInCheck(true);
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
            CallbackAction(false);
        }
    }

    /// <summary>
    /// FBs the logged in check.s
    /// </summary>
    public void FBLoggedInCheck(bool isSendApi)
    {
        Debug.Log("Facebook : FBLoggedInCheck:  " + FB.IsLoggedIn);
        if (FB.IsLoggedIn)
        {
            // An SDK login alone is not treated as linked. A stored FACEBOOK_ID that is neither
            // empty nor "0" is also required.
            string facebookId = SessionData.Get<string>(SessionDataKey.FACEBOOK_ID);
            if (!string.IsNullOrEmpty(facebookId) && facebookId != "0")
            {
                if (isSendApi)
                {
                    // Reflesh profile
                    FB.API(ApiGetFields, HttpMethod.GET, FetchProfileCallback);
                }
                else
                {
                    // Without the send-API flag, success is reported from the stored data without
                    // contacting the Graph API.
                    CallbackAction(true);
                }
            }
            else
            {
                // FacebookIdが取れない場合は未連携になる
                Debug.Log("Facebook : FBLoggedInCheck:FacebookId is null:  ");
                // The SDK session is logged out so that it agrees with the missing ID before false
                // is reported.
                FB.LogOut();
                CallbackAction(false);
            }
        }
        else
        {
            CallbackAction(false);
        }
    }

    /// <summary>
    /// Fetches the profile callback.
    /// </summary>
    /// <param name="result">Result.</param>
    private void FetchProfileCallback(IGraphResult result)
    {
        // Success needs no error, no cancellation, and a login that is still active when the
        // asynchronous request returns.
        if (string.IsNullOrEmpty(result.Error)
            && !result.Cancelled
            && FB.IsLoggedIn)
        {
            // MiniJSON yields a Dictionary only for a JSON object, so an array or malformed text
            // becomes null through the as cast.
            var dict = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
            if (dict != null)
            {
                // The fields are saved before the login state is marked complete, and the callback
                // runs last, so callers see the full data.
                SaveFacebookInfo(dict);
                // Save login state to sigth transfer completion.
                SessionData.Set<int>(SessionDataKey.FACEBOOK_LOGIN_STATE, FbStatusRegistComplete);
                CallbackAction(true);
            }
            else
            {
                Debug.Log("Facebook : FetchProfileCallback:result is null:  ");
                // This popup appears only if OutputMessage is set.
                ErrorMsg(Message.TransferFbError2Message);
                CallbackAction(false);
            }

        }
        else
        {
            Debug.Log("Facebook : FetchProfileCallback:result is Error:  ");
            // On a Graph error the popup is shown unconditionally, and FbLogout wipes every saved
            // Facebook key before false is reported.
            UnlinkedErrorMsg(Message.TransferFbError3Message);
            FbLogout();
            CallbackAction(false);
        }
    }

    /// <summary>
    /// Raises the hide unity event.
    /// </summary>
    /// <param name="isGameShown">If set to <c>true</c> is game shown.</param>
    private void OnHideUnity(bool isGameShown)
    {
    }

    /// <summary>
    /// Buttons the facebook login.
    /// </summary>
    public void ButtonFacebookLogin(Action<bool> callbackAction = null)
    {
        OutputMessage = true;
        CallbackAction = callbackAction;
        // OutputMessage is forced on, so failures from an interactive login always show popups.
        // The result arrives in AuthCallback.
        var permissions = new List<string>() { "public_profile", "email" };
        FB.LogInWithReadPermissions(permissions, AuthCallback);
    }

    /// <summary>
    /// Raises the auth callback.
    /// </summary>
    private void AuthCallback(ILoginResult result)
    {
        // Success is judged by FB.IsLoggedIn rather than by fields of the login result.
        if (FB.IsLoggedIn)
        {
            Debug.Log("Facebook : AuthCallback:login true ");
            //PermissionをログにUserIdの表示とpermissionsの一覧を表示させる
            var token = AccessToken.CurrentAccessToken;
            Debug.Log(token.UserId);
            foreach (var perm in token.Permissions)
            {
                Debug.Log(perm);
            }
            // Reflesh profile
            FB.API(ApiGetFields, HttpMethod.GET, FetchProfileCallback);
        }
        else
        {
            Debug.Log("Facebook : AuthCallback:login false ");
            // The callback runs before the error popup is shown.
            CallbackAction(false);
            ErrorMsg(Message.TransferFbError2Message);
        }
    }

    /// <summary>
    /// Saves the facebook info.
    /// </summary>
    /// <param name="dict">Dict.</param>
    public static void SaveFacebookInfo(Dictionary<string, object> dict)
    {
        // Any exception stops the remaining fields and is only logged, so fields saved earlier
        // stay. A key that is absent from the response leaves the previous stored value untouched.
        try
        {
            //ID
            if (dict.ContainsKey("id"))
            {
                SessionData.Set<string>(SessionDataKey.FACEBOOK_ID, dict["id"].ToString());
            }
            //EMAIL
            if (dict.ContainsKey("email"))
            {
                SessionData.Set<string>(SessionDataKey.FACEBOOK_EMAIL, dict["email"].ToString());
            }
            //NAME
            if (dict.ContainsKey("name"))
            {
                SessionData.Set<string>(SessionDataKey.FACEBOOK_NAME, dict["name"].ToString());
            }
            //FIRST_NAME
            if (dict.ContainsKey("first_name"))
            {
                SessionData.Set<string>(SessionDataKey.FACEBOOK_FIRST_NAME, dict["first_name"].ToString());
            }
            //LAST_NAME
            if (dict.ContainsKey("last_name"))
            {
                SessionData.Set<string>(SessionDataKey.FACEBOOK_LAST_NAME, dict["last_name"].ToString());
            }
            //AGE_RANGE
            if (dict.ContainsKey("age_range"))
            {
                // age_range is a nested object, and min and max are stored independently:
                // {"min":21} sets only FACEBOOK_MIN_AGE.
                var age = dict["age_range"] as Dictionary<string, object>;
                if (age != null && age.ContainsKey("max"))
                {
                    SessionData.Set<int>(SessionDataKey.FACEBOOK_MAX_AGE, Convert.ToInt32(age["max"]));
                }
                if (age != null && age.ContainsKey("min"))
                {
                    SessionData.Set<int>(SessionDataKey.FACEBOOK_MIN_AGE, Convert.ToInt32(age["min"]));
                }
            }
            //LINK
            if (dict.ContainsKey("link"))
            {
                SessionData.Set<string>(SessionDataKey.FACEBOOK_LINK, dict["link"].ToString());
            }
            //GENDER
            if (dict.ContainsKey("gender"))
            {
                // The gender text is mapped to an int: "male" becomes 1, "female" becomes 2, and
                // any other string becomes 0.
                string gender = dict["gender"].ToString();
                if (gender == "male")
                {
                    SessionData.Set<int>(SessionDataKey.FACEBOOK_GENDER, 1);
                }
                else if (gender == "female")
                {
                    SessionData.Set<int>(SessionDataKey.FACEBOOK_GENDER, 2);
                }
                else
                {
                    SessionData.Set<int>(SessionDataKey.FACEBOOK_GENDER, 0);
                }
            }
            //LOCALE
            if (dict.ContainsKey("locale"))
            {
                SessionData.Set<string>(SessionDataKey.FACEBOOK_LOCALE, dict["locale"].ToString());
            }
            //PICTURE
            if (dict.ContainsKey("picture"))
            {
                // The URL sits two levels down, at picture.data.url. Each level is checked, so a
                // missing level skips the field without throwing.
                var picObj = dict["picture"] as Dictionary<string, object>;
                if (picObj != null && picObj.ContainsKey("data"))
                {
                    var picData = picObj["data"] as Dictionary<string, object>;
                    if (picData != null && picData.ContainsKey("url"))
                    {
                        SessionData.Set<string>(SessionDataKey.FACEBOOK_PICTURE, picData["url"].ToString());
                    }
                }
            }
            //TIMEZONE
            if (dict.ContainsKey("timezone"))
            {
                // If timezone arrives as a double such as 5.5, Convert.ToInt32 rounds it to the
                // nearest even integer, giving 6.
                SessionData.Set<int>(SessionDataKey.FACEBOOK_TIMEZONE, Convert.ToInt32(dict["timezone"]));
            }
            //UPDATED_TIME
            if (dict.ContainsKey("updated_time"))
            {
                SessionData.Set<string>(SessionDataKey.FACEBOOK_UPDATED_TIME, dict["updated_time"].ToString());
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.StackTrace);
        }
    }

    /// <summary>
    /// Fbs the logout.
    /// </summary>
    public void FbLogout()
    {
        // The SDK logout happens only when logged in, but the session keys are cleared in every
        // case.
        if (FB.IsLoggedIn)
        {
            FB.LogOut();
        }
        ClearFacebookSession();
    }

    /// <summary>
    /// Errors the message.
    /// </summary>
    /// <param name="msg">Message.</param>
    private void ErrorMsg(string msg)
    {
        // Popups from the check flows appear only when the caller asked for messages.
        if (OutputMessage)
        {
            CommonPopupManager.ShowSmallPopupMessage(msg,null,20,null,false,false,"[0e1438]");
        }
    }

    /// <summary>
    /// Errors the message.
    /// </summary>
    /// <param name="msg">Message.</param>
    private void UnlinkedErrorMsg(string msg)
    {
        CommonPopupManager.ShowSmallPopupMessage(msg,null,20,null,false,false,"[0e1438]");
    }

    /// <summary>
    /// Addfs the facebook info.
    /// </summary>
    /// <returns>The facebook info.</returns>
    /// <param name="baseParam">Base param.</param>
    public static Dictionary<string, object> AddFacebookInfo(Dictionary<string, object> baseParam = null)
    {
        // Without a dictionary a new one is created. Otherwise the caller's dictionary is filled
        // in place and returned.
        if (baseParam == null)
        {
            baseParam = new Dictionary<string, object>();
        }
        // Dictionary.Add throws ArgumentException if baseParam already holds any of these keys.
        baseParam.Add("facebook_id", SessionData.Get<string>(SessionDataKey.FACEBOOK_ID));
        baseParam.Add("login_state", SessionData.Get<int>(SessionDataKey.FACEBOOK_LOGIN_STATE));
        baseParam.Add("email", SessionData.Get<string>(SessionDataKey.FACEBOOK_EMAIL));
        baseParam.Add("name", SessionData.Get<string>(SessionDataKey.FACEBOOK_NAME));
        baseParam.Add("first_name", SessionData.Get<string>(SessionDataKey.FACEBOOK_FIRST_NAME));
        baseParam.Add("last_name", SessionData.Get<string>(SessionDataKey.FACEBOOK_LAST_NAME));
        baseParam.Add("max_age", SessionData.Get<int>(SessionDataKey.FACEBOOK_MAX_AGE));
        baseParam.Add("min_age", SessionData.Get<int>(SessionDataKey.FACEBOOK_MIN_AGE));
        baseParam.Add("link", SessionData.Get<string>(SessionDataKey.FACEBOOK_LINK));
        baseParam.Add("gender", SessionData.Get<int>(SessionDataKey.FACEBOOK_GENDER));
        baseParam.Add("locale", SessionData.Get<string>(SessionDataKey.FACEBOOK_LOCALE));
        baseParam.Add("picture", SessionData.Get<string>(SessionDataKey.FACEBOOK_PICTURE));
        baseParam.Add("timezone", SessionData.Get<int>(SessionDataKey.FACEBOOK_TIMEZONE));
        baseParam.Add("updated_time", SessionData.Get<string>(SessionDataKey.FACEBOOK_UPDATED_TIME));
        return baseParam;
    }

    /// <summary>
    /// Clears the facebook session.
    /// </summary>
    public static void ClearFacebookSession()
    {
        // Deletes every key SaveFacebookInfo writes, plus the login state, including FACEBOOK_ID,
        // which FBLoggedInCheck tests.
        SessionData.Delete(SessionDataKey.FACEBOOK_ID);
        SessionData.Delete(SessionDataKey.FACEBOOK_EMAIL);
        SessionData.Delete(SessionDataKey.FACEBOOK_NAME);
        SessionData.Delete(SessionDataKey.FACEBOOK_FIRST_NAME);
        SessionData.Delete(SessionDataKey.FACEBOOK_LAST_NAME);
        SessionData.Delete(SessionDataKey.FACEBOOK_MAX_AGE);
        SessionData.Delete(SessionDataKey.FACEBOOK_MIN_AGE);
        SessionData.Delete(SessionDataKey.FACEBOOK_LINK);
        SessionData.Delete(SessionDataKey.FACEBOOK_GENDER);
        SessionData.Delete(SessionDataKey.FACEBOOK_LOCALE);
        SessionData.Delete(SessionDataKey.FACEBOOK_PICTURE);
        SessionData.Delete(SessionDataKey.FACEBOOK_TIMEZONE);
        SessionData.Delete(SessionDataKey.FACEBOOK_UPDATED_TIME);
        SessionData.Delete(SessionDataKey.FACEBOOK_LOGIN_STATE);
    }
}
