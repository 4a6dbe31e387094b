/*
 * Raises AfterModified once, on the first property change notification, and then records that the
 * object has been modified.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using QUADATO.Harness.Common.Extensions;

namespace QUADATO.Harness.Common
{
	public abstract class NotifyPropertyOnce : NotifyPropertyBase
	{
		protected bool _isModified = false;
		public event EventHandler AfterModified;
		protected override void OnPropertyChanged(string property)
		{
			if (!_isModified)
			{
				OnAfterModified();
			}
			base.OnPropertyChanged(property);
		}
		public void OnPropertyChangedAuto([CallerMemberName]string property = "")
		{
			OnPropertyChanged(property);
		}
		public void OnPropertyChangedExpr<TProperty>(Expression<Func<TProperty>> expression)
		{
			// The cast works only for a body that is a member access, such as () => Name. Any
			// other lambda body throws InvalidCastException.
			var memberExpression = (MemberExpression)expression.Body;
			OnPropertyChanged(memberExpression.Member.Name);
		}
		protected virtual void OnAfterModified()
		{
			_isModified = true;
			AfterModified.Fire(this, EventArgs.Empty);
		}
		public bool IsModified => _isModified;
	}
}
