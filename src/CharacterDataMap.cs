/*
 * Maps each character to its data, loaded from the resource map on the first read of Value and
 * then cached.
 */
using BelmeZa;

public class CharacterDataMap : EnumMapper<ECharacter, CharacterData>
{
    private const string RDATA_PATH = "Maps/CharacterDataMap";

    private static CharacterDataMap m_Mapper = null;

    public static CharacterDataMap Value
    {
        get
        {
            if (m_Mapper == null)
            {
                // If the load yields no CharacterDataMap, the cast gives null and the next read
                // tries again.
                m_Mapper = RData.FromPath(RDATA_PATH, typeof(CharacterDataMap)).target as CharacterDataMap;
            }
            return m_Mapper;
        }
    }
}
