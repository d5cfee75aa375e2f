/*
 * Callback signature reporting damage dealt to a mobile; allSources is optional and defaults to
 * null.
 */
using MidBoss.Combat;
using System;
using System.Collections.Generic;

namespace MidBoss.Entities
{
	public delegate void DamageHandler(IMobile mobile, Int32 dam, Boolean critical, DamageType dmgType, IMobile source, IEnumerable<IEntity> allSources = null);
}
