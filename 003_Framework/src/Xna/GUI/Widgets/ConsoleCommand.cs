/*
 * Describes one console command: its name, help text, handler and the types its arguments are
 * parsed into. A second constructor copies an existing command, and two methods build the text
 * that help listings print.
 */
using System;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
    public class ConsoleCommand
    {
        public string Command;
        public string Help;
        public ConsoleCommandDelegate Function;
        public Type[] Types;
        public object[] Args;
        public long Source;

        //Clone command
        public ConsoleCommand(ConsoleCommand cloneSource)
        {
            Command = cloneSource.Command;
            Help = cloneSource.Help;
            Function = cloneSource.Function;
            Types = cloneSource.Types;
            Args = cloneSource.Args;
        }
 
        //Create command
        public ConsoleCommand(string command, string help, ConsoleCommandDelegate func, params Type[] types)
        {
            // Names are stored lowercased, so command lookup ignores case.
            Command = command.ToLowerInvariant();
            Help = help;
            Function = func;
            Types = types;
        }
 
        //Gets the command and args
        public string GetSignature()
        {
            // For a command "add" with types Int32 and Int32 this gives "add [Int32] [Int32]".
            string args = Command;
            foreach (Type t in Types)
            {
                args += " [" + t.Name + "]";
            }
            return args;
        }
 
        //Shows args and help
        public string GetHelpString()
        {
            // When StringExtensions.IsNullOrEmpty reports Help as empty, the fixed fallback text
            // is shown instead.
            return GetSignature() + ": " +
                (!StringExtensions.IsNullOrEmpty(Help) ? Help : "no help available");
        }
    }
}
