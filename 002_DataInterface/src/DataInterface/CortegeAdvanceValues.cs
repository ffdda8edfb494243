namespace DataInterface
{
    /// <summary>
    /// Singleton table over csv "cortege_advance_values" (eCortegeAdvanceValuesField, 12 columns),
    /// loaded with LoadEx: GetDataEx(cortegeId, advanceLevel, column) gives the raw column string,
    /// or null (logged) for a hero or level with no row.
    /// </summary>
    public class CortegeAdvanceValues : IBaseData
    {
        private CortegeAdvanceValues()
        {
            AlloweGetDataMethods(eGetDataTypes.ExNoKey, eGetDataTypes.ExOneKey);
            LoadEx("cortege_advance_values", (int)eCortegeAdvanceValuesField.ColumnCount);
        }

        private static CortegeAdvanceValues instance = null;
        public static CortegeAdvanceValues Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CortegeAdvanceValues();
                }

                return instance;
            }
        }
    }
}
