using System;
using System.Collections.Generic;

/// <summary>
/// One ad network, as listed in AdNetworkDefinitions (JSON). VeltaliaAdSystem adds the component
/// named by className; the campaigns whose "network" is this id are played through it.
/// </summary>
[Serializable]
public class AdNetworkDefinition
{
    /// <summary>
    /// Also picks the AdNetworkSecretsDefinition with the same id.
    /// </summary>
    public string id = string.Empty;
    /// <summary>
    /// The network's name in the ads' extra data ("network").
    /// </summary>
    public string name = string.Empty;
    /// <summary>
    /// A VeltaliaBaseAdNetwork subclass, e.g. "SuperSonicAdNetwork".
    /// </summary>
    public string className = string.Empty;
    public Dictionary<string, object> extra_params = new Dictionary<string, object>();
}
