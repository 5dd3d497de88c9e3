/*
 * Exposes static ICommand instances that views can bind to for navigation. When run, each command
 * asks the shared Navigator for a target view model type, can set a parameter on it, and
 * navigates. The commands are built when the class is first initialized but only read Navigator
 * when they run, so Navigator has to be assigned before any command runs.
 */
using System.Windows.Input;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.ViewModels.Conductors;
using EvbeVo.v2.Client.ViewModels.Contact;
using EvbeVo.v2.Client.ViewModels.Documentbeheer;
using EvbeVo.v2.Client.ViewModels.Misc;
using EvbeVo.v2.Client.ViewModels.ServiceOrder;
using Caliburn.Micro.Xamarin.Forms;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.Static
{
    public static class Commands
    {
        /// <summary>
        /// Null until assigned from outside; running any command before then throws a
        /// NullReferenceException.
        /// </summary>
        public static IModalNavigationService Navigator;

        private static void NavigateTo<T>()
        {
            Navigator.For<T>()
                .Navigate(true);
        }

        public static ICommand NavigateToContactInfoCommand = new Command(NavigateTo<ContactInfoViewModel>);
        public static ICommand NavigateToSendEmailCommand = new Command(NavigateTo<SendEmailViewModel>);
        public static ICommand NavigateToServiceOrderCountCommand = new Command(NavigateTo<ServiceOrderCountViewModel>);
        public static ICommand NavigateToDocumentBeheerCommand = new Command(NavigateTo<DocumentBeheerTreeViewModel>);

        /// <summary>
        /// Opens the same tree view model as NavigateToDocumentBeheerCommand, but sets IsProject to
        /// true before navigating.
        /// </summary>
        public static ICommand NavigateToProjectDocumentBeheerCommand = new Command(() =>
        {
            Navigator.For<DocumentBeheerTreeViewModel>()
                .WithParam(x => x.IsProject, true)
                .Navigate(true);
        });

        /// <summary>
        /// NAvigates to the <see cref="KeuringsObjectLocatieConductorViewModel"/>
        /// The conductor who coordinates the different pages for the locatie In Boomstructuur
        /// </summary>
        public static ICommand NavigateToLoctionTreeRelationCommand = new Command(() =>
        {
            Navigator.For<KeuringsObjectLocatieConductorViewModel>()
                .WithParam(x => x.RelatieBoom,true)
                .Navigate(true);
        });
    }
}
