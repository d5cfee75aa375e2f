/*
 * Holds the status effects active on one mobile in an ordered linked list and manages their
 * lifecycle. Add either stacks onto or replaces a matching effect according to its Stacking rule;
 * otherwise it subscribes to the effect's expiry, sets its target and starts it. Expiry goes back
 * through Remove, which ends the effect and reruns aura handling if the effect was an aura source.
 * Tick updates every effect and ticks those still running. The loops read the next node first so
 * effects can be removed mid-walk, and FromXml re-attaches expiry handlers after loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using MidBoss.Graphics;
using Galsavel.Framework;
using Galsavel.Framework.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Entities.StatusEffects
{
	public class Buffs : IXSerializable<Buffs>, IEnumerable<StatusEffect>
	{
		/// <summary>
		/// Order matters: Add places effects not flagged ResolveLast ahead of those that are, and
		/// Tick walks from front to back.
		/// </summary>
		private LinkedList<StatusEffect> effects;
		private IMobile parent;
		
		public Buffs(IMobile parent)
		{
			this.parent = parent;
			effects = new LinkedList<StatusEffect>();
		}
		
		public bool Add(StatusEffect effect)
		{
			// With no parent, nothing changes and the effect is not started.
			if(parent == null)
			{
				return false;
			}
			
			// With Replace, the old effect is removed and the new one is added below. Otherwise
			// the call ends with TryStack's result, and the new effect is never subscribed or
			// started.
			var old = effects.Where(e => e == effect)
				.FirstOrDefault();
			if(old != null)
			{
				if(old.Stacking == StatusStackType.Replace)
				{
					Remove(old);
				}
				else
				{
					return old.TryStack(effect);
				}
			}
			
			effect.OnExpire += EffectExpired;
			effect.Target = parent;
			// A non-ResolveLast effect goes in before the first ResolveLast node; for example, [A,
			// B, L1, L2] plus C becomes [A, B, C, L1, L2]. A ResolveLast effect always goes to the
			// end.
			if(!effect.ResolveLast)
			{
				bool added = false;
				var node = effects.First;
				while(node != null)
				{
					if(node.Value.ResolveLast)
					{
						effects.AddBefore(node, effect);
						added = true;
						break;
					}
					
					node = node.Next;
				}
				
				if(!added)
				{
					effects.AddLast(effect);
				}
			}
			else
			{
				effects.AddLast(effect);
			}
			
			effect.Start();
			return true;
		}
		
		public bool Remove(StatusEffect effect)
		{
			// Removes by name, so the first effect with that name is removed, which is not
			// necessarily this instance.
			return Remove(effect.Name);
		}
		
		public bool Remove(string name, bool possessing = false)
		{
			var effect = effects.Where(e => e.Name == name)
				.FirstOrDefault();
			// A missing effect counts as success, so a second removal of the same name still
			// returns true.
			if(effect == null)
			{
				return true;
			}
			
			// Auras are removed before the source ends and processed again only after it has left
			// the list, so the second pass no longer sees it.
			if(effect.IsAuraSource)
			{
				effect.AuraEnding = true;
				StatusEffect.RemoveAuras(parent, null);
			}
			
			effect.End(possessing);
			effect.Target = null;
			bool ret = effects.Remove(effect);
			
			if(effect.IsAuraSource)
			{
				StatusEffect.ProcessAuras(parent, null);
			}
			return ret;
		}
		
		private void EffectExpired(StatusEffect effect)
		{
			Remove(effect);
		}
		
		public StatusEffect GetBuff(StatusEffect effect)
		{
			return effects.Where(e => e == effect).FirstOrDefault();
		}
		
		public StatusEffect GetBuff(string name)
		{
			return effects.Where(e => e.Name == name).FirstOrDefault();
		}
		
		public StatusEffect GetBuff(Type type)
		{
			return effects.Where(e => e.GetType() == type).FirstOrDefault();
		}
		
		public bool Contains(StatusEffect effect)
		{
			return effects.Contains(effect);
		}
		
		public bool Contains(string name)
		{
			return effects.Where(effect => effect.Name == name).FirstOrDefault() != null;
		}
		
		public bool Contains(Type effectType)
		{
			return effects.Where(effect => effect.GetType() == effectType).FirstOrDefault() != null;
		}
		
		public void Clear(bool possessing = false)
		{
			StatusEffect.RemoveAuras(this.parent, null);
			var node = effects.First;
			while(node != null)
			{
				var effect = node.Value;
				node = node.Next;
				// Only effects whose End returns true leave the list; the rest stay after Clear.
				if(effect.End(possessing))
				{
					effects.Remove(effect);
				}
			}
		}
		
		public void Tick(TimeSpan elapsed)
		{
			var node = effects.First;
			while(node != null)
			{
				var effect = node.Value;
				node = node.Next;
				// Next is read before Update so the walk survives removal of the current effect.
				// Ended effects are still updated but skip Tick.
				effect.Update(elapsed);
				if(!effect.Ended)
				{
					effect.Tick();
				}
			}
		}
		
		public IEnumerator<StatusEffect> GetEnumerator()
		{
			var node = effects.First;
			while(node != null)
			{
				var effect = node.Value;
				// The next node is captured before yielding, so a caller may remove the current
				// effect while enumerating.
				var next = node.Next;
				yield return effect;
				node = next;
			}
		}
		
		IEnumerator IEnumerable.GetEnumerator()
		{
			return (IEnumerator)GetEnumerator();
		}
		
		public virtual XElement ToXml(string name = null)
		{
			XElement element = new XElement("Buffs");
			// The name attribute is written only when a non-empty name is given.
			if(!name.IsNullOrEmpty())
			    element.Add(new XAttribute("name", name));
			element.Add(effects.ToXml("effects"));
			return element;
		}
		
		public virtual Buffs FromXml(XElement xml)
		{
			this.effects.FromXml<StatusEffect>(xml.ElementByName("effects"));
			foreach(var effect in effects)
			{
				// Event subscriptions are not stored in the XML, so expiry must be re-wired here
				// or it would not lead to removal.
				effect.OnExpire += EffectExpired;
			}
			return this;
		}
		
		public object FillFromXml(XElement xml)
		{
			return FromXml(xml);
		}
		
		public int Count
		{
			get {return effects.Count;}
		}
	}
}
