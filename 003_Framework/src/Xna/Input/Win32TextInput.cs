/*
 * Gathers keyboard input by installing a Win32 WH_GETMESSAGE hook on the calling thread and
 * turning the key and character messages it sees into WinForms-style events. Every WM_CHAR also
 * appends its character to a text buffer, which callers read through Buffer, extend with Insert
 * and reset with ClearBuffer. Dispose removes the hook.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Galsavel.Framework.Xna.Input
{
	[Obsolete("Use FNATextInput")]
    public class Win32TextInput : ITextInput, IDisposable
    {
		#region Native Code

		public enum HookId
		{
		    WH_CALLWNDPROC = 4,
		    WH_CALLWNDPROCRET = 12,
		    WH_CBT = 5,
		    WH_DEBUG = 9,
		    WH_FOREGROUNDIDLE = 11,
		    WH_GETMESSAGE = 3,
		    WH_HARDWARE = 8,
		    WH_JOURNALPLAYBACK = 1,
		    WH_JOURNALRECORD = 0,
		    WH_KEYBOARD = 2,
		    WH_KEYBOARD_LL = 13,
		    WH_MAX = 11,
		    WH_MAXHOOK = 11,
		    WH_MIN = -1,
		    WH_MINHOOK = -1,
		    WH_MOUSE_LL = 14,
		    WH_MSGFILTER = -1,
		    WH_SHELL = 10,
		    WH_SYSMSGFILTER = 6
		}

		public enum WindowMessage
		{
		    WM_KEYDOWN = 0x100,
		    WM_KEYUP = 0x101,
		    WM_CHAR = 0x102
		}

		public delegate int GetMsgProc(int nCode, int wParam, ref Message msg);

		[DllImport("user32.dll", EntryPoint = "SetWindowsHookExA")]
		public static extern IntPtr SetWindowsHookEx(HookId idHook, GetMsgProc lpfn, IntPtr hmod, int dwThreadId);

		[DllImport("user32.dll")]
		public static extern int UnhookWindowsHookEx(IntPtr hHook);

		[DllImport("user32.dll")]
		public static extern int CallNextHookEx(int hHook, int ncode, int wParam, ref Message lParam);

		[DllImport("user32.dll")]
		public static extern bool TranslateMessage(ref Message lpMsg);

		[DllImport("kernel32.dll")]
		public static extern int GetCurrentThreadId();

		#endregion

		private string buffer = "";
		public string Buffer { get { return buffer; } }
		public void ClearBuffer()
		{
			buffer = "";
		}

        private readonly IntPtr HookHandle;
        /// <summary>
        /// Held in a field so the delegate stays reachable while native code holds a pointer to it;
        /// otherwise the garbage collector could collect it and the hook would call freed code.
        /// </summary>
        private readonly GetMsgProc ProcessMessagesCallback;

		public Win32TextInput(IntPtr whnd)
		{
            ProcessMessagesCallback = ProcessMessages;
            // A zero module handle together with the current thread id hooks only this thread's
            // message queue.
            HookHandle = SetWindowsHookEx(HookId.WH_GETMESSAGE, ProcessMessagesCallback, IntPtr.Zero, GetCurrentThreadId());
		}

        public void Dispose()
        {           
            if (HookHandle != IntPtr.Zero)
            {
                UnhookWindowsHookEx(HookHandle);
            }
        }        

		private int ProcessMessages(int nCode, int wParam, ref Message msg)
		{
			// nCode 0 is HC_ACTION and wParam 1 is PM_REMOVE, so each message is handled once,
			// when it leaves the queue, and not on peeks.
			if ((nCode == 0) && (wParam == 1))
			{
				// TranslateMessage posts WM_CHAR for key presses that produce characters, and the
				// hook later sees those as the WM_CHAR case below.
				TranslateMessage(ref msg); // do not process messages! pass them further

				switch ((WindowMessage)msg.Msg)
				{
					case WindowMessage.WM_KEYUP:
						OnKeyUp(new KeyEventArgs((Keys)(int)msg.WParam));
						break;
					case WindowMessage.WM_KEYDOWN:
						OnKeyDown(new KeyEventArgs((Keys)(int)msg.WParam));
						break;
					case WindowMessage.WM_CHAR:
						OnKeyPress(new KeyPressEventArgs((char)(int)msg.WParam));
						break;
				}
			}
			// Passing the message on lets the rest of the hook chain and the application still
			// receive it.
			return CallNextHookEx(0, nCode, wParam, ref msg);
		}

        #region Events

        public event KeyEventHandler KeyUp;        
        protected virtual void OnKeyUp(KeyEventArgs e)
        {
            if (KeyUp != null)
            {
                KeyUp(this, e);
            }
        }

        public event KeyEventHandler KeyDown;
        protected virtual void OnKeyDown(KeyEventArgs e)
        {
            if (KeyDown != null)
            {
                KeyDown(this, e);
            }
        }

        public event KeyPressEventHandler KeyPress;
        protected virtual void OnKeyPress(KeyPressEventArgs e)
        {
            if (KeyPress != null)
            {
                KeyPress(this, e);
            }
			// Control characters such as backspace are appended here too, after the handlers have
			// run.
			buffer += e.KeyChar;
        }

		#endregion

		#region Buffer

		public void Insert(string text)
		{
			buffer += text;
		}

		public void Insert(char c)
		{
			buffer += c;
		}

		#endregion
	}
}
