// Stand-in for DevExpress ASP.NET controls, written for this application: the data-editing event arguments,
// the callback argument, and the namespaces the pages name in using lines.
using System;
using System.Collections.Specialized;
using System.ComponentModel;

namespace DevExpress.Web.Data
{
    public class ASPxDataDeletingEventArgs : CancelEventArgs
    {
        public ASPxDataDeletingEventArgs(OrderedDictionary keys, OrderedDictionary values)
        {
            Keys = keys;
            Values = values;
        }

        public OrderedDictionary Keys { get; private set; }

        public OrderedDictionary Values { get; private set; }
    }

    public class ASPxDataInsertingEventArgs : CancelEventArgs
    {
        public ASPxDataInsertingEventArgs(OrderedDictionary newValues)
        {
            NewValues = newValues;
        }

        public OrderedDictionary NewValues { get; private set; }
    }

    public class ASPxDataUpdatingEventArgs : CancelEventArgs
    {
        public ASPxDataUpdatingEventArgs(OrderedDictionary keys, OrderedDictionary oldValues, OrderedDictionary newValues)
        {
            Keys = keys;
            OldValues = oldValues;
            NewValues = newValues;
        }

        public OrderedDictionary Keys { get; private set; }

        public OrderedDictionary OldValues { get; private set; }

        public OrderedDictionary NewValues { get; private set; }
    }

    /// <summary>A RowError set by a handler stops the insert or update and is shown in the edit form.</summary>
    public class ASPxDataValidationEventArgs : EventArgs
    {
        public ASPxDataValidationEventArgs(OrderedDictionary keys, OrderedDictionary oldValues, OrderedDictionary newValues)
        {
            Keys = keys;
            OldValues = oldValues;
            NewValues = newValues;
        }

        public OrderedDictionary Keys { get; private set; }

        public OrderedDictionary OldValues { get; private set; }

        public OrderedDictionary NewValues { get; private set; }

        public string RowError { get; set; }
    }
}

namespace DevExpress.Web.ASPxClasses
{
    public class CallbackEventArgsBase : EventArgs
    {
        public CallbackEventArgsBase(string parameter)
        {
            Parameter = parameter;
        }

        public string Parameter { get; private set; }
    }
}

// Named by the pages' using lines only; nothing from them is used.
namespace DevExpress.Web.ASPxPivotGrid.Data { internal static class NamespaceMarker { } }
namespace DevExpress.Data { internal static class NamespaceMarker { } }
namespace DevExpress.Data.PivotGrid { internal static class NamespaceMarker { } }
namespace DevExpress.Data.Filtering { internal static class NamespaceMarker { } }
