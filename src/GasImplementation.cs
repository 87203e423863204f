/*
 * Loads ad-network and ad-campaign JSON definitions after the PlayFab login completes, from
 * assigned text assets or from base_url, and hands both to VeltaliaAdSystem.Initialize. GetText
 * collects each download by id and initialises the ad system only when both texts are non-empty.
 * It then clears them and destroys its own object, so the whole sequence runs once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;

public class GasImplementation : MonoBehaviour
{
    string networks, campaigns;
    [SerializeField]
    TextAsset networkAsset = null;
    [SerializeField]
    bool m_dontFetchCampaign = false;
    [SerializeField]
    TextAsset campaignAsset = null;
    [SerializeField]
    string base_url = string.Empty;

    // Use this for initialization
    void Start ()
    {
        StartCoroutine(_waitToStart());
        DontDestroyOnLoad(gameObject);
    }
    
    IEnumerator _waitToStart ()
    {
        // Polls each frame until PlayFab reports a login, because Initialize needs the PlayFab id.
        while(!PlayFabClientPlugin.IsLoggedIn)
        {
            yield return null;
        }

        if (networkAsset != null)
        {
            GetText("networks", networkAsset.text, string.Empty);
        }
        else
        {
            // The random "t" query value makes each request URL different between runs.
            StartCoroutine(GetTextAtURL("networks", base_url + "/AdNetworkDefinitions.txt?t=" + Random.Range(int.MinValue, int.MaxValue).ToString(), GetText));
        }

        if(campaignAsset != null)
        {
            GetText("campaigns", campaignAsset.text, string.Empty);
        }
        else if (!m_dontFetchCampaign)
        {
            StartCoroutine(GetTextAtURL("campaigns", base_url + "/AdCampaignDefinitions.txt?t=" + Random.Range(int.MinValue, int.MaxValue).ToString(), GetText));
        }
        else
        {
            //Hack !!! Else campaigns won't be initialized if flag is set to true.
            GetText("campaigns", "[]",string.Empty);
        }
    }

    void GetText(string id, string text, string error)
    {
        if(!string.IsNullOrEmpty(error))
        {
            // On an error the id's text stays empty, so initialisation does not happen in this
            // run.
            AlertPop.ShowAlert("gasLoad", "Couldn't get asset!", error);
        }
        else
        {
            if(id == "networks")
            {
                networks = text;
            }
            if(id == "campaigns")
            {
                campaigns = text;
            }


            if (!string.IsNullOrEmpty(networks) && !string.IsNullOrEmpty(campaigns))
            {
                // One secrets entry, with id ADN001 and three platform app ids, is passed along
                // with the definitions.
                List<AdNetworkSecretsDefinition> secrets = new List<AdNetworkSecretsDefinition>();
                secrets.Add(new AdNetworkSecretsDefinition());
                secrets[0].id = "ADN001";
                secrets[0].arguments = new Dictionary<string, object>
                {
                    {"app_id_gp", "YOUR_APP_ID_GP" },
                    {"app_id_ios", "YOUR_APP_ID_IOS" },
                    {"app_id_amazon", "YOUR_APP_ID_AMAZON" }
                };

                VeltaliaAdSystem.Initialize(JsonConvert.DeserializeObject<List<AdNetworkDefinition>>(networks),
                    JsonConvert.DeserializeObject<List<AdCampaignDefinition>>(campaigns), secrets, "1.0", PlayFabClientPlugin.PFID, false, false);
                networks = string.Empty;
                campaigns = string.Empty;
                Destroy(gameObject);
            }
        }
    }

    IEnumerator GetTextAtURL(string id, string url, System.Action<string, string, string> getText)
    {
        WWW stream = new WWW(url);
        // Waits one frame at a time until the request completes, then reports either the error or
        // the body through the callback.
        while (!stream.isDone)
        {
            yield return null;
        }

        if(!string.IsNullOrEmpty(stream.error))
        {
            if (getText != null)
            {
                getText(id, string.Empty, stream.error);
            }
            yield break;
        }
        
        if (getText != null)
        {
            getText(id, stream.text, null);
        }
    }
}
