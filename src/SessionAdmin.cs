/*
 * Supplies the session key whose presence marks a logged-in request.
 */
using Entities;
using System.Web;
using System.Web.UI;

namespace MIR
{
    public class SessionAdmin
    {
        public static string SessionName { get { return "MIRSession"; } }
    }
}
