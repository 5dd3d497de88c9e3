// Stand-in for Xamarin.Essentials' exceptions (the served package throws on this host): the ones
// the app catches around its location and launcher calls. The host's stand-ins raise none of them:
// the features are there, enabled and permitted.
using System;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message = null) : base(message)
        {
        }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException(string message = null) : base(message)
        {
        }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message = null) : base(message)
        {
        }
    }
}
