/*
 * Builds the SimpleIoc container once, in the static constructor, and exposes the registered view
 * models as properties for XAML binding. SimpleIoc caches each factory result, so every property
 * returns the same instance on each access. IDataService resolves to that same cached DataService.
 */
using DataAccess;
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;
using ZonalOCR.DataAccess;

namespace ZonalOCR.ViewModels
{
    public class ViewModelLocator
    {
        static ViewModelLocator()
        {
            // The single mediator instance is passed to DataService, MainViewModel and LoginModel,
            // so all three share it.
            var registrationMediator = new RegistrationMediator();

            // Points ServiceLocator.Current at SimpleIoc.Default; the properties below resolve
            // through it.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // Services registration
            SimpleIoc.Default.Register<DataService>(() => new DataService(registrationMediator));
            // The interface factory returns the cached DataService, so the interface and the class
            // give one shared object.
            SimpleIoc.Default.Register<IDataService>(() => SimpleIoc.Default.GetInstance<DataService>());

            SimpleIoc.Default.Register<MainViewModel>(() =>
                new MainViewModel(SimpleIoc.Default.GetInstance<IDataService>(), registrationMediator));

            SimpleIoc.Default.Register<LoginModel>(() =>
               new LoginModel(registrationMediator));

            SimpleIoc.Default.Register<SelectLocationDialogModel>(() =>
               new SelectLocationDialogModel(SimpleIoc.Default.GetInstance<IDataService>()));

            SimpleIoc.Default.Register<SaveOnlineDialogModel>(() =>
               new SaveOnlineDialogModel(SimpleIoc.Default.GetInstance<IDataService>()));
        }

        public MainViewModel MainContext
        {
            get { return ServiceLocator.Current.GetInstance<MainViewModel>(); }
        }

        public LoginModel LoginContext
        {
            get { return ServiceLocator.Current.GetInstance<LoginModel>(); }
        }

        public SelectLocationDialogModel SelectLocationDialogContext
        {
            get { return ServiceLocator.Current.GetInstance<SelectLocationDialogModel>(); }
        }

        public SaveOnlineDialogModel SaveOnlineDialogContext
        {
            get { return ServiceLocator.Current.GetInstance<SaveOnlineDialogModel>(); }
        }

        public static void Cleanup()
        {
            // Only MainViewModel is cleaned up; resolving it here creates it if nothing has
            // requested it yet.
            ServiceLocator.Current.GetInstance<MainViewModel>().Cleanup();
        }
    }
}
