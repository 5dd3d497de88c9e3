/*
 * Extends the dialog interface with an action-sheet overload taking a custom config type and
 * returning an IDisposable.
 */
using System;
using Acr.UserDialogs;
using EvbeVo.v2.Client.BusinessLogic.Dialogs;

namespace EvbeVo.v2.Client.BusinessLogic.Interfaces
{
    public interface IAPKUserDialogs : IUserDialogs
    {
        IDisposable ActionSheet(TALNOFENActionSheetConfig config);
    }
}
