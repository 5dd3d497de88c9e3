/*
 * Holds one KeuringsResultaatBevindingen together with an image loaded from a file path and a
 * title taken from its Opmerking, for display in a Xamarin.Forms list. Each property setter raises
 * PropertyChanged only when the stored value actually changes, so bound views refresh without
 * redundant notifications.
 */
using System;
using System.CodeDom.Compiler;
#nullable enable
using System.ComponentModel;
using EvbeVo.v2.Client.Domain.Entities;

using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.KeuringsResultaat;

public class BevindingListItem : INotifyPropertyChanged
{
    private KeuringsResultaatBevindingen? _bevinding;

    private ImageSource? _image;

    private string? _imageTitle;

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Values are assigned through the properties, so the change logic runs, but no handler can be
    /// attached yet during construction. A null bevinding leaves ImageTitle null.
    /// </summary>
    public BevindingListItem(KeuringsResultaatBevindingen bevinding, string photoPath)
    {
        Bevinding = bevinding;
        Image = ImageSource.FromFile(photoPath);
        ImageTitle = bevinding?.Opmerking;
    }

    public KeuringsResultaatBevindingen? Bevinding
    {
        get => _bevinding;
        set
        {
            // Static object.Equals treats two nulls as equal and otherwise defers to the entity's
            // Equals; an equal value returns before the event.
            if (Equals(_bevinding, value))
            {
                return;
            }

            _bevinding = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Bevinding)));
        }
    }

    public ImageSource? Image
    {
        get => _image;
        set
        {
            if (Equals(_image, value))
            {
                return;
            }

            _image = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Image)));
        }
    }

    public string? ImageTitle
    {
        get => _imageTitle;
        set
        {
            // string.Equals compares ordinally and case-sensitively, so a title differing only in
            // case still counts as a change.
            if (string.Equals(_imageTitle, value))
            {
                return;
            }

            _imageTitle = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(ImageTitle)));
        }
    }

    /// <summary>
    /// With no subscribers the null-conditional call does nothing.
    /// </summary>
    protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
    {
        PropertyChanged?.Invoke(this, eventArgs);
    }
}
