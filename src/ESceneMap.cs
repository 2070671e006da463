/*
 * Lazily loads one shared ESceneMap asset through RData from a fixed identifier and caches it;
 * GetValue returns the RData mapped to a scene.
 */
using BelmeZa;

public class ESceneMap : EnumMapper<EScene, BelmeZa.RData>
{
    private static ESceneMap m_Mapper = null;

    public static ESceneMap Value
    {
        get
        {
            if (m_Mapper == null)
            {
                m_Mapper = new BelmeZa.RData("4cb8749c222be994db6a6fd806735b90").target as ESceneMap;
            }
            return m_Mapper;
        }
    }

    public static BelmeZa.RData GetValue(EScene aKey)
    {
        return ESceneMap.Value[aKey];
    }
}
