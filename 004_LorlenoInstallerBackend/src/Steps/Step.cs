/*
 * Base for wizard steps. It keeps a busy flag: setting IsBusy pushes the flag to Parent, and an
 * IsBusy change notification from the source copies it back from Parent. CanBack and CanNext are
 * off while busy, and CanNext also needs Parent.IsValid. Subclasses override these flags and Name
 * to shape navigation.
 */
using System.ComponentModel;
using Lorleno.Common.Helpers;
using Lorleno.Installer.Backend;

namespace Lorleno.Installer.Backend.Steps
{
	public abstract class Step : IStep
	{
		private bool _isSourceBusy;
		private bool _isInstallStep;

		public event PropertyChangedEventHandler PropertyChanged;

		public abstract string Name { get; }

		public IStepControl Parent { get; set; }

		public virtual bool CanBack
		{
			get { return !_isSourceBusy; }
		}

		public virtual bool CanNext
		{
			get { return !_isSourceBusy && Parent.IsValid; }
		}

		public virtual bool IsActionStep
		{
			get { return false; }
		}

		public virtual bool IsInstallStep
		{
			get { return _isInstallStep; }
			set { _isInstallStep = value; }
		}

		public string InstallText { get; set; }

		public bool IsBusy
		{
			get { return _isSourceBusy; }
			set
			{
				// Skipping unchanged values avoids pushing the same state to Parent again.
				if (_isSourceBusy == value)
				{
					return;
				}
				_isSourceBusy = value;
				Parent.IsBusy = value;
			}
		}

		public virtual bool IsFinalStep
		{
			get { return false; }
		}

		public virtual bool IsFirstStep
		{
			get { return false; }
		}

		public virtual string Title
		{
			get { return "LORLENO"; }
		}

		public virtual bool OnActivate()
		{
			return true;
		}

		public virtual bool OnDeactivate()
		{
			return true;
		}

		protected virtual void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsBusy")
			{
				_isSourceBusy = Parent.IsBusy;
			}

			// Every source property change raises CanNext again, since validity may have changed
			// with it.
			RaisePropertyChanged("CanNext");
		}

		protected virtual void RaisePropertyChanged(string name)
		{
			PropertyChanged.Raise(this, new PropertyChangedEventArgs(name));
		}
	}
}
