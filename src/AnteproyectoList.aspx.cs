/*
 * Page code-behind whose load handler is empty; the class only derives from WebBase.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace MIR
{
    public partial class AnteproyectoList : WebBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
