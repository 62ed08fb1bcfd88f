/*
 * Exposes read-only text for an about view: a fixed program name, and either the licensee name or
 * a localized "Unregistered" label, chosen by the licence check on each read.
 */
using GalaSoft.MvvmLight;
using WinLep.Common;
using WinLep.Licensing;

namespace LeptonUI.About
{
    class AboutViewModel : ViewModelBase
    {
        public string ProgramName
        {
            get
            {
                return "France/Benelux file";
            }
        }

        public string RegisterInfo
        {
            get
            {
                if (LicenceManager.IsLicensed())
                {
                    return LicenceManager.LicensedTo;
                }
                else
                {
                    return Helpers.GetResourceString("Unregistered");
                }

            }
        }
    }
}
