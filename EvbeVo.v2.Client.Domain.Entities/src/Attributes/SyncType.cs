namespace EvbeVo.v2.Client.Domain.Entities.Attributes
{
    /// <summary>
    ///     THE synchronization SYSTEM ALSO USES THIS CLASS.
    ///     THIS SPECIFIC IS A PROPERTY SYNC TYPE.
    /// </summary>
    public enum SyncType
    {
        /// <summary> TYPE Ask DEFINITION.</summary>
        Ask = 0b01100011,
        /// <summary> TYPE ClientOnly DEFINITION.</summary>
        ClientOnly = 0b00000010,
        /// <summary> TYPE ClientPriority DEFINITION.</summary>
        ClientPriority = 0b00000100,
        /// <summary> TYPE None DEFINITION.</summary>
        None = 0b00000000,
        /// <summary> TYPE ServerOnly DEFINITION.</summary>
        ServerOnly = 0b00000001,
        /// <summary> TYPE ServerPriority DEFINITION.</summary>
        ServerPriority = 0b00000011,
    }
}
