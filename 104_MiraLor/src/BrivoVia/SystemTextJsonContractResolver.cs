using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Stj = System.Text.Json.Serialization;

namespace MiraLor.BrivoVia
{
    /// <summary>
    /// The account service's data classes (OfficeSuite.BrivoVia.Data) give their wire names, ignores and
    /// enum converters as System.Text.Json attributes; this client reads and writes them with Json.NET, so
    /// Json.NET takes those names, ignores them as marked and hands the types with a converter to
    /// System.Text.Json.
    /// </summary>
    internal sealed class SystemTextJsonContractResolver : DefaultContractResolver
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new SystemTextJsonContractResolver() };

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);

            Stj.JsonPropertyNameAttribute name = member.GetCustomAttribute<Stj.JsonPropertyNameAttribute>();
            if (name != null)
            {
                property.PropertyName = name.Name;
            }

            Stj.JsonIgnoreAttribute ignore = member.GetCustomAttribute<Stj.JsonIgnoreAttribute>();
            if (ignore?.Condition == Stj.JsonIgnoreCondition.Always)
            {
                property.Ignored = true;
            }
            else if (ignore?.Condition == Stj.JsonIgnoreCondition.WhenWritingNull)
            {
                property.NullValueHandling = NullValueHandling.Ignore;
            }

            return property;
        }

        protected override JsonContract CreateContract(Type objectType)
        {
            JsonContract contract = base.CreateContract(objectType);

            if (objectType.IsDefined(typeof(Stj.JsonConverterAttribute), false))
            {
                contract.Converter = new SystemTextJsonConverter();
            }

            return contract;
        }

        private sealed class SystemTextJsonConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => true;

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) =>
                writer.WriteRawValue(System.Text.Json.JsonSerializer.Serialize(value, value.GetType()));

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) =>
                System.Text.Json.JsonSerializer.Deserialize(JToken.ReadFrom(reader).ToString(Formatting.None), objectType);
        }
    }
}
