// Stand-in for Mono.Android's dialogs: Dialog, AlertDialog and its Builder, ProgressDialog and
// DatePickerDialog. A shown dialog is listed in Dialog.Showing (the device draws it and presses its
// buttons through Click/ChooseItem/SetDate).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.App
{
    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    public class Dialog : Java.Lang.Object
    {
        internal static readonly List<Dialog> Showing = new List<Dialog>();

        public Dialog(Context context) { Context = context; }

        public Context Context { get; }
        public bool IsShowing => Showing.Contains(this);
        internal bool Cancelable { get; private set; } = true;
        internal string TitleText { get; set; }
        internal View ContentView { get; set; }

        public event EventHandler ShowEvent;

        public void SetCancelable(bool flag) => Cancelable = flag;

        public void Show()
        {
            if (IsShowing)
                return;
            Showing.Add(this);
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }

        public void Dismiss() => Showing.Remove(this);

        /// <summary>The user leaves the dialog (back).</summary>
        public void Cancel() => Dismiss();
    }

    public class AlertDialog : Dialog
    {
        internal readonly List<(DialogButtonType type, string text, EventHandler<DialogClickEventArgs> handler)> Buttons =
            new List<(DialogButtonType, string, EventHandler<DialogClickEventArgs>)>();
        internal string[] Items;
        internal int CheckedItem = -1;
        internal EventHandler<DialogClickEventArgs> ItemHandler;

        protected AlertDialog(Context context) : base(context) { }

        internal View CustomTitle { get; set; }
        internal string Message { get; set; }

        public void SetMessage(string message) => Message = message;

        /// <summary>Presses a button (as the user does): its handler runs, then the dialog closes.</summary>
        internal void Click(DialogButtonType type)
        {
            var button = Buttons.Find(b => b.type == type);
            button.handler?.Invoke(this, new DialogClickEventArgs((int)type));
            Dismiss();
        }

        /// <summary>Checks an item of the single-choice list.</summary>
        internal void ChooseItem(int which)
        {
            CheckedItem = which;
            ItemHandler?.Invoke(this, new DialogClickEventArgs(which));
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog _dialog;

            public Builder(Context context) { _dialog = new AlertDialog(context); }

            public Builder SetTitle(string title) { _dialog.TitleText = title; return this; }
            public Builder SetCustomTitle(View customTitleView) { _dialog.CustomTitle = customTitleView; return this; }
            public Builder SetMessage(string message) { _dialog.Message = message; return this; }
            public Builder SetView(View view) { _dialog.ContentView = view; return this; }
            public Builder SetCancelable(bool cancelable) { _dialog.SetCancelable(cancelable); return this; }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogButtonType.Positive, text, handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogButtonType.Negative, text, handler);
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogButtonType.Neutral, text, handler);

            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.Items = items;
                _dialog.ItemHandler = handler;
                _dialog.CheckedItem = checkedItem;
                return this;
            }

            /// <summary>
            /// Create and Show on one Builder always return the same dialog here, unlike Android,
            /// where each create builds a new one.
            /// </summary>
            public AlertDialog Create() => _dialog;

            public AlertDialog Show()
            {
                _dialog.Show();
                return _dialog;
            }

            Builder SetButton(DialogButtonType type, string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.Buttons.RemoveAll(b => b.type == type);
                _dialog.Buttons.Add((type, text, handler));
                return this;
            }
        }
    }

    public enum ProgressDialogStyle { Spinner = 0, Horizontal = 1 }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public bool Indeterminate { get; set; }
        /// <summary>
        /// The style is ignored in this stub, unlike Android, where it picks a spinner or a
        /// horizontal bar.
        /// </summary>
        public void SetProgressStyle(ProgressDialogStyle style) { }
    }

    public class DatePickerDialog : AlertDialog
    {
        readonly EventHandler<DateSetEventArgs> _callBack;

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth)
            : base(context)
        {
            _callBack = callBack;
            Date = new DateTime(year, monthOfYear + 1, dayOfMonth);
        }

        internal DateTime Date { get; private set; }

        /// <summary>The user picks a date and confirms it.</summary>
        internal void SetDate(DateTime date)
        {
            Date = date.Date;
            _callBack?.Invoke(this, new DateSetEventArgs(Date.Year, Date.Month - 1, Date.Day));
            Dismiss();
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(int year, int monthOfYear, int dayOfMonth)
            {
                Year = year;
                MonthOfYear = monthOfYear;
                DayOfMonth = dayOfMonth;
            }
            public int Year { get; }
            public int MonthOfYear { get; }
            public int DayOfMonth { get; }
            public DateTime Date => new DateTime(Year, MonthOfYear + 1, DayOfMonth);
        }
    }
}
