using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using GalbeLix.DoNotCallListRegistryCheck.DNCEngine;

namespace GalbeLix.DNC.UI
{
    /// <summary>
    /// The licence and list state that the windows share; each change is raised by its property
    /// name.
    /// </summary>
    public class ApplicationStatus : INotifyPropertyChanged
    {
        private LicenseType _registrationStatus = LicenseType.Lite;
        private DncListStatus _dncListStatus;

        public static ApplicationStatus Default { get; } = new ApplicationStatus();

        public event PropertyChangedEventHandler PropertyChanged;

        public LicenseType RegistrationStatus
        {
            get => _registrationStatus;
            set
            {
                _registrationStatus = value;
                OnPropertyChanged();
            }
        }

        public bool AcceptedEula { get; set; }

        public DncListStatus DncListStatus
        {
            get => _dncListStatus;
            private set
            {
                _dncListStatus = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A government list counts as expired at the engine's MaxListAge or older, as the engine
        /// counts it in a lookup.
        /// </summary>
        public void UpdateListAge()
        {
            var engine = PelvoLinDncEngine.Default;
            var ages = engine.GetDncAreaCodeLists(ListType.Ftc).Values;
            if (ages.Count == 0)
                DncListStatus = DncListStatus.NoListsFound;
            else if (ages.Any(age => age >= engine.MaxListAge))
                DncListStatus = DncListStatus.NotAllListsUpToDate;
            else
                DncListStatus = DncListStatus.AllListsUpToDate;
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
