/*
 * Contract through which callers hand an exception to an implementation for handling.
 */
using System;

namespace EvbeVo.v2.Client.Extensions.Helper
{
    public interface IErrorHandler
    {
        void HandleError(Exception ex);
    }
}
