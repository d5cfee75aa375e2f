/*
 * Gathers typed characters from FNA's static TextInputEXT.TextInput event into a string buffer.
 * Callers read the buffer through Buffer and reset it with ClearBuffer. The constructor subscribes
 * to the event, and Dispose unsubscribes; until then the static event keeps a reference to the
 * instance and keeps appending.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework.Input;
using Xna = Microsoft.Xna.Framework;

namespace Galsavel.Framework.Xna.Input
{
    public class FNATextInput : ITextInput, IDisposable
    {
        private StringBuilder buffer;

        public FNATextInput()
        {
            this.buffer = new StringBuilder();
            TextInputEXT.TextInput += OnChar;
        }

        public string Buffer
        {
            get
            {
                return this.buffer.ToString();
            }
        }

        public void ClearBuffer()
        {
            this.buffer.Clear();
        }

        private void OnChar(char c)
        {
            // Zero characters from the event are dropped; the Insert methods do not filter them.
            if ((int)c != 0)
            {
                this.buffer.Append(c);
            }
        }

        public void Dispose()
        {
            TextInputEXT.TextInput -= OnChar;
        }

        public void Insert(string text)
        {
            this.buffer.Append(text);
        }

        public void Insert(char c)
        {
            this.buffer.Append(c);
        }
    }
}
