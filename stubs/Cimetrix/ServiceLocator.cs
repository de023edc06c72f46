// Stand-in for Cimetrix's framework (Cimetrix.Library): a small working replacement with only what src/ calls.
using System;

namespace Cimetrix.Library
{
    /// <summary>One instance of TImplementation, made on first use and handed out as TInterface.</summary>
    public static class ServiceLocator<TInterface, TImplementation> where TImplementation : TInterface, new()
    {
        private static readonly Lazy<TInterface> mService = new Lazy<TInterface>(() => new TImplementation());

        public static TInterface Service => mService.Value;
    }
}
