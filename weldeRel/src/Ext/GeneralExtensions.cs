/*
 * Grid selection helpers, a forced render pass for a WPF element, and a typed data-reader read
 * that falls back to a default value.
 */
using System;
using System.Data.Common;
using System.Windows;
using System.Windows.Threading;
using Infragistics.Windows.DataPresenter;

namespace weldeRel.Ext
{
    public static class GeneralExtensions
    {
        public static void SelectNone(this XamDataGrid xamGrid)
        {
            foreach (Record record in xamGrid.Records)
            {
                record.IsSelected = false;
                record.IsActive = false;
            }
        }

        public static void SelectAll(this XamDataGrid xamGrid)
        {
            foreach (Record record in xamGrid.Records)
            {
                record.IsSelected = true;
                record.IsActive = true;
            }
        }

        private static Action EmptyDelegate = delegate { };

        public static void Refresh(this UIElement uiElement)
        {
            // Invoke is synchronous at Render priority, so it returns only after the work queued
            // at Render priority or above has run.
            uiElement.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
        }

        public static TResult Get<TResult>(this DbDataReader reader, int index, TResult failureValue)
        {
            try
            {
                // A null reader or DBNull gives failureValue, and so does a type mismatch, because
                // unboxing needs the exact type: an Int32 column read as Get<long>(i, -1) throws,
                // the exception is caught, and the method returns -1.
                return ((reader == null) || (reader.IsDBNull(index)) ? failureValue : (TResult) reader.GetValue(index));
            }
            catch (Exception)
            {
                return failureValue;
            }
        }
    }
}
