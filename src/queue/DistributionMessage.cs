/*
 * Streaming message carrying a payload tagged with a distributor id and a queue type; the
 * constructor fixes all three, and properties expose them read-only.
 */
namespace lib.queue {
    using System ;

    using lib.streaming ;
    using lib.util ;

    [Serializable]
    public class DistributionMessage : StreamingMessage
    {
        private string _distributorId ;
        private string _queueType ;

        private object _data = null ;

        public DistributionMessage(string a_distributor_id, 
            string a_queue_type, 
                object a_data) 
        {
            _data = a_data ;
            _distributorId = a_distributor_id ;
            _queueType = a_queue_type ;
        }
        
        public string distributorId {
            get {
                return _distributorId ;
            }
        }
        
        public string queueType {
            get {
                return _queueType ;
            }
        }
        
        public object data {
            get {
                return _data ;
            }
        }

        /// <summary>
        /// Adds the distributor id to the base single type-name entry: a DistributionMessage for
        /// distributor D7 reports "lib.queue.DistributionMessage:D7", and a subclass puts its own
        /// full name before the colon.
        /// </summary>
        public override string[] broadcastTypes {
            get {
                return (new string[] { this.GetType().FullName + ":" 
                    + distributorId}) ;
            }
        }
    }
}
