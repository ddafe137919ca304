/*
 * Forwards client key, client ID, client version and server URL to the object from
 * ValtedorUtility.getInstance. The device and filter-configuration classes use that same accessor
 * to fetch their session token.
 */
namespace Valtedor
{
    public class ValtedorInit
    {
        ValtedorUtility valtedorUtility;
        
        public ValtedorInit()
        {
           valtedorUtility = ValtedorUtility.getInstance;
        }
        public void setClientKey(string key)
        {
            valtedorUtility.setClientKey(key);
        }

        public void setClientID(string id)
        {
            valtedorUtility.setClientID(id);
        }

        public void setClientVersion(string version)
        {
            valtedorUtility.setClientVersion(version);
        }

        public void setServerUrl(string url)
        {
            valtedorUtility.setUrl(url);
        }
    }
}
