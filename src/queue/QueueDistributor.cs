/*
 * Receives distributed queue messages on the client and raises them as MessageDistributed events.
 * The StreamingSocketConnector built in InitializeComponent delivers streaming messages, and those
 * carrying a DistributionMessage become events. In native callback mode, the queue manager is
 * instead given a callback that raises the same event from its state object. Filter registration,
 * readiness and filter queries go to an IQueueManager found through ObjectRepository under the
 * connector's streaming service name, keyed by the connector's distributor id.
 */
namespace lib.queue
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Threading ;

    using lib.info ;
    using lib.streaming ;
    using lib.service ;
    using lib.util ;

    public class QueueDistributor : System.ComponentModel.Component
    {
        private StreamingSocketConnector connector ;
        private System.ComponentModel.IContainer components;

        public delegate void QueueDistributorEventHandler(object sender, 
            QueueDistributorEventArgs e) ;
        
        public event QueueDistributorEventHandler MessageDistributed 
            ;

        /// <summary>
        /// True only while event handlers run; the finally block clears it even when a handler
        /// throws.
        /// </summary>
        private bool _isDistributingMessage = false ;
        /// <summary>
        /// Read only inside setDistributionFilter, so changing it afterwards does not alter a
        /// filter already registered.
        /// </summary>
        public bool isNativeCallbackMode = false ;

        public QueueDistributor(System.ComponentModel.IContainer container)
        {
            // Adding to the container means the container's disposal disposes this component too.
            container.Add(this) ;
            InitializeComponent();
        }
        
        public QueueDistributor()
        {
            InitializeComponent();
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.connector = new StreamingSocketConnector(components) ;
            this.connector.StreamingMessageReceived += new lib.streaming.StreamingSocketConnectorEventHandler(connector_StreamingMessageReceived);
        }

        protected override void Dispose( bool disposing )
        {
            // Disconnects on both the explicit and the finalizer path, before the owned components
            // container is disposed.
            disconnect() ;
            if( disposing ) {
                if(components != null) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        [DefaultValue(null)]
        public string hostName {
            get {
                return connector.hostName ;
            }
            set {
                connector.hostName = Library.toNonZeroLengthString(value) ;
            }
        }

        [DefaultValue(-1)]
        public int portNo {
            get {
                return connector.portNo ;
            }
            set {
                connector.portNo = value ;
            }
        }

        public bool isDistributingMessage {
            get {
                return _isDistributingMessage ;
            }
        }
        
        public string distributiorId {
            get {
                return connector.distributorId ;
            }
        }
        
        public void connect(string a_service)
        {
            connector.connect(a_service) ;
        }
        
        public void disconnect()
        {
            connector.disconnect() ;
        }
        
        public Control parentControl
        {
            get {
                return connector.parentControl ;
            }
            set {
                connector.parentControl = value ;
            }
        }

        public void setDistributionFilter(string a_queue_type, DistributionFilter a_filter,
            bool a_ready)
        {
            // Looked up on every call; ObjectRepository caches proxies by host, port and name, so
            // later calls reuse the first binding.
            IQueueManager queueManager = (IQueueManager) 
                ObjectRepository.getServerService(connector.streamingServiceName) ;

            // Native mode hands over distributor_Callback wrapped in a DistributionCallback; the
            // other overload registers without a callback, leaving delivery to the socket
            // connector.
            if (isNativeCallbackMode) {
                DistributionCallback callback =
                    new DistributionCallback(new WaitCallback(distributor_Callback)) ;
                queueManager.setDistributionFilter(connector.distributorId,
                    a_queue_type, a_filter, callback, a_ready) ;
            } else {
                queueManager.setDistributionFilter(connector.distributorId, 
                    a_queue_type, a_filter, a_ready) ;
            }
        }

        public void setReady(bool a_ready)
        {
            IQueueManager queueManager =
                (IQueueManager) ObjectRepository.getServerService(connector.streamingServiceName) ;
            queueManager.setReady(connector.distributorId, a_ready) ;
        }

        public IList getReadyDistributionFilters(string a_queue_type)
        {
            IQueueManager queueManager =
                (IQueueManager) ObjectRepository.getServerService(connector.streamingServiceName) ;
            return queueManager.getReadyDistributionFilters(a_queue_type) ;
        }

        protected void OnMessageDistributed(QueueDistributorEventArgs e)
        {
            // With no subscribers nothing runs and the flag stays untouched.
            if(MessageDistributed != null)
            {
                try {
                    _isDistributingMessage = true ;
                    MessageDistributed(this, e) ;
                } finally {
                    _isDistributingMessage = false ;
                }
            }
        }

        private void distributor_Callback(object state)
        {
            // The state must be a DistributionMessage: any other type throws InvalidCastException
            // here, and null produces event args with a null message.
            OnMessageDistributed(new QueueDistributorEventArgs((DistributionMessage) state)) ;
        }
                
        private void connector_StreamingMessageReceived(object sender, lib.streaming.StreamingSocketConnectorEventArgs e)
        {
            // Anything that is not a DistributionMessage is dropped after a debug line, which
            // tells a null payload apart from one of another type.
            if(e.data != null && e.data is DistributionMessage) {
                OnMessageDistributed(new QueueDistributorEventArgs((DistributionMessage) e.data)) ;
            }
            else {
                if (e.data == null) {
                    debugOut("DistributionMessage = null") ;
                } else {
                    debugOut("Not an DistributionMessage : " + e.data.GetType()) ;
                }
            }
        }

        private void debugOut(object a_msg, params object[] a_param)
        {
            Library.debugOut(this, a_msg, a_param) ;
        }
    }

    /// <summary>
    /// Carries the delivered message to MessageDistributed handlers.
    /// </summary>
    public class QueueDistributorEventArgs : EventArgs {
        public DistributionMessage message = null ;
        
        public QueueDistributorEventArgs(DistributionMessage a_msg) {
            this.message = a_msg ;
        }
    }
}
