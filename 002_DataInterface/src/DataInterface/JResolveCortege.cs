/*
 * Returns the spirit count for a rarity from recovery_cortege_config, keyed by the rarity's
 * decimal string; rarity 4 reads _data["4"].
 */
using Newtonsoft.Json.Linq;

namespace DataInterface
{
    public static class JResolveCortege
    {
        private static JObject _data { get { return JSONConfigManager.GetConfigData("recovery_cortege_config"); } }

        public static int GetSpirit(int rarity)
        {
            return (int)_data[rarity.ToString()];
        }
    }
}
