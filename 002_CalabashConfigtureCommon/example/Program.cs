/*
 * Prints two shared constants: the server domain as text and the startup hotkey as uppercase
 * hexadecimal.
 */
using System;
using Calabash.Configture.Common.WMsg;

namespace Calabash.Configture.Common.Example
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("UC_SERVER_DOMAIN: {0}", Domain.UC_SERVER_DOMAIN);
            Console.WriteLine("STARTUP_HOTKEY: 0x{0:X}", UCWMessage.STARTUP_HOTKEY);
        }
    }
}
