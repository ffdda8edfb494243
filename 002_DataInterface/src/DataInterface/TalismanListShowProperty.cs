namespace DataInterface
{
    /// <summary>
    /// Singleton table over csv "talisman_list_show_property" (eTalismanListShowPropertyField, 7
    /// columns): GetData(typeId) gives the row, keys 1-6 holding the three shown property ids and
    /// their percent flags as raw strings, or null (logged) for a type id with no row.
    /// </summary>
    public class TalismanListShowProperty : IBaseData
    {
        private TalismanListShowProperty()
        {
            AlloweGetDataMethods(eGetDataTypes.NoKey, eGetDataTypes.OneKey);
            Load("talisman_list_show_property", (int)eTalismanListShowPropertyField.ColumnCount);
        }

        private static TalismanListShowProperty instance = null;
        public static TalismanListShowProperty Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TalismanListShowProperty();
                }

                return instance;
            }
        }
    }
}
