// Stand-in for the Swrve SDK's resource manager (SwrveUnity.ResourceManager): named resources of
// string attributes.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SwrveUnity.ResourceManager
{
    public class SwrveResourceManager
    {
        public Dictionary<string, SwrveResource> UserResources { get; private set; }

        public SwrveResourceManager()
        {
            UserResources = new Dictionary<string, SwrveResource>();
        }

        public void SetResources(Dictionary<string, SwrveResource> resources)
        {
            UserResources = resources;
        }

        /// <summary>The resource of that name, or null.</summary>
        public SwrveResource GetResource(string resourceId)
        {
            SwrveResource res;
            if (resourceId != null && UserResources.TryGetValue(resourceId, out res)) return res;
            return null;
        }
    }

    public class SwrveResource
    {
        public Dictionary<string, string> Attributes { get; private set; }

        public SwrveResource(Dictionary<string, string> attributes)
        {
            Attributes = attributes;
        }

        /// <summary>The attribute converted to T, or the default when missing or not convertible.</summary>
        public T GetAttribute<T>(string attributeName, T defaultValue)
        {
            string value;
            if (!Attributes.TryGetValue(attributeName, out value) || value == null) return defaultValue;
            try
            {
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
