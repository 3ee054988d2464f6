/*
 * Serializable password flags, both false until set.
 */
namespace lib.security {
    using System ;
    using System.Windows.Forms ;

    [Serializable]
    public class PasswordInfo
    {
        public bool passwordNeverExpired = false ;
        public bool forceChangePassword = false ;
    }
}
