/*
 * Provides change-notifying value holders and helpers for them. Observable<T> holds one value and,
 * when it changes, raises its own PropertyChanged and then calls an optional update action.
 * AutoNotifyPropertyChanged keeps one Observable per property name and wires that action to raise
 * PropertyChanged for the name on the owning object. ObservableConverter unwraps Value for type
 * conversion, and the Tools helpers unwrap values and supply generic + and - through compiled
 * expression trees, which Observable's operators use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Xml.Serialization;
namespace NorvaVia.Tools
{
    public class AutoNotifyPropertyChanged : INotifyPropertyChanged
    {
        /// <summary>
        /// Maps each property name to a boxed Observable&lt;T&gt;. A name must always be used with
        /// the same T, or the cast in getVar throws.
        /// </summary>
        Dictionary<string, object> variableDic = new Dictionary<string, object>();
        /// <summary>
        /// Creates the holder on first access, so a property reads default(T) until it is set.
        /// </summary>
        protected Observable<T> getVar<T>(string name)
        {
            if (!variableDic.ContainsKey(name))
                variableDic.Add(name, new Observable<T>(() => NotifyPropertyChanged(name)));
           return (Observable<T>)variableDic[name]; 
        }
        /// <summary>
        /// The passed Observable is not stored. A fresh holder bound to this name replaces any old
        /// one and copies only the value, so listeners on the old holder stop receiving changes.
        /// Because the fresh holder starts at default(T), setting default(T) (e.g. 0 for int)
        /// raises no notification, while null always does.
        /// </summary>
        protected void setVar<T>(string name, Observable<T> value)
        {
            if (variableDic.ContainsKey(name))
                variableDic.Remove(name);
            variableDic.Add(name, new Observable<T>(() => NotifyPropertyChanged(name)));
            ((Observable<T>)variableDic[name]).Value = value.Value;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        #endregion

    }

    public class ObservableConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Reads Value by reflection so the converter works for any Observable<T> without
            // knowing T, then lets the base converter handle the inner value.
            object o = value.GetType().GetProperty("Value").GetValue(value, null);
            return base.ConvertTo(context, culture, o, destinationType);
        }
    }

    public static class Tools
    {
        /// <summary>
        /// Anything other than Observable&lt;T&gt; is cast directly, which throws
        /// InvalidCastException when the types do not match.
        /// </summary>
        public static T TryConvertTo<T>(this object o) {
            if (o is Observable<T>)
                return (o as Observable<T>).Value;
            else return (T)o;
        }

        #region Expressions
        /// <summary>
        /// Builds and compiles an expression tree on each call, so T only needs a + operator; for
        /// types without one, Expression.Add throws InvalidOperationException. For example, Add(2,
        /// 3) returns 5.
        /// </summary>
        public static T Add<T>(T a, T b)
        {
            ParameterExpression valueA = Expression.Parameter(typeof(T), "a");
            ParameterExpression valueB = Expression.Parameter(typeof(T), "b");
            BinaryExpression body = Expression.Add(valueA, valueB);
            Func<T, T, T> add = Expression.Lambda<Func<T, T, T>>(body, valueA, valueB).Compile();
            return add(a, b);
        }

        public static T Subtract<T>(T a, T b)
        {
            ParameterExpression valueA = Expression.Parameter(typeof(T), "a");
            ParameterExpression valueB = Expression.Parameter(typeof(T), "b");
            BinaryExpression body = Expression.Subtract(valueA, valueB);
            Func<T, T, T> subtract = Expression.Lambda<Func<T, T, T>>(body, valueA, valueB).Compile();
            return subtract(a, b);
        }

        #endregion
    }
    [TypeConverter(typeof(ObservableConverter))]
    public class Observable<T> : INotifyPropertyChanged
    {
        private T _value;
        private Action _updateAction;
        public Observable(Action updateAction )
        {
            _updateAction = updateAction;
        }
        public T Value
        {
            get { return _value; }
            set
            {
                // Null always counts as a change; otherwise equal values are ignored. For example,
                // setting 5 over 5 raises nothing, while setting 6 raises Value and then runs the
                // update action.
                if (value == null || !value.Equals(_value))
                {
                    _value = value;
                    this.NotifyPropertyChanged("Value");

                    if (_updateAction!=null)
                        _updateAction();
                }
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        #endregion


        public static implicit operator Observable<T>(T value)
        {
            // Holders made by conversion have no update action, so they notify only their own
            // listeners.
            return new Observable<T>(null) { Value = value };
        }
        public static implicit operator T(Observable<T> value)
        {
            return value.Value;
        }

        #region Operators
        public static Observable<T> operator +(Observable<T> value1, Observable<T> value2)
        {
            // The result is a new holder with no update action; neither operand is changed.
            return new Observable<T>(null) { Value = Tools.Add(value1.Value, value2.Value) };
        }

        public static Observable<T> operator -(Observable<T> value1, Observable<T> value2)
        {
            return new Observable<T>(null) { Value = Tools.Subtract(value1.Value, value2.Value) };
        }
        #endregion
    }
}
