/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time and loaded when
 * constructed.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.KeuringsObject;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class KeuringsObjectView : ContentPage
{
    public KeuringsObjectView()
    {
        try
        {
            InitializeComponent();
        }
        catch (Exception)
        {
            // Rethrowing with a bare throw keeps the exception's original stack trace for callers.
            throw;
        }
    }
}
