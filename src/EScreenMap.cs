/*
 * Maps each screen to its resource data and layer, loaded from the resource map on the first read
 * of Value; GetValue looks a screen up in it.
 */
using BelmeZa;

public class EScreenMap : EnumMapper<EScreen, RDataAndLayer>
{
    private const string RDATA_PATH = "Maps/EScreenMap";

    private static EScreenMap m_Mapper = null;

    public static EScreenMap Value
    {
        get
        {
            if (m_Mapper == null)
            {
                // A failed load or cast leaves null, so the next read loads again.
                m_Mapper = RData.FromPath(RDATA_PATH, typeof(EScreenMap)).target as EScreenMap;
            }
            return m_Mapper;
        }
    }

    public static RDataAndLayer GetValue(EScreen aKey)
    {
        return Value[aKey];
    }
}
