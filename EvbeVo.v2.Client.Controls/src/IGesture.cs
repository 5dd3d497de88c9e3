namespace EvbeVo.v2.Client.Controls
{
    /// <summary>
    /// A gesture handler in the shape of ICommand, with the recognized gesture passed beside the
    /// parameter.
    /// </summary>
    public interface IGesture
    {
        void ExecuteGesture(GestureResult result, object param);

        bool CanExecuteGesture(GestureResult result, object param);
    }
}
