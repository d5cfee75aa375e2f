using System;


using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

using Galsavel.Framework.IO;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
	/// <summary>
	/// Represents an Widget that has 2 values (true and false) with corresponding textures.
	/// </summary>
	public class CheckMark : ImageWidget, IValueWidget
	{
		SourceTexture onTex;
		SourceTexture offTex;

		bool val;
		/// <summary>
		/// Gets/sets the state of this CheckMark. If true, it is checked; If false, it is unchecked.
		/// </summary>
		public bool Checked
		{
			get
			{
				return val;
			}
			// OnCheck is raised on every set, even when the value does not change. The texture is
			// swapped first, so handlers already see the new texture.
			set
			{
				val = value;
				if (val)
				{
					this.texture = onTex;
				}
				else
				{
					this.texture = offTex;
				}

				if (OnCheck != null)
				{
					OnCheck(this, val);
				}
			}
		}
		public event CheckedEventHandler OnCheck;

		public CheckMark(int x, int y, SourceTexture uncheckedTexture, SourceTexture checkedTexture, bool initialValue = false)
			: this("", x, y, uncheckedTexture, checkedTexture, initialValue)
		{
			this.onTex = checkedTexture;
			this.offTex = uncheckedTexture;
			this.val = initialValue;
		}
		public CheckMark(string name, int x, int y, SourceTexture uncheckedTexture, SourceTexture checkedTexture, bool initialValue = false)
			: base(name, (initialValue ? checkedTexture : uncheckedTexture), x, y)
		{
			this.onTex = checkedTexture;
			this.offTex = uncheckedTexture;
			this.val = initialValue;
		}

		/// <summary>
		/// The mouse click action for this button, implemented by Component.
		/// </summary>
		public override void Click()
		{
			// Toggling through the property keeps the texture and the OnCheck event in step with
			// the state.
			Checked = !Checked;
		}

		public void SetValue(object val)
		{
			try
			{
				this.Checked = Convert.ToBoolean(val);
			}
			catch (Exception ex)
			{
				// Only conversion failures are logged and swallowed. Checked and its texture stay
				// as they were and OnCheck is not raised. Any other exception is rethrown. A
				// string must read "True" or "False", so "1" ends up here.
				if (ex is InvalidCastException || ex is FormatException)
				{
					Dev.WriteLine(LogType.Error, "Exception of type '{0}' occurred while casting value '{1}' of type '{2}' to bool in '{3}'. Value was not set.", ex.GetType().ToString(), val.ToString(), val.GetType().ToString(), this.ToString());
				}
				else { throw; }
			}
		}
	}
}
