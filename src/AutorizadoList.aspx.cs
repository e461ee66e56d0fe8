/*
 * Page code-behind with an empty load handler; the class only ties the page to WebBase.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using Entities.DTO;

namespace MIR
{
    public partial class AutorizadoList : WebBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
          
        }
    }
}
