namespace MIR
{
    public partial class CerrarSesion
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
