namespace lib.streaming {
    using System ;
    using System.Runtime.Serialization;    //IDeserializationCallback, ISerializable
    using System.Runtime.Serialization.Formatters.Binary;

    using lib.util ;
    
    // this class serve as base class for all class going to travel in SocketStreaming
    [Serializable]
    public class StreamingMessage
    {
        public string site = null ; 

        public virtual string[] broadcastTypes
        {
            get {
                return (new string[]{this.GetType().FullName}) ;
            }
        }
    }
}
