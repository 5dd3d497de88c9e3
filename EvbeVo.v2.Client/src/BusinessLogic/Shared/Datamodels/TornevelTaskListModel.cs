/*
 * Wraps a task for list display, showing its date as dd-MM-yyyy and its remark. Icon and color
 * depend only on Completed; a null Task gives null text and the not-completed glyph and light
 * gray.
 */
using EvbeVo.v2.Client.Domain.Entities;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.BusinessLogic.Shared.Datamodels;

public class TornevelTaskListModel
{
    public task Task { get; set; }

    public TornevelTaskListModel()
    {

    }

    public TornevelTaskListModel(task tornevelTask)
    {
        Task = tornevelTask;
    }

    public string FormattedDate => Task?.Date.ToString("dd-MM-yyyy"); 
    public string Remark => Task?.Remark;

    [Reactive]
    public string Icon => GetIcon();

    [Reactive]
    public Color IconColor => GetIconColor();

    /// <summary>
    /// A null Task or a false Completed both take the second branch.
    /// </summary>
    string GetIcon()
        => Task?.Completed ?? false
            ? "\xF00C"

            : "\xF128";

    Color GetIconColor()
        => Task?.Completed ?? false
            ? Color.LimeGreen

            : Color.LightGray;

}
