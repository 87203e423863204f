/*
 * Holds an ad network's id and a map of named arguments, with a copy constructor.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdNetworkSecretsDefinition
{
    public string id = string.Empty;
    public Dictionary<string, object> arguments = new Dictionary<string, object>();

    public AdNetworkSecretsDefinition(AdNetworkSecretsDefinition original)
    {
        if(original != null)
        {
            this.id = original.id;
            // This builds a new dictionary, so adding or removing keys on the copy leaves the
            // original's map intact; the values themselves are shared.
            this.arguments = new Dictionary<string, object>(original.arguments);
        }
    }

    public AdNetworkSecretsDefinition()
    {

    }
}
