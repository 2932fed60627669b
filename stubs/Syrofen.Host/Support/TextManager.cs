// Stand-in host: text lookup by key over the string resources registered with it.
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace Syrofen.Support.Support
{
    /// <summary>
    /// Finds a key in the registered resources, last registered first, and formats {0}... with
    /// the arguments. An unknown key returns the key.
    /// </summary>
    public class TextManager
    {
        private static readonly TextManager s_current = new TextManager();
        private readonly List<ResourceManager> m_resourceManagers = new List<ResourceManager>();

        private TextManager()
        {
            m_resourceManagers.Add(new ResourceManager("Syrofen.HostStrings", typeof(TextManager).Assembly));
        }

        public static TextManager Current
        {
            get { return s_current; }
        }

        /// <summary>
        /// The text in the host's English; the strings are English already.
        /// </summary>
        public static string Anglicize(string aText)
        {
            return aText;
        }

        public void AddResourceManager(ResourceManager aResourceManager)
        {
            if (!m_resourceManagers.Contains(aResourceManager))
            {
                m_resourceManagers.Insert(0, aResourceManager);
            }
        }

        public string this[string aKey, params object[] aArgs]
        {
            get
            {
                string text = null;
                foreach (ResourceManager resourceManager in m_resourceManagers)
                {
                    text = resourceManager.GetString(aKey, CultureInfo.InvariantCulture);
                    if (text != null)
                    {
                        break;
                    }
                }
                if (text == null)
                {
                    return aKey;
                }
                return aArgs == null || aArgs.Length == 0 ? text : string.Format(text, aArgs);
            }
        }
    }
}
