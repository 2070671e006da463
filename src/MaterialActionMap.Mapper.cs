/*
 * Gives one shared MaterialActionMap, loaded through RData from its path on first access and kept
 * in a static field; if the cast yields null, the next access loads again.
 */
using BelmeZa;

public class MaterialActionMap : EnumMapper<ECharacter, MaterialAction>
{
    private const string RDATA_PATH = "Maps/MaterialActionMap";

    private static MaterialActionMap m_Mapper = null;

    public static MaterialActionMap Value
    {
        get
        {
            if (m_Mapper == null)
            {
                m_Mapper = RData.FromPath(RDATA_PATH, typeof(MaterialActionMap)).target as MaterialActionMap;
            }
            return m_Mapper;
        }
    }
}
