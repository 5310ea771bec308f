/*
 * Contract for supplying custom commands, either for a selection of items or for an IWork.
 */
using System.IO.Tools;

namespace NorvaVia.IO.COFE
{
    public interface ICustomCommandProviderExA
    {
        CustomCommandExA[] QueryCustomCommand(IFileSystemInfoExA[] items, out bool customMenuOnly, out string[] disabledItems);
        Command.CustomCommandWork[] QueryCustomCommand(IWork work);
    }
}
