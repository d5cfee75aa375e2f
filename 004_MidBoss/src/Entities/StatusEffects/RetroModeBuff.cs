/*
 * Timed fifteen-second buff that switches the game's retro graphics mode while active and puts
 * back the earlier setting afterwards. ApplyEffects stores the current filter in lastMode before
 * switching to mode. RemoveEffects, depossession and exiting the game all switch back to lastMode.
 * Both strings are saved and loaded, so a restored buff reapplies its mode and can still undo it.
 */
using System.Xml.Linq;
using Galsavel.Framework.Xml;
using MidBoss.Graphics;
using MidBoss.GUI;

namespace MidBoss.Entities.StatusEffects
{
	public class RetroModeBuff : StatusEffect
	{
		#region Constants

		private const string name = "Retro Mode";
		private const StatusStackType stacking = StatusStackType.Replace;
		public const int Duration = 15;

		#endregion

		private string lastMode;
		private string mode;

        public RetroModeBuff() :
			base(null, name, "status_retro", stacking, System.TimeSpan.FromSeconds(Duration), true)
        {}

		public RetroModeBuff(string mode) : this()
		{
			this.mode = mode;
		}

		protected override void ApplyEffects()
		{
			base.ApplyEffects();

			// lastMode is captured as "Sketch", the current retro mode's text, or "None", so
			// SwitchRetroMode can return to any of the three states.
			if (Options.Manager.Filter == GraphicsFilter.Sketch)
			{
				this.lastMode = "Sketch";
			}
			else if (Options.Manager.Filter == GraphicsFilter.Retro)
			{
				this.lastMode = Options.Manager.RetroMode + "";
			}
			else
			{
				this.lastMode = "None";
			}

			// Errors from switching are swallowed, so a failed switch does not stop the buff from
			// applying.
			try
			{
				Options.SwitchRetroMode(this.mode);
			}
			catch (System.Exception e)
			{}
		}

		protected override void RemoveEffects()
		{
			base.RemoveEffects();

			try
			{
				Options.SwitchRetroMode(this.lastMode);
			}
			catch (System.Exception e)
			{}
		}

		public override void OnDepossess()
		{
            Options.SwitchRetroMode(this.lastMode);
		}

		public override void OnExitGame()
		{
            Options.SwitchRetroMode(this.lastMode);
		}

		protected override string GetDesc() => BuffDesc;

		public override StatusEffect FromXml(XElement xml)
		{
			RetroModeBuff buff = (RetroModeBuff) base.FromXml(xml);

			buff.mode = xml.ElementByName("mode").ToInvariantString();
			// lastMode is read from the save rather than captured again from the current options.
			buff.lastMode = xml.ElementByName("lastMode").ToInvariantString();

			try
			{
				Options.SwitchRetroMode(buff.mode);
			}
			catch (System.Exception e)
			{}

			return buff;
		}

		public override XElement ToXml(string name = null)
		{
			XElement xml = base.ToXml(name);

			xml.Add(IntegralToXml.ToXml(this.lastMode, "lastMode"));
			xml.Add(IntegralToXml.ToXml(this.mode, "mode"));

			return xml;
		}

		#region Properties

		public static string BuffName => name;

		public static string BuffDesc => "Nostalgia increased by 100%.";

		#endregion
	}
}
