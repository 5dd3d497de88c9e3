/*
 * Four attached bindable properties hold a click command, a long-click command and a parameter for
 * each on any bindable object, and static get/set pairs read and write them through GetValue and
 * SetValue. The effect class itself keeps no other state, so the values set on a view are what any
 * consumer of these properties reads back.
 */
using System.Windows.Input;

using Xamarin.Forms;

namespace EvbeVo.v2.Client.Controls
{
  /// <summary>
  /// Attachable tap and long-press commands for any view; platform code resolves this effect by the
  /// "EvbeVo.LongPressedEffect" id, so renaming it unlinks the handlers.
  /// </summary>
  public class LongPressedEffect : RoutingEffect
  {
    /// <summary>
    /// Defaults to null, so a view that never had a long-click command set returns null from
    /// GetLongClickCommand.
    /// </summary>
    public static readonly BindableProperty LongClickCommandProperty =
      BindableProperty.CreateAttached("LongClickCommand", typeof(ICommand), typeof(LongPressedEffect),
        default(ICommand));

    /// <summary>
    /// Typed as object, so any value can be stored as the parameter; the default is null.
    /// </summary>
    public static readonly BindableProperty LongClickCommandParameterProperty =
      BindableProperty.CreateAttached("LongClickCommandParameter", typeof(object), typeof(LongPressedEffect),
        default(object));

    public static readonly BindableProperty ClickCommandProperty =
      BindableProperty.CreateAttached("ClickCommand", typeof(ICommand), typeof(LongPressedEffect),
        default(ICommand));

    public static readonly BindableProperty ClickCommandParameterProperty =
      BindableProperty.CreateAttached("ClickCommandParameter", typeof(object), typeof(LongPressedEffect),
        default(object));

    /// <summary>
    /// The parameterless constructor lets the effect be created directly in a view's Effects
    /// collection.
    /// </summary>
    public LongPressedEffect() : base("EvbeVo.LongPressedEffect")
    {
    }

    public static ICommand GetLongClickCommand(BindableObject view)
    {
      // The cast holds because the property was created with type ICommand; an unset property
      // returns the null default.
      return (ICommand)view.GetValue(LongClickCommandProperty);
    }

    public static void SetLongClickCommand(BindableObject view, ICommand value)
    {
      view.SetValue(LongClickCommandProperty, value);
    }

    public static object GetLongClickCommandParameter(BindableObject view)
    {
      // Returned as a plain object; the command that receives it decides what it means.
      return view.GetValue(LongClickCommandParameterProperty);
    }

    public static void SetLongClickCommandParameter(BindableObject view, object value)
    {
      view.SetValue(LongClickCommandParameterProperty, value);
    }

    public static ICommand GetClickCommand(BindableObject view)
    {
      return (ICommand)view.GetValue(ClickCommandProperty);
    }

    public static void SetClickCommand(BindableObject view, ICommand value)
    {
      view.SetValue(ClickCommandProperty, value);
    }

    public static object GetClickCommandParameter(BindableObject view)
    {
      return view.GetValue(ClickCommandParameterProperty);
    }

    public static void SetClickCommandParameter(BindableObject view, object value)
    {
      view.SetValue(ClickCommandParameterProperty, value);
    }
  }
}
