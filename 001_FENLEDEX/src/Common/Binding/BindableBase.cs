using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace FENLEDEX.Common.Binding
{
    /// <summary>
    /// プロパティ変更通知の基底クラス
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        /// <summary>
        /// プロパティ変更イベント
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 値が変わったときだけ設定して通知する
        /// </summary>
        /// <returns>変更した（true）/同じ値（false）</returns>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // When the stored value already equals the new one, nothing is assigned and no event
            // fires, so setting the same value again never notifies listeners.
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// 値が変わったときだけ設定し、onChangedを呼んでから通知する
        /// </summary>
        /// <returns>変更した（true）/同じ値（false）</returns>
        protected bool SetProperty<T>(ref T storage, T value, Action onChanged, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            // The new value is stored before onChanged runs, so the callback sees it. The event is
            // raised afterwards, so listeners also see whatever state the callback derived.
            storage = value;
            onChanged?.Invoke();
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// 値が変わったときだけ設定し、式で指定したプロパティの変更を通知する
        /// </summary>
        /// <returns>変更した（true）/同じ値（false）</returns>
        protected bool SetProperty<T>(ref T storage, T value, Expression<Func<T>> propertyExpression)
        {
            // Takes the property name from a lambda such as () => Title. A body that is not a
            // plain member access fails the cast and throws InvalidCastException.
            return SetProperty(ref storage, value, ((MemberExpression)propertyExpression.Body).Member.Name);
        }

        /// <summary>
        /// プロパティ変更を通知する
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The event sender is the instance itself. A null propertyName is passed through
            // unchanged.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
