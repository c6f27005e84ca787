// Stand-in for the MultiPage, PageView and TabStrip of the old Internet Explorer Web Controls package
// (namespace Microsoft.Web.UI.WebControls). Only what the console uses: a MultiPage holds PageViews
// and renders only the selected one; the TabStrip is declared in a view and renders nothing.
namespace Microsoft.Web.UI.WebControls
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    [ParseChildren(false), PersistChildren(true)]
    public class MultiPage : WebControl
    {
        public MultiPage() : base(HtmlTextWriterTag.Div)
        {
        }

        /// <summary>
        /// The position of the shown PageView among the PageViews in Controls (other child
        /// controls are not counted).
        /// </summary>
        public int SelectedIndex
        {
            get { object o = ViewState["SelectedIndex"]; return o == null ? 0 : (int)o; }
            set { ViewState["SelectedIndex"] = value; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            int index = 0;
            foreach (Control control in Controls)
            {
                if (control is PageView)
                {
                    if (index == SelectedIndex)
                    {
                        control.RenderControl(writer);
                        return;
                    }
                    index++;
                }
            }
        }
    }

    [ParseChildren(false), PersistChildren(true)]
    public class PageView : WebControl
    {
        public PageView() : base(HtmlTextWriterTag.Div)
        {
        }
    }

    public class TabStrip : WebControl
    {
        protected override void Render(HtmlTextWriter writer)
        {
        }
    }
}
