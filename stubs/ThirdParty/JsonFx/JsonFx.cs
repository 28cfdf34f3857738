// Stands in for JsonFx.Json (JsonReader, JsonWriter), handing on to Newtonsoft.Json with JsonFx's shapes for untyped values.
using System;
using System.Collections.Generic;
using NJ = Newtonsoft.Json;

namespace JsonFx.Json
{
	public class JsonReader
	{
		// Typed members are filled by name from public fields and properties. Where the type says object,
		// a JSON object becomes Dictionary<string, object>, an array object[], an integer int (long when
		// it does not fit) and any other number double.
		public static T Deserialize<T>(string value)
		{
			if (string.IsNullOrEmpty(value))
				return default(T);
			return NJ.JsonConvert.DeserializeObject<T>(value, JsonFxShapes.Settings);
		}
	}

	public class JsonWriter
	{
		public static string Serialize(object data)
		{
			return NJ.JsonConvert.SerializeObject(data, JsonFxShapes.Settings);
		}
	}

	internal sealed class JsonFxShapes : NJ.JsonConverter
	{
		public static readonly NJ.JsonSerializerSettings Settings = new NJ.JsonSerializerSettings
		{
			Converters = new List<NJ.JsonConverter> { new JsonFxShapes() },
			DateParseHandling = NJ.DateParseHandling.None,
			ObjectCreationHandling = NJ.ObjectCreationHandling.Replace,
			Formatting = NJ.Formatting.None
		};

		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(object);
		}

		public override bool CanWrite
		{
			get { return false; }
		}

		public override void WriteJson(NJ.JsonWriter writer, object value, NJ.JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}

		public override object ReadJson(NJ.JsonReader reader, Type objectType, object existingValue, NJ.JsonSerializer serializer)
		{
			return Read(reader);
		}

		static object Read(NJ.JsonReader reader)
		{
			while (reader.TokenType == NJ.JsonToken.Comment)
				reader.Read();
			switch (reader.TokenType)
			{
				case NJ.JsonToken.StartObject:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					while (reader.Read() && reader.TokenType != NJ.JsonToken.EndObject)
					{
						if (reader.TokenType == NJ.JsonToken.Comment)
							continue;
						string key = (string)reader.Value;
						reader.Read();
						dict[key] = Read(reader);
					}
					return dict;
				case NJ.JsonToken.StartArray:
					List<object> list = new List<object>();
					while (reader.Read() && reader.TokenType != NJ.JsonToken.EndArray)
					{
						if (reader.TokenType != NJ.JsonToken.Comment)
							list.Add(Read(reader));
					}
					return list.ToArray();
				case NJ.JsonToken.Integer:
					if (reader.Value is long)
					{
						long l = (long)reader.Value;
						if (l >= int.MinValue && l <= int.MaxValue)
							return (int)l;
						return l;
					}
					return Convert.ToDouble(reader.Value);
				case NJ.JsonToken.Float:
					return Convert.ToDouble(reader.Value);
				case NJ.JsonToken.Null:
				case NJ.JsonToken.Undefined:
					return null;
				default:
					return reader.Value;
			}
		}
	}
}
