/*
 * Holds a bindable logged-in flag that starts false and turns true once Login is given the one
 * accepted password.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace NetSerial.Managers
{
    class Users : INotifyPropertyChanged
    {
        // Properties for Binding ------------------------------------------------------------------------------------------
        private bool _isLogged;

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
        }
        public void PublicNotify(string str)
        {
            NotifyPropertyChanged(str);
        }

        /// <summary>
        /// The setter always raises PropertyChanged, so each explicit notify call after it raises
        /// the same event a second time.
        /// </summary>
        public bool isLogged
        {
            get => this._isLogged;
            set
            {
                this._isLogged = value;
                NotifyPropertyChanged("isLogged");
            }
        }



        public Users()
        {
            this.isLogged = false;
            NotifyPropertyChanged("isLogged");
        }


        // Login Methods
        public bool Login(string pass)
        {

            // string.Equals here is an ordinal, case-sensitive comparison; a null pass throws
            // instead of returning false, and a wrong password leaves isLogged unchanged.
            if (pass.Equals("PASSWORD_PLACEHOLDER"))
            {
                this.isLogged = true;
                NotifyPropertyChanged("isLogged");
                return true;
            }
            else
                return false;

        }
    }
}
