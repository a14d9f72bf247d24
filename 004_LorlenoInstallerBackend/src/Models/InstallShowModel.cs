/*
 * Holds one install item's display name and status for a bound UI, and raises PropertyChanged when
 * either value actually changes.
 */
using System;
using System.ComponentModel;
using Lorleno.Installer.Backend.Enums;

namespace Lorleno.Installer.Backend.Models
{
    public class InstallShowModel : INotifyPropertyChanged
    {
        #region Fields
        private string _installName;
        private InstallerStatus _installStatus;

        public InstallShowModel(String name)
        {
            _installName = name;
            // New items start as NotStarted.
            _installStatus = InstallerStatus.NotStarted;
        }

        #endregion

        #region Properties

        public event PropertyChangedEventHandler PropertyChanged;

        public string InstallName
        {
            get { return _installName; }
            set
            {
                // Setting the same value again raises no event.
                if (_installName != value)
                {
                    _installName = value;
                    OnPropertyChanged("InstallName");
                }
            }
        }

        public InstallerStatus InstallStatus
        {
            get { return _installStatus; }
            set
            {
                if (_installStatus != value)
                {
                    _installStatus = value;
                    // The string passed must match the property name exactly, or bound views miss
                    // the update.
                    OnPropertyChanged("InstallStatus");
                }
            }
        }


        private void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first, so an unsubscribe on another thread between
            // the check and the call cannot null it out.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
