/*
 * Reads an IPushNotification from a wrapper object that holds one property. The property's name
 * picks the concrete push type, and its value holds that type's fields. Read checks the wrapper
 * token by token, passes the inner object to JsonSerializer, then requires the wrapper to close.
 * Writing is not supported.
 */
using BelroDor.Models;
using System;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BelroDor.Json
{
    public class PushNotificationJsonConverter : JsonConverter<IPushNotification>
    {
        /// <summary>
        /// Read calls ConvertName on this, so the options passed to the constructor must carry a
        /// naming policy.
        /// </summary>
        public JsonNamingPolicy JsonNamingPolicy { get; }
        public JsonSerializerOptions JsonSerializerOptions { get; }

        public PushNotificationJsonConverter(JsonSerializerOptions jsonSerializerOptions)
        {
            JsonNamingPolicy = jsonSerializerOptions.PropertyNamingPolicy;
            // Inner objects are read with these converter-free options, because CanConvert also
            // claims the concrete classes and would otherwise send them back into Read.
            JsonSerializerOptions = new JsonSerializerOptions()
            {
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                PropertyNamingPolicy = jsonSerializerOptions.PropertyNamingPolicy
            };
        }

        public override bool CanConvert(Type type)
        {
            return typeof(IPushNotification).IsAssignableFrom(type);
        }

        public override IPushNotification Read(
            ref Utf8JsonReader reader,
            Type typeToConvert,
            JsonSerializerOptions options)
        {
            if (reader.TokenType != JsonTokenType.StartObject)
            {
                throw new JsonException();
            }

            if (!reader.Read() || reader.TokenType != JsonTokenType.PropertyName)
            {
                throw new JsonException();
            }

            IPushNotification instance;
            string propertyName = reader.GetString();

            // With a camel-case policy, FreeTimeLimitPushNotification becomes
            // freeTimeLimitPushNotification; a name matching none of the three ends in
            // NotSupportedException, not JsonException.
            if (propertyName == JsonNamingPolicy.ConvertName(nameof(AppUpdatePushNotification)))
            {
                if (!reader.Read() || reader.TokenType != JsonTokenType.StartObject)
                    throw new JsonException();

                // Deserialize starts at the StartObject just read and leaves the reader on the
                // inner object's EndObject.
                instance = (AppUpdatePushNotification)JsonSerializer.Deserialize(ref reader, typeof(AppUpdatePushNotification), JsonSerializerOptions);
            }
            else if (propertyName == JsonNamingPolicy.ConvertName(nameof(FreeTimeLimitPushNotification)))
            {
                if (!reader.Read() || reader.TokenType != JsonTokenType.StartObject)
                    throw new JsonException();

                instance = (FreeTimeLimitPushNotification)JsonSerializer.Deserialize(ref reader, typeof(FreeTimeLimitPushNotification), JsonSerializerOptions);
            }
            else if (propertyName == JsonNamingPolicy.ConvertName(nameof(ClearFreeTimeToastsPushNotification)))
            {
                if (!reader.Read() || reader.TokenType != JsonTokenType.StartObject)
                    throw new JsonException();

                instance = (ClearFreeTimeToastsPushNotification)JsonSerializer.Deserialize(ref reader, typeof(ClearFreeTimeToastsPushNotification), JsonSerializerOptions);
            }
            else
                throw new NotSupportedException();

            // A second property after the known one lands here and throws, because only the
            // wrapper's closing brace is accepted.
            if (!reader.Read() || reader.TokenType != JsonTokenType.EndObject)
            {
                throw new JsonException();
            }

            return instance;
        }

        public override void Write(
            Utf8JsonWriter writer,
            IPushNotification value,
            JsonSerializerOptions options)
        {
            // Serializing any IPushNotification through this converter throws.
            throw new NotSupportedException();
        }
    }
}
