using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace _123Helpers
{
	/// <summary>
	/// Base of the models and view models: sets a backing field and raises PropertyChanged only
	/// when the value changes. The property is named by an expression or by the caller.
	/// </summary>
	public class BaseObject : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaiseAndSetIfChanged<T>(Expression<Func<T>> property, ref T field, T value)
		{
			RaiseAndSetIfChanged(ref field, value, GetName(property));
		}

		protected bool RaiseAndSetIfChanged<T>(ref T field, T value, Expression<Func<T>> property)
		{
			return RaiseAndSetIfChanged(ref field, value, GetName(property));
		}

		protected bool RaiseAndSetIfChanged<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals(field, value))
			{
				return false;
			}

			field = value;
			RaisePropertyChanged(propertyName);
			return true;
		}

		protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
		{
			RaisePropertyChanged(GetName(property));
		}

		protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		static string GetName<T>(Expression<Func<T>> property)
		{
			return ((MemberExpression)property.Body).Member.Name;
		}
	}
}
