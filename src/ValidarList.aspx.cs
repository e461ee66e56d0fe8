/*
 * Page code with no logic of its own; WebBase supplies no-cache headers, login redirect and
 * permission checks.
 */
using System;
using System.Web;
using System.Web.UI;
using MIR;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace MIR
{
    public partial class ValidarList : WebBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {


        }
    }
}
