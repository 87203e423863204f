/*
 * Wraps the Facebook SDK for login, logout, profile lookup, currency conversion and link sharing
 * behind static calls on a single persistent instance. Initialize starts FB.Init, and HandleInit
 * reports an existing session as a successful login. A successful login result triggers three
 * asynchronous Graph calls once per login: first name, user id and currency. The currency reply
 * overwrites the exchange fields, and HandleCurrenciesRequest answers store requests with whatever
 * those fields hold at the time, including the defaults before any reply arrives.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using PlayFab;
using PlayFab.Json;

public class FacebookController : MonoBehaviour
{
    private static FacebookController s_instance = null;
    /// <summary>
    /// Guards the post-login Graph calls so they run once per login; InternalLogout clears it.
    /// </summary>
    private bool m_nameGot = false;
    private string m_userId;
    /// <summary>
    /// Defaults used until the currency reply arrives: offset 100, both exchange rates 1, and
    /// currency "USD".
    /// </summary>
    private int m_currencyOffset = 100;
    private float m_usdExchange = 1;
    private float m_usdInverseExchange = 1;
    private string m_userCurrency = "USD";
    private string m_userName = string.Empty;

    public static bool Exists()
    {
        return s_instance != null;
    }

    public static bool LoggedIn
    {
        get { return FB.IsLoggedIn; }
    }

    public static string UserName
    {
        get 
        {
            if (s_instance == null) return string.Empty;

            return s_instance.m_userName;
        }
    }

    public static bool NameGot
    {
        get 
        {
            if (s_instance == null) return false;

            return s_instance.m_nameGot;
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        s_instance = this;
        EventManager.Store.StoreCurrenciesRequest += HandleCurrenciesRequest;
    }

    /// <summary>
    /// Does nothing if the component has not run Awake yet, so FB.Init never starts in that case.
    /// </summary>
    public static void Initialize()
    {
        if (s_instance == null) return;

        FB.Init(s_instance.HandleInit);
    }

    void OnDestroy() 
    {
        s_instance = null;
        EventManager.Store.StoreCurrenciesRequest -= HandleCurrenciesRequest;
    }

    private void HandleInit()
    {
        EventManager.Facebook.OnFacebookInitialized();
        // An already-active session at init is reported as an authenticated result, just as a
        // fresh login would be.
        if (FB.IsLoggedIn)
        {            
            EventManager.Facebook.OnFacebookAuthenticationResult(true, true);
        }
    }

    private void InternalLogin()
    {
        DebugTool.Log("FB " + FB.IsInitialized + " " + FB.IsLoggedIn);
        // Only starts a login when the SDK is ready and no user is logged in. The progress popup
        // shown here is hidden in HandleLoginResult.
        if (FB.IsInitialized && !FB.IsLoggedIn)
        {
            AdPop.Show("Logging into Facebook");
            FB.LogInWithReadPermissions(new List<string> { "public_profile", "email","user_friends"}, HandleLoginResult);
        }
    }

    private void InternalLoginPublish()
    {
        if (FB.IsInitialized)
        {
            AdPop.Show("Logging into Facebook");
            FB.LogInWithPublishPermissions(new List<string>() { "publish_actions" });
        }
    }

    private void InternalLogout()
    {
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            FB.LogOut();
            m_nameGot = false;
            EventManager.Facebook.OnFacebookAuthenticationResult(false, true);
        }
    }

    protected void HandleLoginResult(IResult result)
    {
        // The popup is hidden first, so it closes on every outcome, including a null result.
        AdPop.Hide();
        if (result == null)
        {
            return;
        }

        // An error shows an alert and raises no authentication event. A cancel reports failure
        // with the second flag false, unlike logout, which passes true.
        if (!string.IsNullOrEmpty(result.Error))
        {
            DebugTool.Log(result.Error);
            AlertPop.Hide();
            AlertPop.ShowAlert("facebookError", "Facebook error", result.Error);
        }
        else if (result.Cancelled)
        {
            EventManager.Facebook.OnFacebookAuthenticationResult(false, false);
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
            // Successful login            
            if(!m_nameGot)
            {
                // The flag is set before the calls are issued, so a repeated success callback
                // cannot start a second set of lookups.
                m_nameGot = true;
                FB.API("me?fields=first_name", HttpMethod.GET, UserCallBack);
                EventManager.Facebook.OnFacebookAuthenticationResult(true, true);
                FB.API("me?fields=id",HttpMethod.GET,UserIDCallBack);
                GetCurrencyConversion();
            }
        }
        else
        {            
        }
    }

    void UserIDCallBack(IResult result)
    {
        // A failed id lookup is reported through the name-result event as an empty name; a
        // successful one only stores the id.
        if (result.Error != null)
        {
            Debug.Log("USERIDCALLBACK - ERROR");
            EventManager.Facebook.OnFacebookNameResult(string.Empty);
        }
        else
        {
            IDictionary<string, object> resultDictionary = result.ResultDictionary;

            if (resultDictionary.ContainsKey("id"))
            {
                m_userId = resultDictionary["id"].ToString();
            }
            else
            {
                EventManager.Facebook.OnFacebookNameResult(string.Empty);
            }
        }
    }
    
    void UserCallBack(IResult result)
    {
        if (result.Error != null)
        {
            EventManager.Facebook.OnFacebookNameResult(string.Empty);
        }
        else
        {
            IDictionary<string, object> resultDictionary = result.ResultDictionary;

            // The name is stored for Post and reported; a reply without first_name reports an
            // empty string.
            if (resultDictionary.ContainsKey("first_name"))
            {
                string userName = resultDictionary["first_name"].ToString();
                m_userName = userName;
                EventManager.Facebook.OnFacebookNameResult(userName);
            }
            else
            {
                EventManager.Facebook.OnFacebookNameResult(string.Empty);
            }
        }
    }

	void GetCurrencyConversion()
	{
	    // The access token is added to the query string; this requires an active token, which
	    // holds after a successful login.
	    FB.API(
		"me?fields=currency&access_token=" + AccessToken.CurrentAccessToken.TokenString,
		HttpMethod.GET,
		HandleCurrencyResponse);
	}

    void HandleCurrenciesRequest()
    {
        EventManager.Store.OnStoreCurrenciesResponse(m_currencyOffset, m_usdExchange, m_usdInverseExchange, m_userCurrency);
    }

    void HandleCurrencyResponse(IResult result)
    {
        if(!string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("Couldn't get currency information! " + result.Error);
            return;
        }

        // The reply nests the currency fields under "currency", which RawCurrencyResponse mirrors.
        RawCurrencyResponse raw = JsonWrapper.DeserializeObject<RawCurrencyResponse>(result.RawResult);
        CurrencyResponse response = raw.currency;

        m_currencyOffset = response.currency_offset;
        m_usdExchange = response.usd_exchange;
        m_usdInverseExchange = response.usd_exchange_inverse;
        m_userCurrency = response.user_currency;
 
    }

    /// <summary>
    /// Field names match the JSON keys of the Graph reply exactly, because deserialisation maps
    /// them by name.
    /// </summary>
    [System.Serializable]
    public class RawCurrencyResponse
    {
        public CurrencyResponse currency;
        public string id;
    }

    [System.Serializable]
    public class CurrencyResponse
    {
        public int currency_offset;
        public float usd_exchange;        
        public float usd_exchange_inverse;
        public string user_currency;
    }

    public static void Login()
    {
        DebugTool.Log("FB login " + FB.IsInitialized + " " + FB.IsLoggedIn);
        if (s_instance != null)
        {
            s_instance.InternalLogin();
        }
    }

    public static void LoginPublish()
    {
        DebugTool.Log("FB publish login " + FB.IsInitialized + " " + FB.IsLoggedIn);
        if (s_instance != null)
        {
            s_instance.InternalLogin();
        }
    }

    public static void Logout()
    {
        DebugTool.Log("FB logout " + FB.IsInitialized + " " + FB.IsLoggedIn);
        if (s_instance != null)
        {
            s_instance.InternalLogout();
        }
    }

    public static void Post(string name, string caption, string description, string photoURL, string source)
    {
        if (s_instance == null)
            return;

        string packageName = "https://apps.facebook.com/virtualfishtycoon";
        // The user's first name is prefixed directly to the description, with no separator; it is
        // empty if the name lookup has not completed.
        FB.ShareLink(
                new System.Uri(packageName),
                name,
                s_instance.m_userName + description,
                null,
                s_instance.FacebookPostCallback
            );
        // The shared event is raised right after the share call starts, before the callback
        // reports success or failure.
        EventManager.Facebook.OnFacebookUserShared(source);
    }

    private void FacebookPostCallback(IResult result)
    {
        if (result.Error != null)
        {
            DebugTool.Log("FACEBOOK POST ERROR:" + result.Error);
            // An error whose text contains "200" or "403" triggers another login through
            // LoginPublish; other errors are only logged.
            if (result.Error.Contains("200") || result.Error.Contains("403") )
            {
                LoginPublish();
            }
        }
    }
}
