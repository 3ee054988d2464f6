using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Web.Caching;
using System.Windows.Forms;

using lib.util;
using lib.info;

namespace lib.streaming
{
}
