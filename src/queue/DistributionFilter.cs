/*
 * By default a filter rejects every message for every site yet reports itself enabled; subclasses
 * override either method to choose messages.
 */
namespace lib.queue {
    using System ;
    using System.Windows.Forms ;

    using lib.streaming ;
    using lib.service ;
    using lib.util ;

    [Serializable]
    public class DistributionFilter {
        public virtual bool isMessageDistributed(string a_site, 
            object a_obj) 
        {
            return false ;
        }

        public virtual bool isFilterEnabled(string a_site)
        {
            return true ;
        }
    }
}
