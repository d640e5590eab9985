// Stand-in for DevExpress ASP.NET controls, written for this application: the grid.
// It renders a plain <table>; its bound rows are kept in view state. Commands come as postbacks to its UniqueID
// with __EVENTARGUMENT one of: CB|arg (CustomCallback), SORT|field, NEW, EDIT|key, UPD, CANCEL, DEL|key, FILTER.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.Data;

namespace DevExpress.Web.ASPxGridView
{
    [ParseChildren(true), PersistChildren(false)]
    public class ASPxGridView : DataBoundControl, IPostBackEventHandler, IPostBackDataHandler, INamingContainer
    {
        readonly GridViewColumnCollection columns = new GridViewColumnCollection();
        readonly GridViewTemplates templates = new GridViewTemplates();
        GridViewSettings settings;
        GridViewEditFormTemplateContainer editForm;
        bool editEnded;
        string clientScript;

        public event EventHandler<ASPxGridViewCustomCallbackEventArgs> CustomCallback;
        public event EventHandler<ASPxGridViewClientJSPropertiesEventArgs> CustomJSProperties;
        public event EventHandler<ASPxGridViewEditFormEventArgs> HtmlEditFormCreated;
        public event EventHandler<ASPxDataDeletingEventArgs> RowDeleting;
        public event EventHandler<ASPxDataInsertingEventArgs> RowInserting;
        public event EventHandler<ASPxDataUpdatingEventArgs> RowUpdating;
        public event EventHandler<ASPxDataValidationEventArgs> RowValidating;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewColumnCollection Columns
        {
            get { return columns; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewTemplates Templates
        {
            get { return templates; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewSettings Settings
        {
            get { return settings ?? (settings = new GridViewSettings(ViewState)); }
        }

        public string KeyFieldName
        {
            get { return (string)ViewState["KeyFieldName"] ?? ""; }
            set { ViewState["KeyFieldName"] = value; }
        }

        public string ClientInstanceName
        {
            get { return (string)ViewState["ClientInstanceName"] ?? ""; }
            set { ViewState["ClientInstanceName"] = value; }
        }

        /// <summary>A DataView RowFilter over the bound rows; the filter row writes it, and clearing it empties the filter row.</summary>
        public string FilterExpression
        {
            get { return (string)ViewState["FilterExpression"] ?? ""; }
            set { ViewState["FilterExpression"] = value; ViewState["FilterTexts"] = null; }
        }

        public bool IsNewRowEditing
        {
            get { return IsEditing && EditKey == null; }
        }

        bool IsEditing
        {
            get { return ViewState["Editing"] != null; }
        }

        string EditKey
        {
            get { return (string)ViewState["EditKey"]; }
        }

        DataTable Rows
        {
            get { return (DataTable)ViewState["Rows"]; }
        }

        public void ClearSort()
        {
            ViewState["Sort"] = null;
        }

        public void CancelEdit()
        {
            ViewState["Editing"] = null;
            ViewState["EditKey"] = null;
            ViewState["RowError"] = null;
            editEnded = true;
            ChildControlsCreated = false;
        }

        public Control FindEditFormTemplateControl(string id)
        {
            if (editForm == null)
                EnsureChildControls();
            return editForm == null ? null : editForm.FindControl(id);
        }

        /// <summary>A SqlDataSource with no SelectCommand yet gives no rows (Mono's would throw), as the pages expect.</summary>
        protected override void PerformSelect()
        {
            SqlDataSource source = DataSourceID.Length > 0 ? GetDataSource() as SqlDataSource : null;
            if (source != null && source.SelectCommand.Length == 0)
                PerformDataBinding(null);
            else
                base.PerformSelect();
        }

        protected override void PerformDataBinding(IEnumerable data)
        {
            base.PerformDataBinding(data);
            DataView view = data as DataView;
            DataTable table = view != null ? view.ToTable() : null;
            if (view == null && data != null)
            {
                foreach (object item in data)
                {
                    DataRowView row = (DataRowView)item;
                    if (table == null)
                        table = row.Row.Table.Clone();
                    table.ImportRow(row.Row);
                }
            }
            ViewState["Rows"] = table ?? new DataTable();
        }

        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            if (IsEditing)
                ChildControlsCreated = false;
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            editForm = null;
            if (!IsEditing || templates.EditForm == null)
                return;
            editForm = new GridViewEditFormTemplateContainer(IsNewRowEditing ? null : FindRow(EditKey));
            editForm.ID = "ef";
            templates.EditForm.InstantiateIn(editForm);
            Controls.Add(editForm);
            if (HtmlEditFormCreated != null)
                HtmlEditFormCreated(this, new ASPxGridViewEditFormEventArgs(editForm));
        }

        /// <summary>The visible data columns: those declared, or one a field when none is declared.</summary>
        internal List<GridViewDataTextColumn> DataColumns()
        {
            List<GridViewDataTextColumn> list = new List<GridViewDataTextColumn>();
            foreach (GridViewColumn column in columns)
            {
                GridViewDataTextColumn data = column as GridViewDataTextColumn;
                if (data != null && data.Visible)
                    list.Add(data);
            }
            if (columns.Count == 0 && Rows != null)
            {
                foreach (DataColumn column in Rows.Columns)
                    list.Add(new GridViewDataTextColumn { FieldName = column.ColumnName });
            }
            return list;
        }

        /// <summary>The bound rows as shown: filtered by FilterExpression and in the chosen order.</summary>
        internal DataView ShownRows()
        {
            if (Rows == null)
                return null;
            DataView view = new DataView(Rows);
            // FilterExpression is used as DataView RowFilter syntax here, unlike DevExpress, whose
            // FilterExpression is written in its own criteria language, so a criteria function
            // such as Contains() does not evaluate in this stub.
            view.RowFilter = FilterExpression;
            view.Sort = (string)ViewState["Sort"] ?? "";
            return view;
        }

        internal static string CellText(DataRowView row, string field)
        {
            return row.Row.Table.Columns.Contains(field) ? Convert.ToString(row[field], CultureInfo.CurrentCulture) : "";
        }

        string KeyOf(DataRowView row)
        {
            return row.Row.Table.Columns.Contains(KeyFieldName) ? Convert.ToString(row[KeyFieldName], CultureInfo.InvariantCulture) : "";
        }

        DataRowView FindRow(string key)
        {
            if (Rows == null)
                return null;
            foreach (DataRowView row in new DataView(Rows))
            {
                if (KeyOf(row) == key)
                    return row;
            }
            return null;
        }

        OrderedDictionary KeysOf(string key, DataRowView row)
        {
            OrderedDictionary keys = new OrderedDictionary();
            keys[KeyFieldName] = row != null && row.Row.Table.Columns.Contains(KeyFieldName) ? row[KeyFieldName] : key;
            return keys;
        }

        static OrderedDictionary ValuesOf(DataRowView row)
        {
            OrderedDictionary values = new OrderedDictionary();
            if (row != null)
            {
                foreach (DataColumn column in row.Row.Table.Columns)
                    values[column.ColumnName] = row[column.ColumnName];
            }
            return values;
        }

        void StartEdit(string key)
        {
            CancelEdit();
            ViewState["Editing"] = true;
            ViewState["EditKey"] = key;
            EnsureChildControls();
            if (editForm != null && editForm.DataItem != null)
                editForm.DataBind();
        }

        void DeleteRow(string key)
        {
            DataRowView row = FindRow(key);
            ASPxDataDeletingEventArgs e = new ASPxDataDeletingEventArgs(KeysOf(key, row), ValuesOf(row));
            if (RowDeleting != null)
                RowDeleting(this, e);
            if (e.Cancel)
                return;
            DataSourceView view = DataSourceID.Length > 0 ? GetData() : null;
            if (view != null && view.CanDelete)
                view.Delete(e.Keys, e.Values, Done);
            RequiresDataBinding = true;
        }

        /// <summary>
        /// Posts the edit form: RowValidating (a RowError keeps the form open and shows it), then RowInserting or
        /// RowUpdating, then the data source's Insert or Update. Cancel keeps the form open; CancelEdit in a
        /// handler closes it and skips the data source.
        /// </summary>
        void UpdateEdit()
        {
            EnsureChildControls();
            ViewState["RowError"] = null;
            bool isNew = IsNewRowEditing;
            DataRowView row = isNew ? null : FindRow(EditKey);
            OrderedDictionary keys = isNew ? new OrderedDictionary() : KeysOf(EditKey, row);
            OrderedDictionary oldValues = ValuesOf(row);
            OrderedDictionary newValues = new OrderedDictionary();
            IBindableTemplate bindable = templates.EditForm as IBindableTemplate;
            if (bindable != null && editForm != null)
            {
                foreach (DictionaryEntry entry in bindable.ExtractValues(editForm))
                    newValues[entry.Key] = entry.Value;
            }
            ASPxDataValidationEventArgs check = new ASPxDataValidationEventArgs(keys, oldValues, newValues);
            if (RowValidating != null)
                RowValidating(this, check);
            if (!string.IsNullOrEmpty(check.RowError))
            {
                ViewState["RowError"] = check.RowError;
                return;
            }
            editEnded = false;
            DataSourceView view = DataSourceID.Length > 0 ? GetData() : null;
            if (isNew)
            {
                ASPxDataInsertingEventArgs e = new ASPxDataInsertingEventArgs(newValues);
                if (RowInserting != null)
                    RowInserting(this, e);
                if (e.Cancel || editEnded)
                    return;
                if (view != null && view.CanInsert)
                    view.Insert(e.NewValues, Done);
            }
            else
            {
                ASPxDataUpdatingEventArgs e = new ASPxDataUpdatingEventArgs(keys, oldValues, newValues);
                if (RowUpdating != null)
                    RowUpdating(this, e);
                if (e.Cancel || editEnded)
                    return;
                if (view != null && view.CanUpdate)
                    view.Update(e.Keys, e.NewValues, e.OldValues, Done);
            }
            CancelEdit();
            RequiresDataBinding = true;
        }

        static bool Done(int affectedRecords, Exception error)
        {
            return false; // an error is not handled here: the data source throws it on
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            string[] parts = (eventArgument ?? "").Split(new[] { '|' }, 2);
            string argument = parts.Length > 1 ? parts[1] : "";
            switch (parts[0])
            {
                case "CB":
                    if (CustomCallback != null)
                        CustomCallback(this, new ASPxGridViewCustomCallbackEventArgs(argument));
                    break;
                case "SORT":
                    string ascending = "[" + argument + "] ASC";
                    ViewState["Sort"] = (string)ViewState["Sort"] == ascending ? "[" + argument + "] DESC" : ascending;
                    break;
                case "NEW":
                    StartEdit(null);
                    break;
                case "EDIT":
                    StartEdit(argument);
                    break;
                case "UPD":
                    UpdateEdit();
                    break;
                case "CANCEL":
                    CancelEdit();
                    break;
                case "DEL":
                    DeleteRow(argument);
                    break;
            }
        }

        /// <summary>Reads the filter row: each text filters its column by "contains".</summary>
        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            List<GridViewDataTextColumn> shown = DataColumns();
            string[] texts = new string[shown.Count];
            List<string> terms = new List<string>();
            for (int i = 0; i < shown.Count; i++)
            {
                texts[i] = (postCollection[UniqueID + "$f" + i] ?? "").Trim();
                if (texts[i].Length > 0)
                {
                    string like = texts[i].Replace("'", "''").Replace("[", "[[]").Replace("*", "[*]").Replace("%", "[%]");
                    // The filter row always matches by "contains" through a LIKE over the column
                    // converted to text, and it writes that LIKE into FilterExpression in
                    // RowFilter syntax rather than DevExpress criteria syntax.
                    terms.Add("Convert([" + shown[i].FieldName.Replace("]", "\\]") + "], 'System.String') LIKE '%" + like + "%'");
                }
            }
            ViewState["FilterExpression"] = string.Join(" AND ", terms.ToArray());
            ViewState["FilterTexts"] = texts;
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            // LoadPostData reports no change: the filter is applied when the rows are shown.
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            EnsureChildControls();
            Page.ClientScript.GetPostBackEventReference(this, "");
            if (Settings.ShowFilterRow)
                Page.RegisterRequiresPostBack(this);
            ASPxGridViewClientJSPropertiesEventArgs properties = new ASPxGridViewClientJSPropertiesEventArgs();
            if (CustomJSProperties != null)
                CustomJSProperties(this, properties);
            StringBuilder script = new StringBuilder("var ");
            script.Append(ClientInstanceName.Length > 0 ? ClientInstanceName : ID);
            // PerformCallback posts the whole page back, unlike DevExpress, where it sends an AJAX
            // callback and only the grid is rendered again; the page's own load and render steps
            // therefore run on every call.
            script.Append("={PerformCallback:function(a){__doPostBack('").Append(UniqueID).Append("','CB|'+a)}");
            foreach (KeyValuePair<string, object> property in properties.Properties)
            {
                object value = property.Value;
                script.Append(",").Append(property.Key).Append(":");
                if (value is bool)
                    script.Append((bool)value ? "true" : "false");
                else if (value is int || value is long || value is decimal || value is double)
                    script.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
                else
                    script.Append(HttpUtility.JavaScriptStringEncode(Convert.ToString(value, CultureInfo.InvariantCulture), true));
            }
            clientScript = script.Append("};").ToString();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            List<GridViewDataTextColumn> shown = DataColumns();
            GridViewCommandColumn command = null;
            foreach (GridViewColumn column in columns)
            {
                // Only the last visible command column is kept and drawn as one trailing cell,
                // unlike DevExpress, which renders each command column where it is declared.
                if (column is GridViewCommandColumn && column.Visible)
                    command = (GridViewCommandColumn)column;
            }
            int span = shown.Count + (command != null ? 1 : 0);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Border, "1");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
            writer.RenderBeginTag(HtmlTextWriterTag.Table);

            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            foreach (GridViewDataTextColumn column in shown)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Th);
                Link(writer, "SORT|" + column.FieldName, column.Caption);
                writer.RenderEndTag();
            }
            if (command != null)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Th);
                if (command.ShowNewButton)
                    Link(writer, "NEW", "New");
                writer.RenderEndTag();
            }
            writer.RenderEndTag();

            if (Settings.ShowFilterRow)
            {
                string[] texts = (string[])ViewState["FilterTexts"] ?? new string[0];
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                for (int i = 0; i < shown.Count; i++)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
                    writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "$f" + i);
                    writer.AddAttribute(HtmlTextWriterAttribute.Value, i < texts.Length ? texts[i] : "");
                    writer.AddAttribute(HtmlTextWriterAttribute.Onchange, Page.ClientScript.GetPostBackEventReference(this, "FILTER"));
                    writer.RenderBeginTag(HtmlTextWriterTag.Input);
                    writer.RenderEndTag();
                    writer.RenderEndTag();
                }
                if (command != null)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }

            if (IsNewRowEditing)
                RenderEditForm(writer, span);
            // All shown rows go into one table with no pager, unlike DevExpress, which pages the
            // rows by default.
            DataView rows = ShownRows();
            if (rows != null)
            {
                foreach (DataRowView row in rows)
                {
                    string key = KeyOf(row);
                    if (IsEditing && key == EditKey)
                    {
                        RenderEditForm(writer, span);
                        continue;
                    }
                    writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                    foreach (GridViewDataTextColumn column in shown)
                    {
                        writer.RenderBeginTag(HtmlTextWriterTag.Td);
                        writer.WriteEncodedText(CellText(row, column.FieldName));
                        writer.RenderEndTag();
                    }
                    if (command != null)
                    {
                        writer.RenderBeginTag(HtmlTextWriterTag.Td);
                        if (command.ShowEditButton)
                            Link(writer, "EDIT|" + key, "Edit");
                        if (command.ShowDeleteButton)
                            Link(writer, "DEL|" + key, "Delete");
                        writer.RenderEndTag();
                    }
                    writer.RenderEndTag();
                }
            }
            if (rows == null || rows.Count == 0)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                writer.AddAttribute(HtmlTextWriterAttribute.Colspan, Math.Max(span, 1).ToString(CultureInfo.InvariantCulture));
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                writer.Write("No data to display");
                writer.RenderEndTag();
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
            writer.Write("<script type=\"text/javascript\">" + clientScript + "</script>");
        }

        void RenderEditForm(HtmlTextWriter writer, int span)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.AddAttribute(HtmlTextWriterAttribute.Colspan, Math.Max(span, 1).ToString(CultureInfo.InvariantCulture));
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            if (editForm != null)
                editForm.RenderControl(writer);
            string error = (string)ViewState["RowError"];
            if (!string.IsNullOrEmpty(error))
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.Color, "red");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                writer.WriteEncodedText(error);
                writer.RenderEndTag();
            }
            Link(writer, "UPD", "Update");
            Link(writer, "CANCEL", "Cancel");
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        void Link(HtmlTextWriter writer, string argument, string text)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ClientScript.GetPostBackClientHyperlink(this, argument));
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.WriteEncodedText(text);
            writer.RenderEndTag();
            writer.Write(" ");
        }
    }
}
