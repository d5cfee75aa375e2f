/*
 * Fixed set of named cutscene values built on FlexEnum. Each value is a shared static instance
 * that wraps its own string, and triggers return one of these to say which scene they run.
 */
using Galsavel.Framework;

namespace MidBoss.Entities
{
	public class CutsceneType : FlexEnum<CutsceneType>
	{
		/// <summary>
		/// A default-built instance takes None's string value, so it carries the same value as
		/// None.
		/// </summary>
		public CutsceneType() : base(None.Value) {}
		private CutsceneType(string value) : base(value) { }

		public static readonly CutsceneType None = new CutsceneType("None");
		public static readonly CutsceneType CatMerchant = new CutsceneType("CatMerchant");
		public static readonly CutsceneType CratefishKing = new CutsceneType("CratefishKing");
		public static readonly CutsceneType LichLords = new CutsceneType("LichLords");
		public static readonly CutsceneType CatMerchantEpilogue = new CutsceneType("CatMerchantEpilogue");
		public static readonly CutsceneType HoldTheLine1 = new CutsceneType("HoldTheLine1");
		public static readonly CutsceneType HoldTheLine2 = new CutsceneType("HoldTheLine2");
		public static readonly CutsceneType ScaredSkeleton = new CutsceneType("ScaredSkeleton");
		public static readonly CutsceneType FinalBoss = new CutsceneType("FinalBoss");
		public static readonly CutsceneType VoidPortal = new CutsceneType("VoidPortal");
	}
}
