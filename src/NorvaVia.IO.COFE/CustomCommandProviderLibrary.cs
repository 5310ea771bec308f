using System.Collections.Generic;

namespace NorvaVia.IO.COFE
{
    /// <summary>The registered command providers: the menus ask every one of them.</summary>
    public static class CustomCommandProviderLibrary
    {
        static List<ICustomCommandProviderExA> _providers = new List<ICustomCommandProviderExA>();

        public static void Register(ICustomCommandProviderExA provider)
        {
            lock (_providers)
                if (!_providers.Contains(provider))
                    _providers.Add(provider);
        }

        /// <summary>
        /// The commands of every provider, in the order they registered; customMenuOnly when any
        /// provider asks it, and the disabled captions of all of them.
        /// </summary>
        public static CustomCommandExA[] QueryCustomCommand(IFileSystemInfoExA[] items, out bool customMenuOnly, out string[] disabledItems)
        {
            List<CustomCommandExA> commands = new List<CustomCommandExA>();
            List<string> disabled = new List<string>();
            customMenuOnly = false;
            ICustomCommandProviderExA[] providers;
            lock (_providers) providers = _providers.ToArray();
            foreach (ICustomCommandProviderExA provider in providers)
            {
                bool menuOnly;
                string[] providerDisabled;
                commands.AddRange(provider.QueryCustomCommand(items, out menuOnly, out providerDisabled));
                customMenuOnly |= menuOnly;
                disabled.AddRange(providerDisabled);
            }
            disabledItems = disabled.ToArray();
            return commands.ToArray();
        }
    }
}
