using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace LeptonUI.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // The provider is set before registration, so Main resolves through SimpleIoc.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // With the default registration, every read of Main returns the same instance.
            SimpleIoc.Default.Register<MainViewModel>();
        }

        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public static void Cleanup()
        {
        }
    }
}
