using GalaSoft.MvvmLight;
using LeptonUI.Utilities;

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
                // The licence holder is shown only when registered. Otherwise the localised
                // "Unregistered" text is shown.
                if (License.IsRegistered())
                {
                    return License.RegisteredTo;
                }
                else
                {
                    return Utils.GetText("Unregistered");
                }

            }
        }
    }
}
