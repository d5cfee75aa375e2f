/*
 * Builds an in-game console: a text box at the bottom for input and a label above it showing the
 * lines of a BufferLogger. Pressing Enter matches the typed line against registered commands,
 * parses its arguments with type converters and calls the handler. When the logger's buffer
 * changes, only a dirty flag is set, and Update redraws the label at most once per 0.1 seconds. A
 * redraw reads the buffer under its SyncRoot lock and swaps in any reserved lines. If asked, the
 * logger is also registered as a Dev listener, and Dispose unregisters it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using Galsavel.Framework.IO;
using Galsavel.Framework.Xna.Fonts;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Galsavel.Framework.Reflection;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
    public class ConsoleWidget : FrameWidget, IDisposable
    {
        private BufferLogger logger;
        private bool hookDev;
 
        private Label output;
        private TextBox input;
 
        /// <summary>
        /// The constructor adds "help" first, and ConfirmCommand relies on it staying at index 0.
        /// </summary>
        private List<ConsoleCommand> commands;
 
        /// <summary>
        /// Set by the logger's change event and by SetLine, and cleared by Refresh; volatile so a
        /// change flagged outside Update is still seen.
        /// </summary>
        private volatile bool dirty;
        private TimeSpan updateFrequency = TimeSpan.FromSeconds(0.1);
        private TimeSpan lastUpdate;

        /// <summary>
        /// Keys are row numbers counted from the top of the output, where 0 is the top row, once
        /// the buffer holds Capacity lines; the values replace the logged text on those rows.
        /// </summary>
        private Dictionary<int, string> reservedLines;
 
        public ConsoleWidget(Font font, float fontSize, int x, int y, int width, int capacity,
            float opacity = 0.66f, bool hookDev = false) : base(Color.Black, x, y, width, 0, opacity)
        {
            this.Font = font;
            this.fontSize = fontSize;
            this.hookDev = hookDev;
 
            Padding padding = new Padding(5);
 
            //Add input box
            input = new TextBox(Font, fontSize, 0, 0, width, false, false, false);
            input.StripControlCodes = true;
 
            //Set size
            SetHeight(input.Height + (Font.GetLineSize(fontSize) * capacity) + padding.Y);
 
            //Reposition input box
            input.SetPosition(input.X, Height - input.Height);
            input.OnKeyPress += new KeyPress(input_OnKeyPress);
            AddChild(input);
 
            // The output fills all the space above the input box.
            output = new Label("", Font, fontSize, 0, 0, width, Height - input.Height,
                padding, false, false, false, false, false);
            output.TextAlign = new TextAlign(HorizontalAlign.Left, VerticalAlign.Bottom);
            AddChild(output);
 
            //Create a logger capable of fitting how many lines we can actually fit
            logger = new BufferLogger(Calc.Floor(output.Height / Font.GetLineSize(fontSize)));
            logger.OnBufferChange += new BufferChangeDelegate(logger_OnBufferChange);
 
            //Setup commands
            commands = new List<ConsoleCommand>();
            // Registered first, so it ends up at commands[0].
            AddCommand("help", "Shows help (I know, you must be so surprised). Typing help before another " + 
                "command shows help for that command instead", HelpCommand);

            reservedLines = new Dictionary<int, string>();
 
            //Pad the buffer
            
            for (int i = 0; i < logger.Buffer.Capacity; i++)
            {
                logger.WriteLine("");
            }
 
            //Listen to Dev
            if (hookDev)
            {
                Dev.RegisterListener(logger);
            }
        }



        /// <summary>
        /// Lists command signatures in alphabetical order, joined by commas and wrapped so that
        /// each logged line fits the output's usable width.
        /// </summary>
        private void HelpCommand(ConsoleCommand command, object[] args)
        {
            string line = "Available commands: ";
            int lineWidth = Font.CalcWidth(line, fontSize);
            string cmdLine = line;
            foreach(ConsoleCommand cmd in commands.OrderBy(x => x.Command))
            {
                string sig = cmd.GetSignature();
                int width = Font.CalcWidth(sig + ", ", fontSize);
                // If the next entry would reach the width, the current line is written with a
                // trailing comma, and the entry starts an indented new line.
                if(lineWidth + width >= output.Width - output.TextPadding.X)
                {
                    logger.WriteLine(cmdLine + ",");
                    cmdLine = "   " + sig;
                    lineWidth = Font.CalcWidth(cmdLine, fontSize);
                }
                else 
                {
                    // Skips the comma right after the "Available commands: " heading.
                    if(!cmdLine.IsNullOrEmpty() && cmdLine != line)
                    {
                        cmdLine += ", ";
                    }
                    cmdLine += sig;
                    lineWidth += width;
                }
            }
            if(!cmdLine.IsNullOrEmpty())
            {
                logger.WriteLine(cmdLine);
            }
        }




        //Event handlers

        private bool input_OnKeyPress(Widget source, char c, ref bool cancel)
        {
            // Enter can arrive as a carriage return (13) or a line feed. Both Enter and Esc set
            // cancel, but only Esc returns false.
            if(c == 13 || c == '\n') //Enter
            {
                this.input.Unfocus();
                ConfirmCommand();
                cancel = true;
            }
            else if(c == 27) //Esc
            {
                input.Unfocus(); //Unfocus the console
                cancel = true;
                //Don't want underlying widgets to respond to the esc key
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only marks the output as stale, so a burst of writes leads to a single redraw in Update.
        /// </summary>
        private void logger_OnBufferChange(BufferLogger logger)
        {
            this.dirty = true;
        }




        protected void Refresh()
        {
            StringBuilder sb = null;
            int i;
            bool locked = false;
            try
            {
                // Taking the lock with a ref flag lets finally release it only if it was taken.
                Monitor.Enter((this.logger.Buffer.SyncRoot), ref locked);
            
                sb = new StringBuilder();
                // Lines are numbered downward while each one is put at the front. For lines a, b,
                // c this gives a=2, b=1, c=0, and the text reads c, b, a from the top.
                i = this.logger.Buffer.Capacity - 1;
                foreach (string line in this.logger.Buffer)
                {
                    if(this.reservedLines.ContainsKey(i))
                    {
                        // Clipping to the usable width keeps each entry on one display row.
                        sb.Insert(0, Environment.NewLine + this.Font.ClipString(this.reservedLines[i], 
                            this.fontSize, this.output.Width - this.output.TextPadding.X));
                    }
                    else
                    {
                        sb.Insert(0, Environment.NewLine + this.Font.ClipString(line, 
                            this.fontSize, this.output.Width - this.output.TextPadding.X));
                    }
                    i--;
                }

                string str = sb.ToString();
                this.output.Text = str;
                this.dirty = false;
            }
            finally
            {
                if(locked)
                {
                    Monitor.Exit(this.logger.Buffer.SyncRoot);
                }
            }
        }




        //Protected methods

        protected virtual void ConfirmCommand()
        {
            string line = input.Text.Trim();
            // Longest names are tried first, so a name that is a prefix of another (say "log" and
            // "logall") does not take the longer command's input. Help is moved to the end so that
            // "help x" is checked against every command before a plain "help" can match.
            List<ConsoleCommand> cmds = commands.OrderByDescending(cmd => cmd.Command.Length).Where(cmd => cmd.Command.ToLowerInvariant() != "help").ToList();
            cmds.Add(commands[0]);
 
            foreach(ConsoleCommand c in cmds)
            {
                if(line.ToLowerInvariant().StartsWith("help " + c.Command.ToLowerInvariant()))
                {
                    logger.WriteLine(c.GetHelpString());
                    break;
                }
                else if(line.ToLowerInvariant().StartsWith(c.Command.ToLowerInvariant()))
                {
                    CallCommand(c, line);
                    break;
                }
            }
 
            // The input is cleared whether or not any command matched.
            input.Text = "";
        }

        public void CallCommand(ConsoleCommand command, string cmdString)
        {
            // Trimming the name by its length works because ConfirmCommand matched it as a prefix.
            // Splitting on single spaces turns "2  3" into "2", "" and "3". An empty argument
            // string still gives one element.
            string rawArgs = cmdString.Remove(0, command.Command.Length).Trim();
            string[] args = rawArgs.Split(' ');
            if (args.Length < command.Types.Length)
            {
                // Too few arguments makes the call a silent no-op.
                return;
            }
            object[] objArgs = new object[command.Types.Length];
            try
            {
                for (int i = 0; i < objArgs.Length; i++)
                {
                    // A Sentence takes every remaining word, joined by single spaces, and ends
                    // parsing, so any slots after it stay null.
                    if (command.Types[i] == typeof(Sentence))
                    {
                        string sentence = "";
                        for (int j = i; j < args.Length; j++)
                        {
                            sentence += sentence == "" ? args[j] : (" " + args[j]);
                        }
                        objArgs[i] = new Sentence(sentence);
                        break;
                    }
                    else if (command.Types[i] != typeof(ValueType))
                    {
                        TypeConverter converter = TypeDescriptor.GetConverter(command.Types[i]);
                        objArgs[i] = converter.ConvertFromString(args[i]);
                    }
                    else
                    {
                        objArgs[i] = args[i];
                    }
                }
            }
            catch
            {
                return;
            }
            // The handler gets a copy of the command, whose Args is not set, and the parsed values
            // come as a separate array.
            command.Function(new ConsoleCommand(command), objArgs);
        }

        /// <summary>
        /// No duplicate check is made; the name is lowercased by ConsoleCommand.
        /// </summary>
        public ConsoleCommand AddCommand(string command, string help, ConsoleCommandDelegate func, params Type[] types)
        {
            ConsoleCommand cmd = new ConsoleCommand(command, help, func, types);
            commands.Add(cmd);
            return cmd;
        }

        public void ReserveLine(int number)
        {
            // Reserving a row again resets its text to empty. Nothing is marked dirty here, so the
            // change appears on the next redraw.
            this.reservedLines[number] = "";
        }

        /// <summary>
        /// Rows that were never reserved are ignored.
        /// </summary>
        public void SetLine(int number, string text)
        {
            if(this.reservedLines.ContainsKey(number))
            {
                this.reservedLines[number] = text;
                this.dirty = true;
            }
        }
 

        //IDisposable

        public override void Dispose()
        {
            // Unregisters the logger whatever hookDev was set to.
            Dev.UnregisterListener(logger);
            base.Dispose();
        }

 
        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            if(dirty)
            {
                // The throttle uses the wall clock, not currentTime. lastUpdate starts at zero, so
                // the first dirty frame redraws at once. A skipped frame leaves dirty set, so the
                // redraw is tried again later.
                TimeSpan tick = TimeSpan.FromTicks(DateTime.Now.Ticks);
                if(tick > lastUpdate + updateFrequency)
                {
                    lastUpdate = tick;
                    Refresh();
                }
            }
            return base.Update(currentTime);
        }

        public TextBox Input
        {
            get
            {
                return this.input;
            }
        }

        /// <summary>
        /// Writing to this logger updates the console on a later Update, not right away.
        /// </summary>
        public BufferLogger Log
        {
            get
            {
                return this.logger;
            }
        }
    }
}
