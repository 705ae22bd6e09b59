/*
 * Lets System.Text.Json read a value declared as an interface by deserializing it as a concrete
 * class. The factory claims only the exact interface type and builds the matching closed converter
 * through reflection.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BraroLio.Portal.Service.JsonConverters
{
    public class JsonInterfaceConverter<TImplementation, TInterface> : JsonConverter<TInterface> where TImplementation : class, TInterface
    {
        /// <summary>
        /// Deserializes as TImplementation with the same options, so nested converters still apply,
        /// then casts to the interface.
        /// </summary>
        public override TInterface Read(
            ref Utf8JsonReader reader,
            Type typeToConvert,
            JsonSerializerOptions options) =>
                (TInterface)JsonSerializer.Deserialize<TImplementation>(ref reader, options);

        public override void Write(
            Utf8JsonWriter writer,
            TInterface value,
            JsonSerializerOptions options) { }
    }

    public class JsonInterfaceConverterFactory<TImplementation, TInterface> : JsonConverterFactory
    {
        /// <summary>
        /// These types become the generic arguments in CreateConverter. MakeGenericType throws if
        /// TImplementation is not a class implementing TInterface.
        /// </summary>
        public Type ImplementationType { get; } = typeof(TImplementation);
        public Type InterfaceType { get; } = typeof(TInterface);

        // Returns the type handled 
        public override bool CanConvert(Type typeToConvert) =>
                        typeToConvert == InterfaceType;

        // Returns the handling converter.
        public override JsonConverter CreateConverter(Type typeToConvert, 
            JsonSerializerOptions options) =>
                Activator.CreateInstance(typeof(JsonInterfaceConverter<,>)
                    .MakeGenericType(ImplementationType, InterfaceType))
                            as JsonConverter;
    }
}
