/*
 * Page code with an empty handler; WebBase does the checks.
 */
using System;
using System.Web;
using System.Web.UI;
using MIR;

namespace MIR
{
    public partial class SecretariaList : WebBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {


        }
    }
}
