// Stand-in for DevExpress ASP.NET controls, written for this application: the date and spin editors.
// Each renders one plain text input named by its UniqueID and takes its posted value back.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxEditors
{
    /// <summary>An editor shown as one text input; its value lives in view state.</summary>
    public abstract class ASPxEditBase : WebControl, IPostBackDataHandler
    {
        /// <summary>False renders the input disabled: the browser does not post it, so the value stays as kept.</summary>
        public bool ClientEnabled
        {
            get { object o = ViewState["ClientEnabled"]; return o == null || (bool)o; }
            set { ViewState["ClientEnabled"] = value; }
        }

        public abstract string Text { get; set; }

        protected abstract void SetPostedText(string text);

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            if (!ClientEnabled || !IsEnabled)
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            Attributes.AddAttributes(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted != null)
                SetPostedText(posted);
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            // LoadPostData reports no change: these editors raise no change event.
        }
    }

    /// <summary>A date input: Value is a DateTime or null; shown and read with EditFormatString when set.</summary>
    public class ASPxDateEdit : ASPxEditBase
    {
        static readonly CultureInfo UsCulture = CultureInfo.GetCultureInfo("en-US");

        public object Value
        {
            get { return ViewState["Value"]; }
            set { ViewState["Value"] = value == null || value is DateTime ? value : Parse(Convert.ToString(value)); }
        }

        public DateTime Date
        {
            get { object v = Value; return v == null ? DateTime.MinValue : (DateTime)v; }
            set { Value = value; }
        }

        public string EditFormatString
        {
            get { return (string)ViewState["EditFormatString"] ?? ""; }
            set { ViewState["EditFormatString"] = value; }
        }

        public override string Text
        {
            get
            {
                object v = Value;
                string format = EditFormatString.Length > 0 ? EditFormatString : "MM/dd/yyyy";
                return v == null ? "" : ((DateTime)v).ToString(format, CultureInfo.InvariantCulture);
            }
            set { Value = Parse(value); }
        }

        protected override void SetPostedText(string text)
        {
            Value = Parse(text);
        }

        object Parse(string text)
        {
            text = (text ?? "").Trim();
            DateTime date;
            if (text.Length == 0)
                return null;
            if (EditFormatString.Length > 0
                && DateTime.TryParseExact(text, EditFormatString, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return date;
            if (DateTime.TryParseExact(text, "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                || DateTime.TryParse(text, UsCulture, DateTimeStyles.AllowWhiteSpaces, out date))
                return date;
            return null;
        }
    }

    /// <summary>A number input: Text as typed, Value the number it reads as (or null), Number that or 0.</summary>
    public class ASPxSpinEdit : ASPxEditBase
    {
        public override string Text
        {
            get { return (string)ViewState["Text"] ?? ""; }
            set { ViewState["Text"] = value; }
        }

        public object Value
        {
            get
            {
                decimal number;
                return decimal.TryParse(Text, NumberStyles.Number, CultureInfo.InvariantCulture, out number) ? (object)number : null;
            }
            set { Text = value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture); }
        }

        public decimal Number
        {
            get { object v = Value; return v == null ? 0m : (decimal)v; }
            set { Value = value; }
        }

        protected override void SetPostedText(string text)
        {
            Text = text.Trim();
        }
    }
}
