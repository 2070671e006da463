/*
 * Static wrapper that converts objects to JSON text and back through the JsonFx writer and reader.
 */
using Pathfinding.Serialization.JsonFx;

public class JsonSerializer
{
    public static string Serialize( object aContent )
    {
        return JsonWriter.Serialize( aContent );
    }

    public static T Deserialize<T>( string aContent )
    {
        return JsonReader.Deserialize<T>( aContent );
    }
}
