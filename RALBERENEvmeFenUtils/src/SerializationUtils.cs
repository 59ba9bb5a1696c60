/*
 * Generic helpers that turn an ObjectType instance into XML or JSON text or files and back, using
 * XmlSerializer for XML and Json.NET's JsonSerializer for JSON. Text passed through memory streams
 * is encoded and decoded as UTF-8, and each call builds a new serializer.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.IO;
using System.Text;

namespace RALBEREN.EvmeFen.Utils
{
	public class SerializationUtils<ObjectType>
	{
		public static string ToXml( ObjectType instance )
		{
			MemoryStream memStream		= new MemoryStream();

			XmlSerializer serializer	= new XmlSerializer( typeof( ObjectType ) );
			serializer.Serialize( memStream, instance );

			// GetBuffer returns the whole internal buffer, which can be longer than the data, so
			// only Length bytes are decoded.
			return Encoding.UTF8.GetString( memStream.GetBuffer(), 0, (int)memStream.Length );
		}

		public static string ToJSON( ObjectType instance )
		{
			StringWriter output = new StringWriter();
			JsonSerializer serializer = new JsonSerializer();
			serializer.Serialize( output, instance );
			return output.ToString();
		}

		public static void ToXmlFile( ObjectType instance, string filePath )
		{
			// This StreamWriter constructor creates or overwrites the file and writes UTF-8.
			StreamWriter output = new StreamWriter( filePath );

			XmlSerializer serializer = new XmlSerializer( typeof( ObjectType ) );
			serializer.Serialize( output, instance );

			output.Close();
		}

		public static void ToJSONFile( ObjectType instance, string filePath )
		{
			// The using block flushes and closes the file even if serialization throws.
			using (StreamWriter output = new StreamWriter( filePath ))
			{
				JsonSerializer serializer = new JsonSerializer();
				serializer.Serialize( output, instance );
			}
		}

		public static ObjectType FromXml( string xml )
		{
			MemoryStream memStream		= new MemoryStream( Encoding.UTF8.GetBytes( xml ) );

			XmlSerializer serializer	= new XmlSerializer( typeof( ObjectType ) );
			// Deserialize throws InvalidOperationException when the text is not valid XML for
			// ObjectType.
			return (ObjectType)serializer.Deserialize( memStream );
		}

		public static ObjectType FromJSON( string json )
		{
			JsonReader reader = new JsonTextReader( new StreamReader( new MemoryStream( Encoding.UTF8.GetBytes( json ) ) ) );
			JsonSerializer serializer = new JsonSerializer();
			return serializer.Deserialize<ObjectType>( reader );
		}

		public static ObjectType FromXmlFile( string filePath )
		{
			// A missing file yields default(ObjectType), which is null for reference types,
			// instead of an exception; FromJSONFile has no such check, so there StreamReader
			// throws.
			if (!File.Exists( filePath ))
			{
				return default(ObjectType);
			}

			StreamReader input = new StreamReader( filePath );

			XmlSerializer serializer = new XmlSerializer( typeof( ObjectType ) );
			ObjectType instance = (ObjectType)serializer.Deserialize( input );

			input.Close();

			return instance;
		}

		public static ObjectType FromJSONFile( string filePath )
		{
			using (StreamReader input = new StreamReader( filePath ))
			{
				JsonReader reader = new JsonTextReader( input );
				JsonSerializer serializer = new JsonSerializer();
				return serializer.Deserialize<ObjectType>( reader );
			}
		}
	}
}
