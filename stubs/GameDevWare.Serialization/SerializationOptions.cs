// Stand-in for the GameDevWare.Serialization JSON library: the options flag the game passes.
namespace GameDevWare.Serialization
{
    [System.Flags]
    public enum SerializationOptions
    {
        None = 0,
        SuppressTypeInformation = 1
    }
}
