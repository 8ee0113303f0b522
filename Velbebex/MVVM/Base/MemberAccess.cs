/*
 * Resolves a lambda that reads a property or field into that member and the object it is read
 * from, then gets, sets and describes the member by reflection. The target expression is evaluated
 * once, when the access is built, so later reads and writes go to that same object even if the
 * lambda would now reach a different one.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Velbebex.MVVM.Base
{
    /// <summary>
    /// The property or field named by a lambda such as <c>() => field.StringValue</c>, on the
    /// object the lambda reads it from. A value-type member arrives wrapped in a Convert node.
    /// </summary>
    internal sealed class MemberAccess
    {
        private readonly MemberInfo _member;
        private readonly object _target;

        private MemberAccess(MemberInfo member, object target)
        {
            _member = member;
            _target = target;
        }

        public string Name => _member.Name;

        /// <summary>
        /// The member is always a property or a field because TryFrom rejects anything else, so the
        /// field cast is the fallback.
        /// </summary>
        public Type Type => (_member as PropertyInfo)?.PropertyType ?? ((FieldInfo)_member).FieldType;

        /// <summary>
        /// A readonly field counts as not writable, as does a property without a setter.
        /// </summary>
        public bool CanWrite => (_member as PropertyInfo)?.CanWrite ?? !((FieldInfo)_member).IsInitOnly;

        public static MemberAccess From(LambdaExpression expression)
        {
            var access = TryFrom(expression);
            if (access == null)
                throw new ArgumentException("The expression does not name a property or field", nameof(expression));
            return access;
        }

        public static MemberAccess TryFrom(LambdaExpression expression)
        {
            var body = expression?.Body;
            var member = body as MemberExpression ?? (body as UnaryExpression)?.Operand as MemberExpression;
            if (!(member?.Member is PropertyInfo || member?.Member is FieldInfo))
                return null;
            // A static member has no target expression, so its target stays null. Otherwise the
            // target is compiled and run now: for () => field.StringValue, field is read once
            // here.
            var target = member.Expression == null ? null : Expression.Lambda(member.Expression).Compile().DynamicInvoke();
            return new MemberAccess(member.Member, target);
        }

        public object Get()
        {
            return _member is PropertyInfo property ? property.GetValue(_target) : ((FieldInfo)_member).GetValue(_target);
        }

        public void Set(object value)
        {
            if (_member is PropertyInfo property)
                property.SetValue(_target, value);
            else
                ((FieldInfo)_member).SetValue(_target, value);
        }
    }
}
