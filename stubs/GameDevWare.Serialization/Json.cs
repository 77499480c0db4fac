// Stand-in for the GameDevWare.Serialization JSON library: Json.SerializeToString and
// Json.Deserialize<T>, handed on to Newtonsoft.Json. Like the library, it honours [DataContract] /
// [DataMember(Name = ...)] (private members included) and otherwise takes public fields and
// properties. Type information is never written: the game's only call asks to suppress it.
using Newtonsoft.Json;

namespace GameDevWare.Serialization
{
    public static class Json
    {
        public static string SerializeToString(object value, SerializationOptions options)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
