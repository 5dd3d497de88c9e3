namespace EvbeVo.v2.Client.ViewModels.Misc
{
    /// <summary>
    /// State of a command the screen shows as an icon (SendEmailView: 1 sync, 2 check, 3 times;
    /// 0, before the first send, a question mark).
    /// </summary>
    public enum ECommandState
    {
        InProgress = 1,
        Done = 2,
        Error = 3
    }
}
