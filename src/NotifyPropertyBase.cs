using System.ComponentModel;
using QUADATO.Harness.Common.Extensions;

namespace QUADATO.Harness.Common
{
	public abstract class NotifyPropertyBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string property)
		{
			// Raises PropertyChanged with this object as sender and the given property name.
			PropertyChanged.Fire(this, property);
		}
	}
}
