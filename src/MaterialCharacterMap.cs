/*
 * Gives one shared MaterialCharacterMap, loaded through RData from its path when first read and
 * cached in a static field; a null cast result makes the next read load again.
 */
using BelmeZa;

public class MaterialCharacterMap : EnumMapper<ECharacter, MaterialCharacter>
{
    private const string RDATA_PATH = "Maps/MaterialCharacterMap";

    private static MaterialCharacterMap m_Mapper = null;

    public static MaterialCharacterMap Value
    {
        get
        {
            if (m_Mapper == null)
            {
                m_Mapper = RData.FromPath(RDATA_PATH, typeof(MaterialCharacterMap)).target as MaterialCharacterMap;
            }
            return m_Mapper;
        }
    }
}
