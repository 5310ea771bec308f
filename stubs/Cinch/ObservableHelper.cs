// Replacement for Cinch.ObservableHelper of the MVVM library Cinch: holds only the members called.
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Cinch
{
    public static class ObservableHelper
    {
        /// <summary>Event args naming the property the lambda reads (x => x.Name).</summary>
        public static PropertyChangedEventArgs CreateArgs<T>(Expression<Func<T, object>> propertyExpression)
        {
            Expression body = propertyExpression.Body;
            UnaryExpression convert = body as UnaryExpression; // value types are boxed: Convert(x.Name)
            if (convert != null)
                body = convert.Operand;
            return new PropertyChangedEventArgs(((MemberExpression)body).Member.Name);
        }
    }
}
