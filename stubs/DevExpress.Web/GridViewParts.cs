// Stand-in for DevExpress ASP.NET controls, written for this application: the grid's columns, settings,
// edit form template and event arguments.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Web.UI;

namespace DevExpress.Web.ASPxGridView
{
    public abstract class GridViewColumn
    {
        string caption;

        protected GridViewColumn()
        {
            Visible = true;
        }

        public string Caption
        {
            get { return caption ?? DefaultCaption; }
            set { caption = value; }
        }

        public bool Visible { get; set; }

        internal virtual string DefaultCaption
        {
            get { return ""; }
        }
    }

    public class GridViewDataTextColumn : GridViewColumn
    {
        public string FieldName { get; set; }

        internal override string DefaultCaption
        {
            get { return FieldName ?? ""; }
        }
    }

    /// <summary>The links column: "New" in its header, "Edit" and "Delete" on each row, as its flags ask.</summary>
    public class GridViewCommandColumn : GridViewColumn
    {
        public bool ShowNewButton { get; set; }

        public bool ShowEditButton { get; set; }

        public bool ShowDeleteButton { get; set; }
    }

    public class GridViewColumnCollection : Collection<GridViewColumn> { }

    public class GridViewSettings
    {
        readonly StateBag state;

        internal GridViewSettings(StateBag state)
        {
            this.state = state;
        }

        public bool ShowFilterRow
        {
            get { object o = state["ShowFilterRow"]; return o != null && (bool)o; }
            set { state["ShowFilterRow"] = value; }
        }
    }

    public class GridViewTemplates
    {
        /// <summary>The edit form; Bind("Field") in it gives the NewValues of an update or insert.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(GridViewEditFormTemplateContainer), BindingDirection.TwoWay)]
        public ITemplate EditForm { get; set; }
    }

    public class GridViewEditFormTemplateContainer : Control, INamingContainer, IDataItemContainer
    {
        readonly object dataItem;

        internal GridViewEditFormTemplateContainer(object dataItem)
        {
            this.dataItem = dataItem;
        }

        public object DataItem
        {
            get { return dataItem; }
        }

        /// <summary>
        /// Fixed at 0 in this stub, like DisplayIndex below, whichever row the edit form is shown
        /// for; in DevExpress both follow the index of the row being edited.
        /// </summary>
        public int DataItemIndex
        {
            get { return 0; }
        }

        public int DisplayIndex
        {
            get { return 0; }
        }
    }

    public class ASPxGridViewCustomCallbackEventArgs : EventArgs
    {
        public ASPxGridViewCustomCallbackEventArgs(string parameters)
        {
            Parameters = parameters;
        }

        public string Parameters { get; private set; }
    }

    /// <summary>Properties put here become members of the grid's client object (e.g. grid.cpEND).</summary>
    public class ASPxGridViewClientJSPropertiesEventArgs : EventArgs
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Dictionary<string, object> Properties
        {
            get { return properties; }
        }
    }

    public class ASPxGridViewEditFormEventArgs : EventArgs
    {
        public ASPxGridViewEditFormEventArgs(Control editForm)
        {
            EditForm = editForm;
        }

        public Control EditForm { get; private set; }
    }
}
