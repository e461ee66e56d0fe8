namespace MIR
{
    public partial class MasterPage
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder styles;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder body;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder scripts;
    }
}
