/*
 * Converts objects to and from byte arrays with BinaryFormatter. A null object yields null, and
 * ByteArrayToObject rewinds the stream before deserializing and casting to T.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class ByteConverter
{
	public static byte[] ObjectToByteArray( object obj )
	{
		if ( obj == null )
			return null;

		var bf = new BinaryFormatter();
		MemoryStream ms = new MemoryStream();
		bf.Serialize(ms, obj);

		return ms.ToArray();
	}

	public static T ByteArrayToObject<T>( byte[] arrBytes )
	{
		var memStream = new MemoryStream();
		var binForm = new BinaryFormatter();
		memStream.Write( arrBytes, 0, arrBytes.Length );
		memStream.Seek( 0, SeekOrigin.Begin );
		T obj = (T) binForm.Deserialize( memStream );

		return obj;
	}
}
