/*
 * Page code-behind with an empty load handler; unlike most pages here, it derives directly from
 * Page rather than WebBase.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Entities.DTO;
using Newtonsoft.Json;
using Exceptions;


using System.Web.Services;

namespace MIR
{
    public partial class ExencionList : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
