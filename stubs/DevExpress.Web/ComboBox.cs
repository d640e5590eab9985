// Stand-in for DevExpress ASP.NET controls, written for this application: the combo box and its items.
// It renders a <select> named by its UniqueID; a postback aimed at it (__EVENTTARGET = UniqueID) raises Callback
// with __EVENTARGUMENT as the parameter. The client object (ClientInstanceName, else ID) has PerformCallback(arg)
// and GetValue().
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.ASPxEditors
{
    public class ListEditItem
    {
        public ListEditItem() { }

        public ListEditItem(string text) : this(text, text) { }

        public ListEditItem(string text, object value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; set; }

        public object Value { get; set; }
    }

    public class ListEditItemCollection : Collection<ListEditItem> { }

    /// <summary>
    /// Value is the selected item's own Value object; with no item matching, it is what was set or posted.
    /// Items come from markup, from code, or from DataBind (DataSource or DataSourceID, with TextField and ValueField);
    /// DataBind without a data source keeps the items there are.
    /// </summary>
    [ParseChildren(true), PersistChildren(false)]
    public class ASPxComboBox : DataBoundControl, IPostBackDataHandler, IPostBackEventHandler
    {
        readonly ListEditItemCollection items = new ListEditItemCollection();

        public event EventHandler<CallbackEventArgsBase> Callback;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ListEditItemCollection Items
        {
            get { return items; }
        }

        public string TextField
        {
            get { return (string)ViewState["TextField"] ?? ""; }
            set { ViewState["TextField"] = value; }
        }

        public string ValueField
        {
            get { return (string)ViewState["ValueField"] ?? ""; }
            set { ViewState["ValueField"] = value; }
        }

        public string ClientInstanceName
        {
            get { return (string)ViewState["ClientInstanceName"] ?? ""; }
            set { ViewState["ClientInstanceName"] = value; }
        }

        /// <summary>False renders the select disabled: the browser does not post it, so the selection stays as kept.</summary>
        public bool ClientEnabled
        {
            get { object o = ViewState["ClientEnabled"]; return o == null || (bool)o; }
            set { ViewState["ClientEnabled"] = value; }
        }

        public object Value
        {
            get { ListEditItem item = SelectedItem; return item != null ? item.Value : ViewState["Value"]; }
            set { ViewState["Value"] = value; ViewState["Text"] = null; }
        }

        /// <summary>Setting a text that no item shows keeps it as the shown text.</summary>
        public string Text
        {
            get
            {
                ListEditItem item = SelectedItem;
                return item != null ? item.Text : (string)ViewState["Text"] ?? Convert.ToString(ViewState["Value"], CultureInfo.InvariantCulture);
            }
            set { ViewState["Text"] = value; ViewState["Value"] = null; }
        }

        /// <summary>The item whose value reads as the kept value, or else whose text is the kept text.</summary>
        public int SelectedIndex
        {
            get
            {
                object value = ViewState["Value"];
                string text = (string)ViewState["Text"];
                string valueText = Convert.ToString(value, CultureInfo.InvariantCulture);
                for (int i = 0; i < items.Count; i++)
                {
                    if (value != null ? Convert.ToString(items[i].Value, CultureInfo.InvariantCulture) == valueText : text != null && items[i].Text == text)
                        return i;
                }
                return -1;
            }
            set { Value = value >= 0 && value < items.Count ? items[value].Value : null; }
        }

        public ListEditItem SelectedItem
        {
            get { int index = SelectedIndex; return index < 0 ? null : items[index]; }
        }

        /// <summary>A change of the data source's command or parameters leaves the items as they are until DataBind:
        /// a DevExpress callback renders only the combo called, so two combos on one source keep their own items.</summary>
        protected override void OnDataSourceViewChanged(object sender, EventArgs e)
        {
        }

        protected override void PerformDataBinding(IEnumerable data)
        {
            base.PerformDataBinding(data);
            if (data == null)
                return;
            items.Clear();
            foreach (object row in data)
            {
                object value = ValueField.Length > 0 ? DataBinder.GetPropertyValue(row, ValueField) : row;
                object text = TextField.Length > 0 ? DataBinder.GetPropertyValue(row, TextField) : value;
                items.Add(new ListEditItem(Convert.ToString(text, CultureInfo.CurrentCulture), value is DBNull ? null : value));
            }
        }

        protected override object SaveViewState()
        {
            object[] saved = new object[items.Count * 2];
            for (int i = 0; i < items.Count; i++)
            {
                saved[2 * i] = items[i].Text;
                saved[2 * i + 1] = items[i].Value;
            }
            return new Pair(base.SaveViewState(), saved);
        }

        protected override void LoadViewState(object savedState)
        {
            Pair state = (Pair)savedState;
            base.LoadViewState(state.First);
            object[] saved = (object[])state.Second;
            items.Clear();
            for (int i = 0; i < saved.Length; i += 2)
            {
                // Interned, so that a value compared with a string literal by reference still matches after a postback.
                string text = saved[i + 1] as string;
                items.Add(new ListEditItem((string)saved[i], text != null ? string.Intern(text) : saved[i + 1]));
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.ClientScript.GetPostBackEventReference(this, "");
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            if (!ClientEnabled || !IsEnabled)
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            Attributes.AddAttributes(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Select);
            int selected = SelectedIndex;
            if (selected < 0)
                RenderOption(writer, ViewState["Value"] != null ? Convert.ToString(ViewState["Value"], CultureInfo.InvariantCulture) : Text, Text, true);
            for (int i = 0; i < items.Count; i++)
                RenderOption(writer, Convert.ToString(items[i].Value, CultureInfo.InvariantCulture), items[i].Text, i == selected);
            writer.RenderEndTag();
            string name = ClientInstanceName.Length > 0 ? ClientInstanceName : ID;
            writer.Write("<script type=\"text/javascript\">var " + name + "={PerformCallback:function(a){__doPostBack('"
                + UniqueID + "',a)},GetValue:function(){return document.getElementById('" + ClientID + "').value}};</script>");
        }

        static void RenderOption(HtmlTextWriter writer, string value, string text, bool selected)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Value, value ?? "");
            if (selected)
                writer.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
            writer.RenderBeginTag(HtmlTextWriterTag.Option);
            writer.WriteEncodedText(text ?? "");
            writer.RenderEndTag();
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted != null)
                Value = posted.Length == 0 ? null : posted;
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            // LoadPostData reports no change: the combo raises no change event.
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            if (Callback != null)
                Callback(this, new CallbackEventArgsBase(eventArgument));
        }
    }
}
